/// <summary>
/// Immutable pair of a start time and a duration, both set once by the constructor and exposed
/// read-only.
/// </summary>
public struct AnimationTimeInfo
{
    readonly float _startTime;
    public float StartTime { get { return _startTime; } }

    readonly float _duration;
    public float Duration { get { return _duration; } }

    public AnimationTimeInfo(float startTime, float duration)
    {
        _startTime = startTime;
        _duration = duration;
    }
}
