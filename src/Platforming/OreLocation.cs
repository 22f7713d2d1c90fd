namespace August2014Jam.Platforming
{
  /// <summary>
  /// GUI marker that points from the captain toward the level's ore while he looks up; it fades in
  /// with LookUpTimer as CaptainEffects does and is hidden with no captain or no ore in the scene.
  /// </summary>
  class OreLocation : Otter.Entity
  {
    private Otter.Image image = new Otter.Image(Assets.ImageBigOre);

    public OreLocation()
      : base(0, 0)
    {
      image.CenterOrigin();
      // Above CaptainEffects (layer -20), so the dark overlay doesn't cover it.
      Layer = -30;
      AddGraphicGUI(image);
    }

    public override void Update()
    {
      base.Update();
      var cap = Scene.GetEntity<Captain>();
      var ore = Scene.GetEntity<TreasureBigOre>();

      image.Visible = cap != null && ore != null;
      if (!image.Visible)
        return;

      // The marker sits 48 pixels from the captain, in the direction of the ore.
      var direction = new Otter.Vector2(ore.X - cap.X, ore.Y - cap.Y);
      direction.Normalize(48);
      image.X = cap.ScreenX + direction.X;
      image.Y = cap.ScreenY + direction.Y;
      image.Alpha = Otter.Util.ScaleClamp(cap.LookUpTimer, 0, 120, 0, 1f);
    }
  }
}
