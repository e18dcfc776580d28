namespace Radiant.Boxes.Condition
{
    /// <summary>
    /// OnYellowTile is 0, the value a fresh block starts with. Unset has no condition behind it.
    /// </summary>
    public enum ConditionType
    {
        OnYellowTile = 0,
        OnBlueTile,
        OnGreenTile,
        OnRedTile,
        Unset
    }
}
