namespace Radiant.Boxes.Action
{
    /// <summary>
    /// The four moves, the three blocks, the start block; MOVE and PARAMETER are no program action.
    /// </summary>
    public enum ActionType
    {
        MoveNorth,
        MoveEast,
        MoveSouth,
        MoveWest,
        If,
        RepeatUntil,
        RepeatTimes,
        OnStart,
        MOVE,
        PARAMETER
    }
}
