/*
 * A screen-space distance label that sits toward the home base as seen from the ship. Each frame
 * it offsets itself from the screen center 100 px along that direction and fades in once the ship
 * is far enough away.
 */
using System;
using Otter;

namespace August2014Jam.Map
{
    class MapMarker : Entity
    {

        Image image = Image.CreateRectangle(16 * 2 + 4, 12, Core.ColorBlack);
        Text textDistance = new Text("000m", Assets.FontPixel, 9);


        public MapMarker() : base()
        {
            AddGraphicGUI(image);
            AddGraphicGUI(textDistance);

            image.CenterOrigin();

            textDistance.CenterOrigin();
            textDistance.OriginY = Util.Round(textDistance.OriginY);
            textDistance.OriginX = Util.Round(textDistance.OriginX);
            textDistance.Color = Core.ColorWhite;
            textDistance.Smooth = false;

            Layer = -1000;
        }

        public override void Update()
        {
            base.Update();

            SceneMap scene = Scene as SceneMap;

            Vector2 polarVector = new Vector2(scene.HomeBase.X - scene.Ship.X, scene.HomeBase.Y - scene.Ship.Y);
            float distanceToCenter = Util.Distance(scene.HomeBase, scene.Ship);

            // 16 * 6.25 is 100, so the marker stays 100 px from the screen center.
            polarVector.Normalize(16 * 6.25f);

            // The background fades in between 130 and 150 and the text between 120 and 130, so
            // both are hidden near the base.
            image.Alpha = Util.ScaleClamp(distanceToCenter, 130, 150, 0, 0.75f);

            textDistance.Alpha = Util.ScaleClamp(distanceToCenter, 120, 130, 0, 1.0f);
            // Capped at 9999 so the four-digit string fits the box.
            textDistance.String = String.Format("{0:0000}m", Util.Min(distanceToCenter, 9999));
            textDistance.CenterTextOrigin();
            textDistance.OriginY = Util.Round(textDistance.OriginY);
            textDistance.OriginX = Util.Round(textDistance.OriginX);

            X = Core.Game.HalfWidth + polarVector.X;
            Y = Core.Game.HalfHeight + polarVector.Y;
            X = (int)Util.Ceil(X);
            Y = (int)Util.Ceil(Y);
        }

    }
}
