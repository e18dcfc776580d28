/// <summary>
/// Registers every scene the host can build.
/// </summary>
static class Scenes
{
    public static void RegisterAll()
    {
        Prefabs.RegisterBoardPrefabs();
        SceneMenus.Register();
        SceneLevels.Register();
        SceneLevelEditor.Register();
    }
}
