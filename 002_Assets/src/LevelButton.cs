/*
 * Drives one level button on the world map. The button shows a locked, unlocked or selected image
 * and, unless locked, a star sprite from the controller's star count. A click on an unlocked
 * button passes it to the WorldMapController as the selection. A click on the selected button
 * launches the current level and blocks further clicks. SetLevelManager must run after Awake,
 * because it uses the children that Awake looks up by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class LevelButton : MonoBehaviour, IPointerClickHandler {

	/// <summary>
	/// Seconds that LoadLevel waits before loading the level's environment.
	/// </summary>
	private const float BUTTON_SOUND_TIME = 0.3f;

    public int LevelNumber = 1;
	public GameObject UnlockedImage;
	public GameObject SelectedImage;
	public GameObject LockedImage;
	public Transform StarPrefab;
	public Sprite[] StarsSprite;

	private WorldMapController _levelController;
	private LevelStateType _levelState;
	private Transform _stars;
	private RectTransform _characterAnchor;
	private bool _isLoading;
	private AudioSource _audioSource;
	private Image _starsImage;
	private GameObject _levelText;
	private bool _interactable;

	public RectTransform CharacterAnchor {
		get { return _characterAnchor; }
	}

	public RectTransform RectTransform {
		get;
		private set;
	}

	/// <summary>
	/// Finds the "StarContainer", "Character" and "Text" children by name; a missing child makes
	/// these lines throw.
	/// </summary>
	void Awake() {
		RectTransform = GetComponent<RectTransform>();
		_stars = RectTransform.Find ("StarContainer");
		_starsImage = _stars.GetComponent<Image> ();
		_characterAnchor = RectTransform.Find ("Character") as RectTransform;
		_audioSource = GetComponent<AudioSource>();
		_levelText = RectTransform.Find ("Text").gameObject;
		_levelText.GetComponent<Text> ().text = LevelNumber.ToString();
	}

	public void LoadLevel(){

		// Set before the delay, so the level number is recorded when the environment loads.
		GameController.LevelSelectedFromLevelScreen = LevelNumber;

		StartCoroutine (Utils.Wait (BUTTON_SOUND_TIME, () => {

			EnvironmentType env = LevelManager.GetEnvironmentForLevel(LevelNumber);
			SceneManager.LoadEnvironment (env);
		}));
	}

	internal void SetLevelManager(WorldMapController levelController) {
		_levelController = levelController;

		int unlocked = levelController.UnLockedLevel;
	    LevelButton selected = levelController.SelectedLevel;
		// Selection wins over the unlock check. For example, with UnLockedLevel 3, level 5 is
		// locked unless the edition is HourOfCode, which unlocks every level.
		if (selected == this) {
			_levelState = LevelStateType.selected;
			UpdateStars ();
		} else if (unlocked >= LevelNumber || GameController.GameEdition == GameEdition.HourOfCode) {
			_levelState = LevelStateType.unlocked;
			UpdateStars ();
		} else {
			_levelState = LevelStateType.locked;
		}
        UpdateStateImage();
	}
    
	public void SetCurrentState(LevelStateType state) {
		_levelState = state;
        UpdateStateImage();
	}

	public void UpdateStars(){

		// Locked buttons leave the star container as it is.
		if (_levelState == LevelStateType.locked)
			return;

		_stars.gameObject.SetActive (true);
		int level_stars = _levelController.GetLevelStars(LevelNumber);

		// StarsSprite needs four entries; counts outside 0–3 leave the sprite unchanged.
		switch (level_stars) {
		case 0:
			_starsImage.sprite = StarsSprite [0];
			break;
		case 1:
			_starsImage.sprite = StarsSprite [1];
			break;
		case 2:
			_starsImage.sprite = StarsSprite [2];
			break;
		case 3:
			_starsImage.sprite = StarsSprite [3];
			break;
		}
	}
    
    private void UpdateStateImage()
    {
        // Resets everything first; any state not matched below is shown as locked, with the number
        // hidden.
        LockedImage.SetActive(false);
        SelectedImage.SetActive(false);
        UnlockedImage.SetActive(false);
        _levelText.SetActive(true);
        _interactable = true;

        switch (_levelState)
        {
            case LevelStateType.unlocked:
                UnlockedImage.SetActive(true);
                break;
            case LevelStateType.selected:
                SelectedImage.SetActive(true);
                break;
            default:
                LockedImage.SetActive(true);
                _interactable = false;
                _levelText.SetActive(false);
                break;
        }
    }

	public void OnPointerClick(PointerEventData eventData) {
		// _isLoading is never cleared here, so a launched level ignores later clicks; locked
		// buttons ignore all clicks.
		if (_isLoading)
			return;
	    if (_levelState == LevelStateType.selected) {
            _isLoading = true;
            _audioSource.Play();
            _levelController.PlayCurrent();
		} else if (_levelState == LevelStateType.unlocked) {
            _audioSource.Play();
            _levelController.SetSelectedLevel(this);
		}
	}
}
