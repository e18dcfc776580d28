namespace Radiant.Boxes
{
    public enum TileType
    {
        WhiteTile = 0,
        YellowTile,
        RedTile,
        GreenTile,
        BlueTile,
        FallThroughDeathTrapTile,
        CollisionDeathTrapTile,
        EdgeTile,
        Obstructed
    }

    public enum BoardObjectType
    {
        None = 0,
        PlayerCharacter,
        PlayerTrail,
        MovableBox,
        StaticEnemy,
        LineOfSightEnemy,
        Victory
    }

    /// <summary>
    /// North is +Y, East is +X. The engine side names the same values Up, Right, Down and Left.
    /// </summary>
    public enum Direction
    {
        None = 0,
        North,
        East,
        South,
        West,
        Up = North,
        Right = East,
        Down = South,
        Left = West,
        Stop = None
    }
}
