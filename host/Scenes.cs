/// <summary>
/// Registers every scene the host can build.
/// </summary>
static class Scenes
{
    public static void RegisterAll()
    {
        SceneMenus.Register();
        SceneLevels.Register();
        SceneLevelEditor.Register();
    }
}
