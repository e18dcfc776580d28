/*
 * Each step's hand calls UpdateState when it finishes. GetNewState moves on only if the scene
 * shows that step's goal was met; otherwise the same step is set up again, so a step that ends
 * without its result replays. SetupLocks runs before every step and resets the shared
 * UIController, placement and spawner flags.
 */
using UnityEngine.UI;
using System;
using System.Linq;
using Radiant.Boxes.Ingame;
using UnityEngine;
using Radiant.Boxes.Action;
using UnityEngine.Events;
using Radiant.Boxes.Blockly;

/// <summary>
/// Guided loop lesson: drag in Repeat, pick a colour, drag MoveWest into the loop, press play. Each
/// step locks controls first, and its hand's done callback advances the lesson.
/// </summary>
public class RepeatTutorialManager : ForcedTutorialManager
{

  /// <summary>
  /// State is assigned before SetupState runs, so State always names the step being shown.
  /// </summary>
  private void UpdateState()
  {
    SetupState(State = GetNewState(State));
  }

  protected override void SetupState(ForceTutorialState state)
  {
    SetupLocks(state);
    switch (state)
    {
      case ForceTutorialState.DragInTwoBranchToken:
        TwoBranchTokenDragger.gameObject.SetActive(true);
        // The hand is activated at once but starts only after the wait. TokenType must be set
        // before PlayTutorial because the dragger spawns a token of that type.
        StartCoroutine(Utils.Wait(DRAG_IN_REPEAT_WAIT_TIME, () =>
        {
          TwoBranchTokenDragger.TokenType = ActionType.RepeatUntil;
          TwoBranchTokenDragger.PlayTutorial(UpdateState);
        }));
        break;

      case ForceTutorialState.SelectColor:
        ColorPickerButtonPointer.gameObject.SetActive(true);
        StartCoroutine(Utils.Wait(SELECT_COLOR_WAIT_TIME, () =>
        {
          // Points at the first colour button whose GameObject is active. First throws if none is
          // active, so the picker must be showing its buttons when the wait ends.
          ColorPickerButtonPointer.PointingAt = UIController.ColorPicker.ColorButtons.Where(color => color.Value.gameObject.activeSelf)
            .Select(color => color.Value.transform).First();
          ColorPickerButtonPointer.Type = TutorialHandPointer.PointerType.ColorPickerButtonPointer;
          ColorPickerButtonPointer.PlayTutorial(UpdateState);
        }));
        break;

      case ForceTutorialState.DragInSimpleToken:
        SimpleTokenDragger.gameObject.SetActive(true);
        StartCoroutine(Utils.Wait(DRAG_IN_FORWARD_WAIT_TIME, () =>
        {
          SimpleTokenDragger.TokenType = ActionType.MoveWest;
          SimpleTokenDragger.IsDraggingIntoBlock = true;
          // Returns true once the Repeat token under OnStart holds a token in its inside branch,
          // because a Unity object converts to bool as existing and not destroyed.
          SimpleTokenDragger.DoneDraggingIntoBlockCallBack = () =>
            {
              var token = UIController.OnStartToken.DefaultPlacement.TokenInPlacement as TwoBranchToken;
              return token.InsideBranchPlacement.TokenInPlacement;
            };
          SimpleTokenDragger.PlayTutorial(UpdateState);
        }));
        break;

      case ForceTutorialState.PressPlay:
        PlayButtonPointer.gameObject.SetActive(true);
        StartCoroutine(Utils.Wait(PRESS_PLAY_WAIT_TIME, () =>
        {
          PlayButtonPointer.PlayTutorial(UpdateState);
        }));
        break;
    }
  }

  /// <summary>
  /// Only reads scene state. It returns the next step if the current goal is met and the same step
  /// otherwise. PressPlay, and any state without a case, return themselves.
  /// </summary>
  private static ForceTutorialState GetNewState(ForceTutorialState state)
  {
    switch (state)
    {
      case ForceTutorialState.DragInTwoBranchToken:
        if (UIController.OnStartToken.HasTokenAttached)
        {
          return ForceTutorialState.SelectColor;
        }
        break;
      case ForceTutorialState.SelectColor:
        // In this step the picker cannot be dismissed, so its closing is taken to mean a colour
        // was chosen.
        if (!UIController.ColorPicker.IsShowing)
        {
          return ForceTutorialState.DragInSimpleToken;
        }
        break;
      case ForceTutorialState.DragInSimpleToken:
        // Two tokens under the start token, as when MoveWest sits inside Repeat.
        if (UIController.OnStartToken.GetAllChildTokens().Count() == 2)
        {
          return ForceTutorialState.PressPlay;
        }
        break;
    }
    return state;
  }

  private static void SetupLocks(ForceTutorialState state)
  {
    // Locks applied in every step: no canvas taps, the picker can't be dismissed, only the OnStart
    // token itself reacts, and only empty always-open placements accept tokens.
    UIController.AllowCanvasClicks = false;
    UIController.ColorPicker.AllowDismissal = false;
    UIController.OnStartToken.AllowInteractionRecursive((token) => { return token.TokenType == ActionType.OnStart; });

    foreach (var placement in TokenPoolManager.AllPlacements)
    {
      placement.AllowTokensToAttach = placement.IsAlwaysOpen && placement.TokenInPlacement == null;
    }

    // SelectColor has no case here, so the spawner buttons keep the interactable values set in the
    // DragInTwoBranchToken step.
    switch (state)
    {
      case ForceTutorialState.DragInTwoBranchToken:
        foreach (ATokenSpawner spawner in UIController.ToolBox.TokenSpawners)
        {
          spawner.Button.interactable = spawner.TokenType == ActionType.RepeatUntil;
        }
        break;
      case ForceTutorialState.DragInSimpleToken:
        foreach (ATokenSpawner spawner in UIController.ToolBox.TokenSpawners)
        {
          spawner.Button.interactable = spawner.TokenType == ActionType.MoveWest;
        }
        break;
      case ForceTutorialState.PressPlay:
        foreach (ATokenSpawner spawner in UIController.ToolBox.TokenSpawners)
        {
          spawner.Button.interactable = false;
        }
        break;
    }

  }
}
