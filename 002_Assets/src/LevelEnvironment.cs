/// <summary>
/// One entry of EnvironmentList.json: levels from StartLevel on are played in Environment.
/// </summary>
public class LevelEnvironment
{
    public int StartLevel { get; set; }

    public EnvironmentType Environment { get; set; }
}
