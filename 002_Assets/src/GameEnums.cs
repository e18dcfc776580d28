/// <summary>
/// Which build of the game runs. Normal is value 0, so a scene without a *GameVersion component is
/// the main game. Its name is also the folder of the edition's levels in Resources/GeneratedLevels.
/// </summary>
public enum GameEdition
{
    Normal = 0,
    HourOfCode,
}

public enum AspectRatio
{
    FourToThree,
    SixteenByNine,
}

/// <summary>
/// Unset is value 0, so UIController.CurrentFormFactor starts unset; Auto picks Phone or Tablet by
/// the screen diagonal.
/// </summary>
public enum FormFactor
{
    Unset = 0,
    Auto,
    Phone,
    Tablet,
}

/// <summary>
/// Normal is value 0, so a token never set up (the start token) can be dragged and tapped;
/// Preassembled tokens are locked.
/// </summary>
public enum TokenInteractionType
{
    Normal = 0,
    Preassembled,
}

public enum ColorButtonType
{
    Red,
    Yellow,
    Green,
    Blue,
}

/// <summary>
/// Named as the exposed AudioMixer parameters each button mutes.
/// </summary>
public enum SoundButtonType
{
    soundEffectsVolume,
    musicVolume,
}

/// <summary>
/// Keys of the splash prefabs a tap on the water or the lava makes.
/// </summary>
public enum InteractableWorldObjectType
{
    InteractableWaterParticle,
    InteractableLavaParticle,
}

public enum LevelEditorOperation
{
    BoardChanged,
}

/// <summary>
/// Key of LevelEditorSessionInfo.ToolBoxSelection, which the editor always saves empty.
/// </summary>
public enum ToolboxComponentType
{
}
