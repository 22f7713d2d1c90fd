/*
 * Declares two plain enums: kinds of collider, and game events that are passed through EventRouter
 * or recorded as tutorial steps.
 */
namespace August2014Jam
{
    public enum CollisionTag
    {
        Ship,
        Destination,
        Captain,
        Ground,
        Bullet,
        Treasure,
        HomeBase,
        Breakable,
        Enemy,
    }

    /// <summary>
    /// The order of the tutorial values here differs from Tutorial's steps list (Charge comes
    /// before Ore there); the tutorial order comes from that list, not from this enum.
    /// </summary>
    public enum GameEvent
    {
        TreasureGrabbed,
        ShakeCamera,

        PlanetTargeted,
        
        TutorialFlying,
        TutorialBrake,
        TutorialFindPlanet,
        TutorialPlanetSlow,
        TutorialPlanetLand,
        TutorialLanded,
        TutorialJump,
        TutorialBomb,
        TutorialFocus,
        TutorialOre,
        TutorialReturn,
        TutorialTakeOff,
        TutorialCharge,
        TreasureDropped,
    }
}
