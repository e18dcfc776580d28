/*
 * Runs the If tutorial as a four-step state machine: drag an If token into the placement of the
 * preassembled RepeatUntil token, pick a color, drag in a MoveWest token, then press play. Each
 * step's helper gets UpdateState as its done callback, which advances State through GetNewState
 * and calls SetupState. SetupState first reapplies SetupLocks, so only the current step's controls
 * respond.
 */
using System.Linq;
using Assets.Code.Token;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using UnityEngine;
using UnityEngine.UI;

public class IfTutorialManager : ForcedTutorialManager
{
  private IPlacement _forwardPlacement;
  private bool HasAssembledTokenTree;

  #region Tutorial State machine

  private void Start()
  {
    // Only the configured tutorial level gets the preassembled tree.
    if (TutorialLevelId == LevelManager.CurrentLevelId)
      AssembleTokenTree();
  }

  private void AssembleTokenTree()
  {
    // The flag ensures assembly happens once, whether it is reached from Start or from SetupState.
    if (!HasAssembledTokenTree)
    {
      var eventHandler = UIController.OnStartToken;

      var tokenCount = eventHandler.AssembleTokenTree("RepeatUntil(OnYellow) { MoveWest }");
      UIController.StarMetric.UpdateTokenCountSilent( tokenCount );
      // No token can attach after the end of the preset chain.
      eventHandler.LastDefaultPlacement.AllowTokensToAttach = false;

      // First throws if the tree holds no RepeatUntil token. The token it finds supplies the
      // placement that the first step opens for the If token.
      var repeatToken = eventHandler.GetAllChildTokens().First(i=>i.TokenType == ActionType.RepeatUntil);
      _forwardPlacement = repeatToken.DefaultPlacement;
      HasAssembledTokenTree = true;
    }
  }

  private void UpdateState()
  {
    State = GetNewState(State);
    SetupState(State);
  }

  protected override void SetupState(ForceTutorialState state)
  {
    // Locks are applied before the step setup, so each step reopens exactly what it needs.
    SetupLocks(state);
    switch(state)
    {

      case ForceTutorialState.DragInTwoBranchToken:
        // This covers SetupState running before assembly has happened; Start still checks the
        // level id before assembling.
        if (!HasAssembledTokenTree)
          this.Start();

        TokenPoolManager.TimeStampForLastTokenMovement = Time.time;
        // SetupLocks has just closed every placement that was not already always-open, so this one
        // is opened here. IsAlwaysOpen keeps it open in later SetupLocks passes for as long as it
        // stays empty.
        _forwardPlacement.AllowTokensToAttach = true;
        (_forwardPlacement as Placement).IsAlwaysOpen = true;
        _forwardPlacement.ClosePlacement(true);
      
        TwoBranchTokenDragger.gameObject.SetActive( true );

        // The hand starts after the DRAG_IN_REPEAT_WAIT_TIME delay of 0.5 s.
        StartCoroutine( Utils.Wait(DRAG_IN_REPEAT_WAIT_TIME, () =>
        {
          TwoBranchTokenDragger.TokenType = ActionType.If;
          TwoBranchTokenDragger.IsDraggingIntoBlock = true;
          // The step counts as done once the forward placement holds a token.
          TwoBranchTokenDragger.DoneDraggingIntoBlockCallBack = () => _forwardPlacement.TokenInPlacement;
          TwoBranchTokenDragger.PlayTutorial(UpdateState);
        }));
        break;

      case ForceTutorialState.SelectColor:
        ColorPickerButtonPointer.gameObject.SetActive( true );
        // Points at the first active color button. First throws InvalidOperationException if no
        // button is active.
        ColorPickerButtonPointer.PointingAt = (from color in UIController.ColorPicker.ColorButtons
                                               where color.Value.gameObject.activeSelf
                                               select color.Value.transform).First();
        // Every other color button is hidden, so the one being pointed at is the only choice.
        foreach (var color in UIController.ColorPicker.ColorButtons)
          if (color.Value.transform != ColorPickerButtonPointer.PointingAt)
            color.Value.gameObject.SetActive( false );

        ColorPickerButtonPointer.Type = TutorialHandPointer.PointerType.ColorPickerButtonPointer;
        ColorPickerButtonPointer.PlayTutorial( UpdateState );
        break;

      case ForceTutorialState.DragInSimpleToken:
        SimpleTokenDragger.gameObject.SetActive( true );
        SimpleTokenDragger.TokenType = ActionType.MoveWest;
        SimpleTokenDragger.IsDraggingIntoBlock = true;

        // The step ends as soon as any MoveWest token sits anywhere in the tree under the start
        // token.
        SimpleTokenDragger.DoneDraggingIntoBlockCallBack = () =>
        {
          foreach (var token in UIController.OnStartToken.GetAllChildTokens())
            if (token.TokenType == ActionType.MoveWest)
              return true;

          return false;
        };

        SimpleTokenDragger.PlayTutorial(UpdateState);
        break;

      case ForceTutorialState.PressPlay:
        PlayButtonPointer.gameObject.SetActive (true);
        PlayButtonPointer.PlayTutorial( UpdateState );
        break;
    }
  }

  /// <summary>
  /// Maps each step to the next one; PressPlay and any state not listed map to themselves.
  /// </summary>
  private static ForceTutorialState GetNewState( ForceTutorialState state )
  {
    switch (state)
    {
      case ForceTutorialState.DragInTwoBranchToken:
        return ForceTutorialState.SelectColor;

      case ForceTutorialState.SelectColor:
        return ForceTutorialState.DragInSimpleToken;

      case ForceTutorialState.DragInSimpleToken:
        return ForceTutorialState.PressPlay;

      default:
        return state;
    }
  }

  #endregion

  /// <summary>
  /// Every step starts from full lockdown. Canvas clicks and color-picker dismissal are off, tokens
  /// under the start token allow no interaction, and only empty always-open placements accept
  /// tokens.
  /// </summary>
  private static void SetupLocks( ForceTutorialState state )
  {
    UIController.AllowCanvasClicks = false;
    UIController.ColorPicker.AllowDismissal = false;

    UIController.OnStartToken.AllowInteractionRecursive(AToken.NotAllowInteractionFunc);
    foreach (var placement in TokenPoolManager.AllPlacements)
      placement.AllowTokensToAttach = placement.IsAlwaysOpen && placement.TokenInPlacement == null;


    // Toolbox spawners are then enabled per step: only If while dragging the If token, only
    // MoveWest for the simple token, and none for PressPlay. SelectColor leaves them as they were.
    switch (state)
    {
      case ForceTutorialState.DragInTwoBranchToken:
        foreach (var spawner in UIController.ToolBox.TokenSpawners)
          spawner.Button.interactable = spawner.TokenType == ActionType.If;
        break;

      case ForceTutorialState.DragInSimpleToken:
        foreach (var spawner in UIController.ToolBox.TokenSpawners)
          spawner.Button.interactable = spawner.TokenType == ActionType.MoveWest;
        break;

      case ForceTutorialState.PressPlay:
        foreach (var spawner in UIController.ToolBox.TokenSpawners)
          spawner.Button.interactable = false;
        break;
    }
  }

}
