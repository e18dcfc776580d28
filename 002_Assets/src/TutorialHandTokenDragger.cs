using System;
using System.Linq;
using Radiant.Boxes.Ingame;
using UnityEngine;
using Radiant.Boxes.Action;
using SmartLocalization;

/// <summary>
/// Animated hand that carries a token of TokenType toward the program. The player can grab that
/// token, which pauses the tutorial and moves the token to the code canvas.
/// </summary>
public class TutorialHandTokenDragger : ATutorialHand
{
  private bool _hasInstancedNewToken;
  private AToken _userDraggedToken;
  private AToken _tutorialDraggedToken;

  public ActionType TokenType { get; internal set; }

  /* Is token dragging into a block? */
  public bool IsDraggingIntoBlock { get; set; }

  public Func<bool> DoneDraggingIntoBlockCallBack { get; set; }

  public override TutorialType TutorialType
  {
    get
    {
      return TutorialType.TokenDragger;
    }
  }

  protected override void Start()
  {
    base.Start();
    _hasInstancedNewToken = false;
    // The carried token is parented to this child, so renaming the path breaks token spawning.
    _fingerPointer = transform.Find("TutorialTokenDragger/pointer");
  }

  protected AToken GetTutorialToken()
  {
    var tokenPrefab = TokenPoolManager.GetPrefabForTokenType(TokenType);
    var newToken = Instantiate(tokenPrefab);

    newToken.Setup(TokenType, TokenInteractionType.Normal);
    newToken.IsTutorialSpawnedToken = true;
    // The token is parented to the finger so it moves with the animation. Zero local position puts
    // it on the fingertip.
    newToken.rectTransform.SetParent(_fingerPointer, true);
    // Local position of new instance
    newToken.rectTransform.localPosition = Vector3.zero;
    newToken.rectTransform.localScale = UIController.TokenScale;

    // Callbakc when dragging starts
    Func<AToken, bool> startDragCallback = (t) =>
      {
        // The taken token is no longer the hand's: the pause below leaves it for the player, and the
        // next spawn gives the hand a new token
        _hasInstancedNewToken = false;
        _tutorialDraggedToken = null;

        // tutorial pause to continue tooltip user is using
        PauseTutorial();

        // setup token to be placed out of tutorial controll
        t.rectTransform.SetParent(UIController.CodeCanvas, true);
        // Swaps in AToken.AllowInteractionFunc, so later drags of this token no longer pause the
        // tutorial.
        t.AllowInteractionRecursive(AToken.AllowInteractionFunc);

        return true;
      };

    newToken.AllowInteractionRecursive(startDragCallback);

    return newToken;
  }
  public void SpawnToken()
  {
    // The token is created once and reused until the player takes it. Later spawns only reactivate it.
    if (_tutorialDraggedToken == null)
    {
      _tutorialDraggedToken = GetTutorialToken();
    }

    _tutorialDraggedToken.gameObject.SetActive(true);
    _hasInstancedNewToken = true;
  }
  public void DestroyToken()
  {
    _tutorialDraggedToken.gameObject.SetActive(false);
    _hasInstancedNewToken = false;
  }

  void Update()
  {
    // Does nothing before the first play.
    if (State == TutorialState.NotStarted)
      return;

    // Re-add it to pool when user destroy token or token is not into any positioner
    foreach (var token in TokenPoolManager.AllTokens)
    {
      if (token.gameObject.activeSelf)
      {
        // Each frame, every active loose token the player isn't holding is hidden, except the
        // tutorial's own token and OnStart tokens. This also closes the colour picker.
        bool validToBeHidden = (token.IsTutorialSpawnedToken == false &&
                                token.BeingDragged == false &&
                                token.TokenType != ActionType.OnStart &&
                                token.Parent == null);

        if (validToBeHidden)
        {
          token.gameObject.SetActive(false);
          UIController.HideColorPicker();
        }
      }
    }


    // In into-block mode, the step finishes only after the player has dragged, which pauses the
    // tutorial, and the callback reports the block filled.
    if (IsDraggingIntoBlock)
    {
      if (State == TutorialState.Paused && DoneDraggingIntoBlockCallBack())
      {
        StopTutorial();
      }
    }
    else if (UIController.OnStartToken.HasTokenAttached)
    {
      // On level 1, the first attached token ends free play: all spawners are disabled and that
      // token is locked.
      if (LevelManager.CurrentLevelId == 1)
      {
        foreach (var tokenSpawner in UIController.ToolBox.TokenSpawners)
        {
          tokenSpawner.Button.interactable = false;
        }

        UIController.OnStartToken.DefaultPlacement.TokenInPlacement.AllowInteractionRecursive(AToken.NotAllowInteractionFunc);
      }
      StopTutorial();
    }
    else if (State == TutorialState.Stopped)
    {
      // A stopped tutorial restarts when the start token has nothing attached again.
      PlayTutorial(DoneCallback);
    }


    if (State == TutorialState.Paused)
    {
      // A pause from a token taken from the hand has no dragged token to wait for: that token is not
      // in the pool searched below, so the tutorial stays paused until the program changes.
      if (_userDraggedToken != null && !_userDraggedToken.BeingDragged)
      {
        PlayTutorial(DoneCallback);
      }
    }
    else
    {
      // Skips the tutorial's own token so the hand's animated drag doesn't pause itself.
      _userDraggedToken = TokenPoolManager.AllTokens.
        Where(token => token.BeingDragged &&
            !object.ReferenceEquals(_tutorialDraggedToken, token)).FirstOrDefault();

      if (_userDraggedToken != null)
      {
        PauseTutorial();
      }
    }
  }

  public override void PlayTutorial(Action doneCallback)
  {
    // Update calls this every frame while stopped or paused. The guard keeps it from restarting
    // the animation.
    if (State == TutorialState.Playing)
      return;

    base.PlayTutorial(doneCallback);
    Show();

    _hasInstancedNewToken = false;

    _tutorialAnimator.SetBool("Playing", true);
  }
  public override void PauseTutorial()
  {
    if (State == TutorialState.Stopped)
      return;

    if (_hasInstancedNewToken)
    {
      DestroyToken();
    }

    Hide();

    _tutorialAnimator.SetBool("Playing", false);

    State = TutorialState.Paused;
  }
  public override void StopTutorial()
  {
    if (State == TutorialState.Stopped)
      return;

    // Pausing first hides the hand and any spawned token before the done callback runs.
    PauseTutorial();

    State = TutorialState.Stopped;

    if (DoneCallback != null)
    {
      DoneCallback();
    }
  }
}
