/// <summary>
/// Static wrapper over PlayerStoredData that reads the seen flag of each StoryPart and can only set
/// it to true; the two properties query the Beginning and End parts.
/// </summary>
public static class StoryManager
{
    // STATIC PROPERTIES

    public static bool HasSeenStoryBeginning { get { return HasUserSeenStory(StoryPart.Beginning); } }
    public static bool HasSeenStoryEnd { get { return HasUserSeenStory(StoryPart.End); } }

    // STATIC METHODS

    public static bool HasUserSeenStory(StoryPart storyPart)
    {
        return PlayerStoredData.GetStoryPageSeen(storyPart);
    }

    public static void SetUserSeenStory(StoryPart storyPart)
    {
        PlayerStoredData.SetStoryPageSeen(storyPart, true);
    }
}
