using Assets.Code;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes around the levels (main menus, world maps, story, the empty loading scene) and the
/// "SceneManager" and "SoundManager" prefabs, built as their scene and prefab files would hold them.
/// </summary>
static class SceneMenus
{
    private const float Width = 1024f;
    private const float Height = 768f;

    // World map layout: level 1 at the bottom of the content, one level a step up, alternating sides.
    private const float LevelStep = 250f;
    private const float LevelBottom = 150f;
    private const float LevelSide = 200f;
    private const float MapTop = 450f;

    private static GameObject _sceneManagerPrefab;
    private static GameObject _soundManagerPrefab;

    public static void Register()
    {
        using (Engine.PrefabScope())
        {
            _sceneManagerPrefab = SceneManagerPrefab();
            _soundManagerPrefab = SoundManagerPrefab();
        }
        Engine.RegisterResource("SceneManager", _sceneManagerPrefab);
        Engine.RegisterResource("SoundManager", _soundManagerPrefab);

        Engine.RegisterScene("MainMenu", () => MainMenu(GameEdition.Normal));
        Engine.RegisterScene("HourOfCodeMainMenu", () => MainMenu(GameEdition.HourOfCode));
        Engine.RegisterScene("WorldMap", () => WorldMap(false));
        Engine.RegisterScene("HourOfCodeWorldMap", () => WorldMap(true));
        Engine.RegisterScene("StoryBeginning", StoryBeginningScene);
        Engine.RegisterScene("StoryEnd", StoryEndScene);
        Engine.RegisterScene("Empty", () => { });
    }

    //==========================================
    // Prefabs

    /// <summary>
    /// A screen-wide canvas whose Image blocks taps while a scene loads, with the leaf panel whose
    /// animator shows and hides it and whose AudioSource plays its sounds.
    /// </summary>
    private static GameObject SceneManagerPrefab()
    {
        var root = Build.Ui("SceneManager", null, Width / 2, Height / 2, Width, Height);
        // Over every scene's canvas, so the blocker takes the taps while a scene loads.
        root.Add<Canvas>().sortingOrder = 100;
        root.Add<Image>().color = new Color(0, 0, 0, 0);
        root.Add<SceneManager>();

        var panel = Build.Ui("LoadingPanel", root, Width / 2, Height / 2, Width, Height);
        panel.Add<Animator>();
        panel.Add<AudioSource>();
        Picture("Leaves", panel, Width / 2, Height / 2, Width, Height).raycastTarget = false;
        return root;
    }

    private static GameObject SoundManagerPrefab()
    {
        var root = Build.Go("SoundManager");
        root.Add<AudioSource>();
        var sound = root.Add<SoundManager>();

        var mixer = new AudioMixer { name = "MainMixer" };
        sound.MainMixer = mixer;
        sound.MenuMixerGroup = new AudioMixerGroup { name = "Menu" };
        sound.StageMixerGroup = new AudioMixerGroup { name = "Stage" };
        sound.CreditsMixerGroup = new AudioMixerGroup { name = "Credits" };
        sound.MenuSong = Sound("MenuSong");
        sound.WorldMapSong = Sound("WorldMapSong");
        sound.OasisSong = Sound("OasisSong");
        sound.CreditsSong = Sound("CreditsSong");
        sound.EffectsDefaultSnapshot = Snapshot(mixer, "EffectsDefault");
        sound.EffectsSimulatingSnapshot = Snapshot(mixer, "EffectsSimulating");
        sound.EffectsResultsSnapshot = Snapshot(mixer, "EffectsResults");
        sound.EffectsPausedSnapshot = Snapshot(mixer, "EffectsPaused");
        sound.MusicDefaultSnapshot = Snapshot(mixer, "MusicDefault");
        sound.MusicSimulatingSnapshot = Snapshot(mixer, "MusicSimulating");
        sound.MusicResultsSnapshot = Snapshot(mixer, "MusicResults");
        sound.MusicPausedSnapshot = Snapshot(mixer, "MusicPaused");
        return root;
    }

    /// <summary>
    /// The instances of the SceneManager and SoundManager prefabs a scene holds; once one of each is
    /// kept across loads, the scene's own copies destroy themselves in Awake.
    /// </summary>
    private static void Managers()
    {
        Object.Instantiate(_sceneManagerPrefab).name = "SceneManager";
        Object.Instantiate(_soundManagerPrefab).name = "SoundManager";
    }

    /// <summary>The camera and event system every scene holds, and the tagged canvas the UI lives on.</summary>
    private static GameObject Basics()
    {
        Build.Go("Main Camera", null, "MainCamera").Add<Camera>();
        Build.Go("EventSystem").Add<EventSystem>();
        Managers();
        var canvas = Build.Ui("Canvas", null, Width / 2, Height / 2, Width, Height, "Canvas");
        canvas.Add<Canvas>();
        return canvas;
    }

    //==========================================
    // Main menu

    private static void MainMenu(GameEdition edition)
    {
        var version = Build.Go("GameVersion");
        if (edition == GameEdition.HourOfCode)
        {
            version.Add<HourOfCodeGameVersion>();
        }
        else
        {
            version.Add<BoxIslandGameVersion>();
        }
        var canvas = Basics();
        var control = canvas.Add<MainMenuControl>();

        Picture("Background", canvas, Width / 2, Height / 2, Width, Height);
        Clickable("PlayButton", canvas, Width / 2, 350, 240, 120, "MenuPlayText", control.LoadWorldMap);

        // Windows are listed after the buttons so they are drawn over them.
        Transparency(canvas);
        var settings = SettingsMenu(canvas);
        var layout = settings.transform.Find("SettingsButton/Mask/SettingsButtonLayout").gameObject;

        var language = Window<LanguageWindow>("LanguageWindow", canvas);
        language.gameObject.Add<AudioSource>();
        Label("Title", language.Window, Width / 2, 560, 500, 60, "LanguageTitleText");
        LanguageChoice("EnglishButton", language.Window, 400, "English", Language.ENGLISH);
        LanguageChoice("IcelandicButton", language.Window, 300, "Íslenska", Language.ICELANDIC);
        Clickable("CloseButton", language.Window, Width / 2, 200, 200, 60, "CloseText", language.CloseWindow);

        var languageButton = Picture("LanguageButton", layout, 0, 0, 80, 80).gameObject;
        languageButton.Add<Button>();
        languageButton.Add<ToggleObjectOnAndOff>().ObjectToToggle = language.Window;
        SlideOut(languageButton, 2);

        var reset = Window<ResetProgressWindow>("ResetProgressWindow", canvas);
        var parents = Window<ParentsWindow>("ParentsWindow", canvas);
        var parentalLock = ParentalLock(canvas, parents);

        var parentsButton = Clickable("ParentsButton", layout, 0, 0, 80, 80, null, parentalLock.OpenWindow).gameObject;
        SlideOut(parentsButton, 3);

        parents.ResetProgressWindow = reset;
        Label("Title", parents.Window, Width / 2, 620, 500, 60, "ParentsTitleText");
        Clickable("FacebookButton", parents.Window, 380, 530, 220, 60, "ParentsFacebookText", parents.OpenFacebookPage);
        Clickable("TwitterButton", parents.Window, 644, 530, 220, 60, "ParentsTwitterText", parents.OpenTwitterPage);
        Clickable("AppListingButton", parents.Window, 380, 450, 220, 60, "ParentsRateText", parents.OpenAppListing);
        Clickable("PrivacyPolicyButton", parents.Window, 644, 450, 220, 60, "ParentsPrivacyText", parents.OpenPrivacyPolicy);
        Clickable("EULAButton", parents.Window, 380, 370, 220, 60, "ParentsEulaText", parents.OpenEULA);
        Clickable("CreditsButton", parents.Window, 644, 370, 220, 60, "ParentsCreditsText", parents.PlayCredits);
        Clickable("ResetProgressButton", parents.Window, Width / 2, 290, 300, 60, "ParentsResetText", parents.OpenResetWindow);
        Clickable("CloseButton", parents.Window, Width / 2, 200, 200, 60, "CloseText", parents.CloseWindow);

        reset.ParentsWindow = parents;
        Label("Question", reset.Window, Width / 2, 480, 600, 80, "ResetQuestionText");
        Clickable("ConfirmButton", reset.Window, 400, 330, 200, 80, "ResetConfirmText", reset.ConfirmResetProgess);
        Clickable("CancelButton", reset.Window, 624, 330, 200, 80, "ResetCancelText", reset.CancelResetProgess);

        // The credits roll over everything else.
        parents.Credits = Credits(canvas);
    }

    private static void LanguageChoice(string name, GameObject window, float y, string languageName, Language language)
    {
        var button = Picture(name, window, Width / 2, y, 300, 80).gameObject;
        Picture("Glow", button, Width / 2, y, 320, 100).raycastTarget = false;
        var text = Build.Ui("Text", button, Width / 2, y, 300, 80).Add<Text>();
        text.text = languageName;
        text.raycastTarget = false;
        var choice = button.Add<LanguageButton>();
        choice.Language = language;
        button.Add<Button>().onClick.AddListener(choice.Clicked);
    }

    /// <summary>
    /// The window asking for a 2.5 s hold; when it unlocks it closes and opens
    /// <paramref name="parents"/> if there is one.
    /// </summary>
    private static MainMenuWindow ParentalLock(GameObject canvas, MainMenuWindow parents)
    {
        var window = Window<MainMenuWindow>("ParentalLockWindow", canvas);
        Label("Text", window.Window, Width / 2, 520, 600, 80, "ParentalLockText");
        var button = Picture("LockButton", window.Window, Width / 2, 380, 160, 160).gameObject;
        var glow = Picture("Glow", button, Width / 2, 380, 180, 180);
        glow.raycastTarget = false;
        var parentalLock = button.Add<ParentalLockButton>();
        parentalLock.Window = window;
        parentalLock.ParentsWindow = parents;
        parentalLock.UnlockSound = button.Add<AudioSource>();
        parentalLock.UnlockSound.clip = Sound("UnlockSound");
        parentalLock.Glow = glow;
        Clickable("CloseButton", window.Window, Width / 2, 200, 200, 60, "CloseText", window.CloseWindow);
        return window;
    }

    /// <summary>The credits, hidden until a window or the story end starts them.</summary>
    private static CreditsRoll Credits(GameObject canvas)
    {
        var go = Picture("Credits", canvas, Width / 2, Height / 2, Width, Height).gameObject;
        var roll = go.Add<CreditsRoll>();
        // The content starts just below the roll's rect; the roll moves it up until it has left at the top.
        float contentHeight = 600;
        var content = Build.Ui("Content", go, Width / 2, -contentHeight / 2, 600, contentHeight);
        roll.Content = (RectTransform)content.transform;
        Label("Title", content, Width / 2, -100, 600, 80, "CreditsTitleText");
        Label("Text", content, Width / 2, -350, 600, 300, "CreditsText");
        go.SetActive(false);
        return roll;
    }

    //==========================================
    // Settings menu, shared by the menus and the maps

    /// <summary>
    /// The panel on the tagged canvas that, while the sliding settings menu is open, closes it when
    /// tapped.
    /// </summary>
    private static void Transparency(GameObject canvas)
    {
        var panel = Picture("TransparencyPanel", canvas, Width / 2, Height / 2, Width, Height);
        panel.color = new Color(0, 0, 0, 0.3f);
        panel.gameObject.Add<EventTrigger>();
        panel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The settings button in the top right corner whose buttons slide out below it: sound effects,
    /// music, and the exit button when <paramref name="exit"/> is set.
    /// </summary>
    private static SlidingButtonContainer SettingsMenu(GameObject canvas, bool exit = false)
    {
        var root = Build.Ui("SettingsMenu", canvas, 960, 704, 100, 100);
        root.Add<AudioSource>().clip = Sound("ClickSound");
        var gear = Picture("SettingsButton", root, 960, 704, 100, 100).gameObject;
        var mask = Build.Ui("Mask", gear, 960, 450, 100, 420);
        mask.Add<Mask>();
        var layout = Build.Ui("SettingsButtonLayout", mask, 960, 450, 100, 420);

        var menu = root.Add<SlidingButtonContainer>();
        menu.ImageAnimator = gear.Add<Animator>();
        menu.ButtonAnimator = layout.Add<Animator>();

        SlideOut(SoundToggle("SoundEffectsButton", layout, SoundButtonType.soundEffectsVolume), 0);
        SlideOut(SoundToggle("MusicButton", layout, SoundButtonType.musicVolume), 1);
        if (exit)
        {
            var button = Picture("ExitButton", layout, 0, 0, 80, 80).gameObject;
            button.Add<Button>();
            SlideOut(button, 2);
        }
        return menu;
    }

    /// <summary>Puts a button of the sliding layout in its slot, the first just below the gear.</summary>
    private static void SlideOut(GameObject button, int slot)
    {
        button.transform.position = new Vector3(960, 600 - slot * 95, 0);
    }

    private static GameObject SoundToggle(string name, GameObject layout, SoundButtonType type)
    {
        var go = Picture(name, layout, 0, 0, 80, 80).gameObject;
        // The Button takes the press, so the tap is a click on this object and not on the sliding container.
        go.Add<Button>();
        var sound = go.Add<SoundButton>();
        sound.SoundButtonType = type;
        string art = type == SoundButtonType.musicVolume ? "Music" : "SoundEffects";
        sound.soundSprite = Art(art + "On");
        sound.mutedSoundSprite = Art(art + "Muted");
        return go;
    }

    //==========================================
    // World map

    /// <summary>
    /// The scroll view over the map's content: a level button per level of the edition with its
    /// waypoints, the player character, and in the main game the green box and the story-end
    /// button above the last level.
    /// </summary>
    private static void WorldMap(bool hourOfCode)
    {
        var canvas = Basics();
        int levelCount = LevelManager.LevelCount;
        // Above the last level the main game keeps room for the green box; the map is never shorter than the screen.
        float contentHeight = Mathf.Max(Height, LevelBottom + (levelCount - 1) * LevelStep + (hourOfCode ? LevelBottom : MapTop));

        var map = Picture("WorldMap", canvas, Width / 2, Height / 2, Width, Height).gameObject;
        var scroll = map.Add<ScrollRect>();
        var content = Build.Ui("Content", map, Width / 2, Height, Width, contentHeight);
        ((RectTransform)content.transform).pivot = new Vector2(0.5f, 1f);
        content.transform.position = new Vector3(Width / 2, Height, 0);
        scroll.content = (RectTransform)content.transform;
        scroll.horizontal = false;
        scroll.vertical = true;
        float bottom = Height - contentHeight;
        Picture("Background", content, Width / 2, bottom + contentHeight / 2, Width, contentHeight);

        var controller = map.Add<WorldMapController>();
        controller.VerticalBound = 0.1f;
        controller.HorizontalBound = 0f;
        scroll.onValueChanged.AddListener(controller.EnforceSrcollRectBoundaries);

        for (int level = 1; level <= levelCount; level++)
        {
            LevelButtonAt(content, level, bottom);
        }

        if (!hourOfCode)
        {
            float top = bottom + LevelBottom + (levelCount - 1) * LevelStep + MapTop / 2;
            var greenBox = Picture("GreenBox", content, Width / 2, top, 160, 160);
            greenBox.raycastTarget = false;
            controller.GreenBoxCharacter = greenBox.rectTransform;

            var storyEnd = Picture("StoryEndButton", content, Width / 2, top, 200, 200).gameObject;
            controller.StoryEndButton = storyEnd.Add<StoryButton>();
        }

        var player = Build.Ui("PlayerCharacter", content, 0, 0, 100, 120);
        controller.PlayerCharacter = (RectTransform)player.transform;
        var idle = Picture("Idle", player, 0, 0, 100, 120);
        idle.raycastTarget = false;
        controller.PlayerIdle = idle.gameObject;
        var jump = Picture("Jump", player, 0, 0, 100, 120);
        jump.raycastTarget = false;
        jump.gameObject.Add<Animator>();
        jump.gameObject.SetActive(false);
        controller.PlayerJump = jump.gameObject;

        controller.PlayButton = Clickable("PlayButton", canvas, 880, 90, 200, 100, "MenuPlayText", controller.PlayCurrent);

        Transparency(canvas);
        SettingsMenu(canvas, true);

        if (hourOfCode)
        {
            var certificate = Window<HourOfCodeCertificateWindow>("CertificateWindow", canvas);
            certificate.ParentalLockWindow = ParentalLock(canvas, null);
            Label("Title", certificate.Window, Width / 2, 580, 700, 100, "CertificateTitleText");
            Clickable("FacebookButton", certificate.Window, 350, 420, 260, 70, "CertificateFacebookText", certificate.FacebookButtonPressed);
            Clickable("TwitterButton", certificate.Window, 674, 420, 260, 70, "CertificateTwitterText", certificate.TwitterButtonPressed);
            Clickable("CertificateButton", certificate.Window, Width / 2, 310, 400, 70, "CertificateButtonText", certificate.CertificateButtonPressed);
            Clickable("CloseButton", certificate.Window, Width / 2, 200, 200, 60, "CloseText", certificate.CloseWindow);
        }
    }

    /// <summary>
    /// Level <paramref name="level"/>'s button: its three state images, the star container, the
    /// number, the anchor the character stands on, and the two waypoints on the way up from the
    /// level below.
    /// </summary>
    private static void LevelButtonAt(GameObject content, int level, float bottom)
    {
        float x = Width / 2 + (level % 2 == 1 ? -LevelSide : LevelSide);
        float y = bottom + LevelBottom + (level - 1) * LevelStep;
        var go = Build.Ui("Level" + level, content, x, y, 140, 140);
        go.Add<AudioSource>().clip = Sound("LevelButtonSound");

        var button = go.Add<LevelButton>();
        button.LevelNumber = level;
        button.UnlockedImage = Picture("UnlockedImage", go, x, y, 140, 140).gameObject;
        button.SelectedImage = Picture("SelectedImage", go, x, y, 140, 140).gameObject;
        button.LockedImage = Picture("LockedImage", go, x, y, 140, 140).gameObject;
        button.StarsSprite = new[] { Art("Stars0"), Art("Stars1"), Art("Stars2"), Art("Stars3") };

        var stars = Picture("StarContainer", go, x, y - 80, 140, 40);
        stars.raycastTarget = false;
        stars.gameObject.SetActive(false);
        Build.Ui("Character", go, x, y + 90, 10, 10);
        var number = Build.Ui("Text", go, x, y, 80, 80).Add<Text>();
        number.raycastTarget = false;

        if (level > 1)
        {
            float previousX = Width / 2 + (level % 2 == 0 ? -LevelSide : LevelSide);
            for (int i = 1; i <= 2; i++)
            {
                float along = i / 3f;
                var waypoint = Build.Ui("Waypoint" + i, go, Mathf.Lerp(previousX, x, along), y - LevelStep * (1 - along), 10, 10);
                waypoint.Add<Waypoint>().WaypointNumber = i;
            }
        }
    }

    //==========================================
    // Story

    private static void StoryBeginningScene()
    {
        var canvas = Basics();
        var story = Build.Go("StoryBeginning").Add<StoryBeginning>();
        story.SongSource = Source(story.gameObject, "SongSource");
        story.AmbientSource = Source(story.gameObject, "AmbientSource");
        story.VoicesSource = Source(story.gameObject, "VoicesSource");
        story.FXSource = Source(story.gameObject, "FXSource");

        story.PanelOneSong = Sound("PanelOneSong");
        story.PanelOneAmbienceSound = Sound("PanelOneAmbience");
        story.BalloonVoicesSound = Sound("BalloonVoices");
        story.PanelTwoSong = Sound("PanelTwoSong");
        story.SeagullAttackSound = Sound("SeagullAttack");
        story.BalloonSound = Sound("Balloon");
        story.BalloonCrashSound = Sound("BalloonCrash");
        story.GreenBoxFallSound = Sound("GreenBoxFall");
        story.PanelFourAmbienceSound = Sound("PanelFourAmbience");
        story.GreenBoxCrashSound = Sound("GreenBoxCrash");
        story.EnemyVoicesSound = Sound("EnemyVoices");
        story.PanelFourSong = Sound("PanelFourSong");
        story.PanelFiveAmbienceSound = Sound("PanelFiveAmbience");
        story.PanelFiveSong = Sound("PanelFiveSong");
        story.PanelFiveVoicesSound = Sound("PanelFiveVoices");
        story.PanelFiveSecondVoiceSound = Sound("PanelFiveSecondVoice");
        story.PanelSixSnareSound = Sound("PanelSixSnare");
        story.PanelSixJumpSound = Sound("PanelSixJump");

        for (int panel = 1; panel <= 6; panel++)
        {
            Picture("StoryPanel" + panel, canvas, Width / 2, Height / 2, Width, Height).raycastTarget = false;
        }
        Clickable("SkipButton", canvas, 900, 70, 180, 80, "StorySkipText", story.ChangeToLevelScene);
    }

    private static void StoryEndScene()
    {
        var canvas = Basics();
        var story = Build.Go("StoryEnd").Add<StoryEnd>();
        story.AmbienceSource = Source(story.gameObject, "AmbienceSource");
        story.SongAudioSource = Source(story.gameObject, "SongAudioSource");
        story.VoicesAudioSource = Source(story.gameObject, "VoicesAudioSource");
        story.SFXAudioSource = Source(story.gameObject, "SFXAudioSource");

        story.PanelOneMusic = Sound("PanelOneMusic");
        story.PanelOneBoxes = Sound("PanelOneBoxes");
        story.PanelOneVolcano = Sound("PanelOneVolcano");
        story.PanelTwoEnemies = Sound("PanelTwoEnemies");
        story.PanelTwoBalloon = Sound("PanelTwoBalloon");
        story.PanelTwoWater = Sound("PanelTwoWater");
        story.PanelThreeMusic = Sound("PanelThreeMusic");
        story.PanelThreeHiro = Sound("PanelThreeHiro");
        story.PanelThreeWind = Sound("PanelThreeWind");
        story.PanelThreeRope = Sound("PanelThreeRope");
        story.PanelThreeZoom = Sound("PanelThreeZoom");
        story.PanelThreeBisHiro = Sound("PanelThreeBisHiro");
        story.PanelThreeBisWind = Sound("PanelThreeBisWind");
        story.PanelFourEnd = Sound("PanelFourEnd");
        story.PanelFourWind = Sound("PanelFourWind");

        for (int panel = 1; panel <= 4; panel++)
        {
            Picture("StoryPanel" + panel, canvas, Width / 2, Height / 2, Width, Height).raycastTarget = false;
        }
        Clickable("ContinueButton", canvas, 900, 70, 180, 80, "StoryContinueText", story.ShowCredits);
        story.CreditsRoll = Credits(canvas);
    }

    //==========================================
    // Small builders

    /// <summary>
    /// A window component on an object that stays active, so Start and FindObjectOfType reach it;
    /// its Window is the child panel, hidden until opened.
    /// </summary>
    private static T Window<T>(string name, GameObject canvas) where T : MainMenuWindow
    {
        var holder = Build.Ui(name, canvas, Width / 2, Height / 2, Width, Height);
        var window = holder.Add<T>();
        window.Window = Picture("Window", holder, Width / 2, Height / 2, 760, 560).gameObject;
        window.Window.SetActive(false);
        return window;
    }

    private static Image Picture(string name, GameObject parent, float x, float y, float w, float h)
    {
        var image = Build.Ui(name, parent, x, y, w, h).Add<Image>();
        image.sprite = Art(name);
        return image;
    }

    /// <summary>A text showing the language file's value of <paramref name="key"/>.</summary>
    private static Text Label(string name, GameObject parent, float x, float y, float w, float h, string key)
    {
        var go = Build.Ui(name, parent, x, y, w, h);
        var text = go.Add<Text>();
        text.raycastTarget = false;
        go.Add<LocalizedText>().localizedKey = key;
        return text;
    }

    /// <summary>A button calling <paramref name="onClick"/>, labelled with the text of <paramref name="key"/> when given.</summary>
    private static Button Clickable(string name, GameObject parent, float x, float y, float w, float h, string key, UnityAction onClick)
    {
        var go = Picture(name, parent, x, y, w, h).gameObject;
        var button = go.Add<Button>();
        button.onClick.AddListener(onClick);
        if (key != null)
        {
            Label("Text", go, x, y, w, h, key);
        }
        return button;
    }

    private static AudioSource Source(GameObject parent, string name)
    {
        return Build.Go(name, parent).Add<AudioSource>();
    }

    private static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    private static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }

    private static AudioMixerSnapshot Snapshot(AudioMixer mixer, string name)
    {
        return new AudioMixerSnapshot { name = name, audioMixer = mixer };
    }
}
