/*
 * Shared driver for step-by-step tutorial levels. SetupForLevel flags the level as a tutorial and
 * hands the first step, DragInTwoBranchToken, to the subclass's SetupState. While that flag is
 * set, Update removes every loose token each frame. The hand and pointer fields are the helpers
 * the subclass drives for each step.
 */
using Assets.Code.Token;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core.ActionTree;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public abstract class ForcedTutorialManager : MonoBehaviour 
{
  protected const float DRAG_IN_REPEAT_WAIT_TIME = 0.5f;
  protected const float SELECT_COLOR_WAIT_TIME = 0.8f;
  protected const float DRAG_IN_FORWARD_WAIT_TIME = 0.4f;
  protected const float PRESS_PLAY_WAIT_TIME = 0.1f;

  public TutorialHandTokenDragger TwoBranchTokenDragger;
  public TutorialHandPointer ColorPickerButtonPointer;
  public TutorialHandTokenDragger SimpleTokenDragger;
  public TutorialPlayButtonPointer PlayButtonPointer;

  public ForceTutorialState State { get; protected set; }
  public bool IsInTutorialLevel { get; protected set; }

  [Header("Tutorial Levels:")]
  public int HourOfCodeLevelId;
  public int BoxIslandLevelId;

  public int TutorialLevelId 
  {
    get{ 
      // The Normal edition uses BoxIslandLevelId; any other edition uses HourOfCodeLevelId.
      return GameController.GameEdition == GameEdition.Normal ? BoxIslandLevelId : HourOfCodeLevelId; 
    }
  }

  public void SetupForLevel ()
  {
    IsInTutorialLevel = true;

    State = ForceTutorialState.DragInTwoBranchToken;
    SetupState( State );
  }

  public void Update()
  {
    if (IsInTutorialLevel)
    {
      // A token is hidden when all of these hold: it is active, it is not being dragged, the
      // tutorial did not spawn it, it is not the OnStart token, and it has no parent. The color
      // picker is closed along with it.
      foreach (var token in TokenPoolManager.AllTokens)
        if (token.gameObject.activeSelf &&
            !token.BeingDragged &&
            !token.IsTutorialSpawnedToken &&
            token.TokenType != ActionType.OnStart &&
            token.Parent == null)
        { 
          token.gameObject.SetActive( false );
          UIController.HideColorPicker();
        }
    }
  }

  protected abstract void SetupState(ForceTutorialState state);
}
