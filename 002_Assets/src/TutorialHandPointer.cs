/*
 * Hand animation that points at a target transform and loops a press. It pauses while a simulation
 * runs, while the colour picker or result panel shows, or while another token is dragged. It
 * replays through CheckOnStartToken only if the program still lacks its token type. In
 * colour-picker mode it follows the button every frame and finishes once the picker closes. It
 * subscribes to simulation events in Awake and unsubscribes when stopped or destroyed.
 */
using System;
using System.Linq;
using Radiant.Boxes.Ingame;
using UnityEngine;
using Radiant.Boxes.Action;
using SmartLocalization;
using UnityEngine.UI;

public class TutorialHandPointer : ATutorialHand
{
  public Transform PointingAt { get; set; }

  [Range (0, 2)]
  public float scaleInTime;
  [Range (0, 2)]
  public float fingerPressTime;

  /* Is game in simulation right now? */
  protected bool _isGameInSimulation;

  public bool HasSetupPosition { get; private set; }
  public ActionType TokenType { get; internal set; }
  public PointerType Type { get; set; }
  public enum PointerType
  {
    TokenPointer,
    ColorPickerButtonPointer
  }
  public override TutorialType TutorialType
  {
    get
    {
      return TutorialType.PointingAtToken;
    }
  }


  protected override void Awake()
  {
    base.Awake();

    GameController.OnSimulationStart += OnSimulationStart;
    GameController.OnSimulationEnds   += OnSimulationEnds;
  }

  public override void PlayTutorial(Action doneCallback)
  {
    base.PlayTutorial(doneCallback);
    // The offset is applied only once. It moves the whole hand so its finger sits on PointingAt,
    // and later replays reuse that position.
    if (!HasSetupPosition)
    {
      HasSetupPosition = true;
      var targetPosition  = PointingAt.position;
      var fingerPosition  = _fingerPointer.transform.position;
      transform.position += targetPosition - fingerPosition;
    }

    Show();

    StartCoroutine(LoopPress(fingerPressTime));
  }

  private void OnSimulationStart()
  {
    if (State == TutorialState.Playing)
    {
      _isGameInSimulation = true;
      PauseTutorial();
    }
  }
  private void OnSimulationEnds()
  {
    // Only a pause is undone here; a tutorial that is stopped or not started stays as it is.
    if (State == TutorialState.Paused)
    {
      _isGameInSimulation = false;
      if (!UIController.ResultContainer.IsShowing)
      {
        CheckOnStartToken();
      }
    }
  }

  private void Update()
  {
    // Do not work while in simulation!
    if (_isGameInSimulation)
      return;

    // Recentres every frame, so the finger keeps tracking the button if it moves.
    if (Type == PointerType.ColorPickerButtonPointer)
    {
      var targetPosition  = PointingAt.position;
      var fingerPosition  = _fingerPointer.transform.position;
      transform.position += targetPosition - fingerPosition;

      // When the picker closes, this pointer ends through StopTutorial, which fires the done
      // callback.
      if (!UIController.ColorPicker.IsShowing)
      {
        Hide();
        this.StopAllCoroutines();
        StopTutorial();
      }
    }
    else
    {
      // if color picker or result is showing, pause this tutorial
      if (UIController.ColorPicker.IsShowing || UIController.ResultContainer.IsShowing)
      {
        if (State == TutorialState.Playing)
        {
          PauseTutorial();
        }
      }
      else
      {
        if (State == TutorialState.Playing)
        {
          // if user is dragging something else stop it.
          if (TokenPoolManager.AllTokens.Any(token => token.BeingDragged))
          {
            PauseTutorial();
          }
        }
        else if (State == TutorialState.Paused)
        {
          if (TokenPoolManager.AllTokens.All(token => !token.BeingDragged))
          {
            CheckOnStartToken();
          }
        }
      }
    }
  }

  private void CheckOnStartToken()
  {
    var tokenTypes = UIController.OnStartToken.GetAllChildTokens().Select(t => t.TokenType);
    // Replays only while no child of OnStart has TokenType, and also when OnStart has no children.
    // Once one is attached, the hand stays hidden and paused.
    if (tokenTypes.All(tokenType => tokenType != TokenType))
    {
      PlayTutorial(DoneCallback);
    }
  }

  protected override void OnDestroy()
  {
    GameController.OnSimulationStart -= OnSimulationStart;
    GameController.OnSimulationEnds -= OnSimulationEnds;
  }
  public override void PauseTutorial()
  {
    State = TutorialState.Paused;
    Hide();
    StopAllCoroutines();
  }

  public override void StopTutorial()
  {
    // This early return stops the done callback from firing twice, for example when Update sees
    // the closed picker on later frames.
    if (State == TutorialState.Stopped)
      return;

    State = TutorialState.Stopped;
    GameController.OnSimulationStart -= OnSimulationStart;
    GameController.OnSimulationEnds -= OnSimulationEnds;

    if (DoneCallback != null)
    {
      DoneCallback();
    }
  }
}
