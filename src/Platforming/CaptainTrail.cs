/*
 * A short-lived afterimage of one frame of the 32x32 player sheet, drawn with the sprite shader's
 * white parameter set, which fades out over its 30-update life span.
 */
namespace August2014Jam.Platforming
{
  class CaptainTrail : Otter.Entity
  {
    private Otter.ImageSet image = new Otter.ImageSet(Assets.ImagePlayer, 32, 32);

    public CaptainTrail(float x, float y, int frame = 0)
      : base(x, y)
    {
      Graphic = image;
      Layer = 5;
      image.Frame = frame;
      image.Shader = new Otter.Shader(Otter.ShaderType.Fragment, Assets.ShaderSprite);
      image.Shader.SetParameter("white", 1);
      image.CenterOrigin();
      LifeSpan = 30;
    }

    public override void Update()
    {
      base.Update();
      // Alpha falls linearly from 1 at Timer 0 to 0 at LifeSpan; at Timer 15 it is 0.5.
      image.Alpha = Otter.Util.ScaleClamp(Timer, 0, LifeSpan, 1, 0);
    }
  }
}
