/// <summary>
/// Names three level states; locked is zero, so it is the enum's default value.
/// </summary>
public enum LevelStateType
{
    locked,
    unlocked,
    selected,
}
