using UnityEngine;
using UnityEngine.UI;
using System.Linq;


/// <summary>
/// Shows the current block count next to the optimal count used for three stars.
/// </summary>
public class StarMetricController : MonoBehaviour {

	public Text[] ThreeStarTexts;
	public Text PhoneTokenCountText;
	public Text TabletTokenCountText;
	private Text TokenCountText { get { return UIController.CurrentFormFactor == FormFactor.Phone ? PhoneTokenCountText : TabletTokenCountText; } }

	public AnimationClip SlideInAnimation; ///< animation for showing star metrics; assigned in Unity Editor
	public FloatingTokenCounterText FloatingTextPrefab; ///< The prefab animation which floats the text t1-->t2 on change (and deletes self); assigned in Unity Editor

    private int _lastTokenCount;

	public void Awake()
	{
		// These events are static, so they are unsubscribed in OnDestroy to avoid calls into a
		// destroyed object.
		OnStartToken.OnAttached += OnTokenCountChange;
		OnStartToken.OnDetached += OnTokenCountChange;
	}

	public void Setup(int startTokenCount)
	{
		foreach (var threeStarCountText in ThreeStarTexts)
		{
			threeStarCountText.text = LevelManager.CurrentLevelInfo.OptimalTokenCount.ToString();
		}

		_lastTokenCount = startTokenCount;

		UpdateTokenCountGraphics();
	}

	/// <summary>
	/// Change tokenCount number on non-cinematic level restart
	/// </summary>
	/// <param name="tokenTreeSize"></param>
	internal void UpdateTokenCountSilent(int tokenTreeSize)
	{
		_lastTokenCount = tokenTreeSize; 
		UpdateTokenCountGraphics();
    }

	/// <summary>
	/// Assigned to the OnStartToken.OnAttached and OnStartToken.OnDetached events, these events get fired programatically (not via a script interface)
	/// </summary>
	public void OnTokenCountChange()
	{
		// The floating text shows the difference from the previous count. For example going from 5
		// to 7 shows "+2", and the stored count then becomes 7.
		var tokenCount = UIController.OnStartToken.GetAllChildTokens().Count();
		var floatingText = Instantiate(FloatingTextPrefab);
		floatingText.StartFloating(tokenCount - _lastTokenCount);
        var floatingTextTransform = floatingText.transform;
		floatingTextTransform.SetParent(transform, false);
		floatingTextTransform.position = TokenCountText.transform.position;
		_lastTokenCount = tokenCount;
		UpdateTokenCountGraphics();
	}

	/// <summary>
	/// OnEnable is called by unity, created when toggling the activation of this component.  To make star metrics update the token count when toggling it on, we
	/// need to account for the lastTokenCount changing since last time we were on.  More generically: activation of MonoBehaviours begins after the constructors run,
	/// and no events are fired, which wreaks havoc with initializing logic.  
	/// </summary>
	public void OnEnable()
	{
		//This gets called when we activate this MonoBehaviour, which occurs at a random time after levelmanager runs UIController.OnStartToken.Assign
		// OnEnable(), however, will be called at the right time: after the constructors are run, but before Update, and after LevelManager calls Assign.

		if (UIController.OnStartToken != null)
		{
			// The count is resynced without floating text, because attach or detach events fired
			// while this was disabled were not tracked.
			_lastTokenCount = UIController.OnStartToken.GetAllChildTokens().Count();
			UpdateTokenCountGraphics();
		}
	}

	public void UpdateTokenCountGraphics()
	{
		TokenCountText.text = _lastTokenCount.ToString();
	}

	public void OnDestroy()
	{
		OnStartToken.OnAttached -= OnTokenCountChange;
		OnStartToken.OnDetached -= OnTokenCountChange;
	}


}
