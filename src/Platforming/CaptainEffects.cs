/*
 * Draws a full-screen GUI overlay and two spinning, pulsing stars over the captain, fading them in
 * as the captain's LookUpTimer grows. Each update looks up the scene's Captain; when none exists,
 * all three images are hidden. The stars turn in opposite directions, and their scales pulse in
 * opposite phase.
 */
namespace August2014Jam.Platforming
{
  class CaptainEffects : Otter.Entity
  {
    // Graphics
    private Otter.Image imageOverlay;
    private Otter.Image imageStar1;
    private Otter.Image imageStar2;

    public CaptainEffects()
      : base(0, 0)
    {
      imageOverlay = Otter.Image.CreateRectangle(Core.ColorBlack);
      imageStar1 = new Otter.Image(Assets.ImageStar);
      imageStar2 = new Otter.Image(Assets.ImageStar);
      Layer = -20;

      imageStar1.CenterOrigin();
      imageStar2.CenterOrigin();

      // These are GUI graphics, so the stars are placed with the captain's screen coordinates
      // rather than world coordinates.
      AddGraphicsGUI(
        imageOverlay,
        imageStar1,
        imageStar2
      );
    }

    public override void Update()
    {
      base.Update();
      var cap = Scene.GetEntity<Captain>();

      imageStar1.Angle += 2;
      imageStar2.Angle -= 2;
      // Star 1 swings between 0.5 and 1 while star 2 swings between 1 and 0.5, so one is large
      // when the other is small.
      imageStar1.Scale = Otter.Util.SinScale(Timer, 0.5f, 1f);
      imageStar2.Scale = Otter.Util.SinScale(Timer, 1f, 0.5f);

      if (cap != null)
      {
        imageOverlay.Visible = true;
        imageStar1.Visible = true;
        imageStar2.Visible = true;

        imageStar1.X = cap.ScreenX;
        imageStar1.Y = cap.ScreenY;
        imageStar2.X = cap.ScreenX;
        imageStar2.Y = cap.ScreenY;

        // LookUpTimer is mapped from 0..120 onto the target range and clamped. At 60 the overlay
        // alpha is 0.5 and each star's is 0.4. At 120 or more the overlay is fully opaque and the
        // stars stop at 0.8.
        imageOverlay.Alpha = Otter.Util.ScaleClamp(cap.LookUpTimer, 0, 120, 0, 1f);
        imageStar1.Alpha = Otter.Util.ScaleClamp(cap.LookUpTimer, 0, 120, 0, 0.8f);
        imageStar2.Alpha = Otter.Util.ScaleClamp(cap.LookUpTimer, 0, 120, 0, 0.8f);
      }
      else
      {
        imageOverlay.Visible = false;
        imageStar1.Visible = false;
        imageStar2.Visible = false;
      }
    }
  }
}
