/*
 * Handles the condition area of a two-branch token. Clicking it opens the color picker and a
 * spinning glow, and a canvas click closes the glow again. ShowGlow records the condition at
 * opening, so HideGlow can play a Fill animation onto the new sprite when the choice changed.
 * Sprites come from the color picker's list, matched on condition and current environment.
 */
using Assets.Code.Token;
using Radiant.Boxes.Condition;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TwoBranchTokenParameterPicker : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
  private TwoBranchToken _parent;
  public Sprite EmptyGlow;

  private Image _coloredTileImage;
  private Image _glowBackground;

  private Image _clockwiseGlow;
  private Image _counterClockwiseGlow;

  public float RotationSpeed = 15.0f;

  private Animator _glowAnimator;
  private ConditionType _conditionWhenGlowWasShown;

  public bool ShowingGlow { get; private set; }
  
  private void Awake()
  {
    // The handler stays subscribed for the object's lifetime; OnDestroy removes it.
    UIController.OnCanvasClick += UiController_OnCanvasClick;

    _parent = GetComponentInParent<TwoBranchToken>();

    _clockwiseGlow = transform.Find("Glow/Clockwise").GetComponent<Image>();
    _counterClockwiseGlow = transform.Find("Glow/CounterClockwise").GetComponent<Image>();
    _glowBackground = transform.Find("Glow/Background").GetComponent<Image>();

    _coloredTileImage = transform.Find("Filler/ColoredTileImage").GetComponent<Image>();

    _glowAnimator = GetComponent<Animator>();
  }
  public void Update()
  {
    if(ShowingGlow)
    {
      // RotationSpeed is in degrees per second. At 15 and 60 fps, each ring turns 0.25 degrees per
      // frame, the two rings in opposite directions.
      var angle = RotationSpeed*Time.deltaTime;
      _clockwiseGlow.rectTransform.Rotate( new Vector3( 0, 0, angle ) );
      _counterClockwiseGlow.rectTransform.Rotate( new Vector3( 0, 0, -angle ) );
    }
  }

  private void UiController_OnCanvasClick(ref bool wasConsumed)
  {
    // The click is reported as consumed only when it closed an open glow.
    if(ShowingGlow)
    {
      HideGlow();
      wasConsumed = true;
    }
  }


  public void OnPointerDown(PointerEventData eventData)
  {
    // Presses are forwarded, so pressing on the picker acts like pressing on the token itself.
    _parent.OnPointerDown( eventData );
  }


  public void OnPointerClick(PointerEventData eventData)
  {
    // Respects the parent's interaction lock and ignores preassembled tokens.
    if (!_parent.AllowInteraction(_parent)) return;
    if (_parent.InteractionType == TokenInteractionType.Preassembled) return;

    _parent.OnPointerUp( eventData );

    if(!ShowingGlow)
    {
      UIController.ShowColorPickerFor(_parent);
      ShowGlow();
    }
  }
  
  public void Reset()
  {
    _coloredTileImage.enabled = false;
    _glowBackground.sprite = EmptyGlow;
  }

  public void ShowGlow()
  {
    if(!ShowingGlow)
    {
      ShowingGlow = true;

      UIController.HidePlayButton();
      // Saved so HideGlow can tell whether a different condition was picked.
      _conditionWhenGlowWasShown = _parent.ConditionType;

      _clockwiseGlow.enabled = _counterClockwiseGlow.enabled = true;

      // The background is left unchanged when no sprite matches the condition in the current
      // environment.
      var backgroundSprite = GetBackgroundSprite(_parent.ConditionType);
      if(backgroundSprite != null)
      {
        _glowBackground.sprite = backgroundSprite;
        _glowBackground.enabled = true;
      }

      _glowAnimator.SetBool( "ShowGlow", true );
    }
  }

  public void HideGlow()
  {
    if(ShowingGlow)
    {
      // If the condition is unchanged, the glow just animates out. If it changed, the background
      // takes the new condition's sprite and Fill plays before the glow turns off.
      if(_conditionWhenGlowWasShown == _parent.ConditionType && _glowAnimator != null)
      {
        _glowAnimator.SetBool( "ShowGlow", false );
      }
      else
      {
        _glowBackground.sprite = GetBackgroundSprite( _parent.ConditionType );
        _glowBackground.enabled = true;

        _glowAnimator.SetTrigger( "Fill" );
        _glowAnimator.SetBool( "ShowGlow", false );
      }

      ShowingGlow = false;
      UIController.ShowPlayButton();

      _clockwiseGlow.enabled = _counterClockwiseGlow.enabled = false;

      _glowBackground.enabled = false;
    }


  }

  public void SwitchToCurrentBackgrounds()
  {
    _coloredTileImage.sprite = GetBackgroundSprite( _parent.ConditionType );
    _coloredTileImage.enabled = true;
  }


  public static Sprite GetBackgroundSprite(ConditionType type)
  {
    // Returns the first sprite for the condition in the current environment, or null when none
    // matches.
    return ( from parameter in UIController.ColorPicker.ColorSprites
             where ( parameter.ColorType == type && parameter.Environment == EnvironmentController.CurrentEnvironment )
             select parameter.ConditionalTokenImage).FirstOrDefault();
  }

  private void OnDestroy()
  {
    // Unsubscribing keeps the static event from invoking a handler on a destroyed object; the
    // color picker is hidden as well.
    UIController.OnCanvasClick -= UiController_OnCanvasClick;
    UIController.HideColorPicker();
  }

}
