/*
 * One token class serves both If and RepeatUntil blocks, told apart only by TokenType. Each has an
 * inside-branch placement for its body and an outside-branch placement, which is also its
 * DefaultPlacement. The tree walks descend into the inside branch and then the outside branch, so
 * all attached tokens form one tree; these are GetAllChildTokens, AllowInteractionRecursive and
 * GetActionTreeNode. The condition is picked with the color picker, and the child
 * TwoBranchTokenParameterPicker shows the glow.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Token;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using Radiant.Core.ActionTree;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TwoBranchToken : AToken, IConditionalToken
{
  [Serializable]
  public struct TokenIcon
  {
    public Sprite IconSprite;
    public Image IconComponent;
  }

  protected RepeatScaler _branchScaler;

  private Placement _insideBranchPlacement;
  private Placement _outsideBranchPlacement;

  public TokenIcon IfIcon;

  public Image[] SelectionGlowBackgrounds;

  public Color RepeatTokenColor;
  public Color RepeatTokenDesaturatedColor;

  public Color IfTokenColor;
  public Color IfTokenDesaturatedColor;

  #region IConditionalToken implementation
  public override Color CurrentColor
  {
    get
    {
      // Preassembled tokens use the desaturated color. Any TokenType other than If gets the repeat
      // colors.
      if (TokenType == ActionType.If)
        return InteractionType == TokenInteractionType.Preassembled ? IfTokenDesaturatedColor : IfTokenColor;
      else
        return InteractionType == TokenInteractionType.Preassembled ? RepeatTokenDesaturatedColor : RepeatTokenColor;
    }
  }

  public TwoBranchTokenParameterPicker ParameterPicker { get; private set; }

  public ConditionType ConditionType { get; set; }
	/// <summary>
	/// The condition is built from ConditionType on every read, so setting ConditionType is all it
	/// takes to change it.
	/// </summary>
	public BoxesConditional Condition
  {
    get
    {
      return ConditionalFactory.GetCondition( ConditionType );
    }
  }
  #endregion

  protected override void Awake()
  {
    base.Awake();
    _branchScaler = GetComponentInChildren<RepeatScaler>();
    ParameterPicker = GetComponentInChildren<TwoBranchTokenParameterPicker>();

    // Both placements are found by fixed child paths. If either path is missing, Find returns null
    // and the GetComponent call throws.
    var insidePlacementTransform = transform.Find("Token/BranchContainer/InsideBranchPlacement");
    _insideBranchPlacement = insidePlacementTransform.GetComponent<Placement>();

    var outsidePlacementTransform = transform.Find("Token/BranchContainer/EndContainer/outsideBranchPlacement");
    _outsideBranchPlacement = outsidePlacementTransform.GetComponent<Placement>();
  }

  protected override void DeactivateAndReset()
  {
    // Resetting to OnYellowTile also means the next drop opens the color picker, as handled in
    // OnEndDrag.
    ConditionType = ConditionType.OnYellowTile;
    ParameterPicker.Reset();
    _branchScaler.Reset();
    base.DeactivateAndReset();
  }

  /// <summary>
  /// Yields a pre-order walk: this token, then the inside branch's tree, then the outside branch's
  /// tree. For an If with token A inside and token B outside, the order is If, A, B.
  /// </summary>
  public override IEnumerable<AToken> GetAllChildTokens()
  {
    yield return this;

    if (InsideBranchPlacement.TokenInPlacement != null)
    {
      var insideToken = InsideBranchPlacement.TokenInPlacement;
      foreach (var token in insideToken.GetAllChildTokens())
        yield return token;
    }

    if (OutsideBranchPlacement.TokenInPlacement != null)
    {
      var outsideToken = OutsideBranchPlacement.TokenInPlacement;
      foreach (var token in outsideToken.GetAllChildTokens())
        yield return token;
    }
  }

  /// <summary>
  /// Sets the same predicate on this token and, recursively, on whatever sits in each branch.
  /// </summary>
  public override void AllowInteractionRecursive(Func<AToken, bool> allowInteraction)
  {
    AllowInteraction = allowInteraction;

    if (InsideBranchPlacement.TokenInPlacement)
      InsideBranchPlacement.TokenInPlacement.AllowInteractionRecursive(allowInteraction);
    if (OutsideBranchPlacement.TokenInPlacement)
      OutsideBranchPlacement.TokenInPlacement.AllowInteractionRecursive(allowInteraction);
  }

  public override IPlacement DefaultPlacement
  {
    get { return _outsideBranchPlacement; }
  }


  public IPlacement InsideBranchPlacement 
  {
    get { return _insideBranchPlacement; }
  }
  public IPlacement OutsideBranchPlacement
  {
    get { return _outsideBranchPlacement; }
  }
  /// <summary>
  /// The order is outside branch, inside branch, then the inherited TopPlacement.
  /// </summary>
  public override IEnumerable<IPlacement> Placements
  {
    get
    {
      yield return _outsideBranchPlacement;
      yield return _insideBranchPlacement;
      yield return TopPlacement;
    }
  }


  public void HideGlow()
  {
    ParameterPicker.HideGlow();
  }

  public void ShowGlow()
  {
    ParameterPicker.ShowGlow();
  }

  public override IActionTreeNode<BoxesGameBoard, ABoxesAction> GetActionTreeNode(Action<ABoxesAction, AToken> registerTokenCallback)
  {
    // Child nodes are built first. A node stays null when its branch is empty, and the factory
    // then receives null for that branch.
    IActionTreeNode<BoxesGameBoard, ABoxesAction> insideBranchNode = null;
    IActionTreeNode<BoxesGameBoard, ABoxesAction> OutsideBranchNode = null;


    var childToken = InsideBranchPlacement.TokenInPlacement;
    if (childToken)
      insideBranchNode = childToken.GetActionTreeNode(registerTokenCallback);

    childToken = OutsideBranchPlacement.TokenInPlacement;
    if (childToken != null)
      OutsideBranchNode = childToken.GetActionTreeNode(registerTokenCallback);

    if( TokenType == ActionType.If )
    {
      var ifNode = ActionFactory.MakeIfNode(Condition, insideBranchNode, OutsideBranchNode);
      // Registration links the created action back to this token.
      registerTokenCallback(ifNode.Action, this);
      return ifNode;
    }
    else if( TokenType == ActionType.RepeatUntil )
    {
      var repeatUntilNode = ActionFactory.MakeRepeatUntilNode(Condition, insideBranchNode, OutsideBranchNode);
      registerTokenCallback(repeatUntilNode.Action, this);
      return repeatUntilNode;
    }

    // Any other TokenType logs an error and the caller receives null.
    Debug.LogError("TwoWayToken is not setup correctly, Has to be either 'If' or 'RepeatUntil', Was: " + TokenType);
    return null;
  }

  public override void OnEndDrag(PointerEventData eventData)
  {
    if (!AllowedInteraction(eventData)) return;

    base.OnEndDrag(eventData);

    // If a drop leaves the token active while its condition is still the reset value OnYellowTile,
    // the glow and color picker open to prompt for a choice.
    if (gameObject.activeSelf && ConditionType == ConditionType.OnYellowTile)
    {
      ShowGlow();
      UIController.ShowColorPickerFor(this);
    }
  }

  public override void Setup(ActionType type, TokenInteractionType interactionType)
  {
    base.Setup(type, interactionType);

    // The key follows the enum name, so ActionType.If gives "TokenIfText". Text is set only when a
    // LanguageManager instance exists.
    var loc_key = "Token" + type + "Text";

    if (LanguageManager.HasInstance)
    {
      var text = GetComponentInChildren<Text>();
      text.text = LanguageManager.Instance.GetTextValue(loc_key);

      var localizedText = GetComponentInChildren<SmartLocalization.Editor.LocalizedText>();
      localizedText.localizedKey = loc_key;
    }

    // Only If has its icon sprite swapped here.
    if (type == ActionType.If)
      IfIcon.IconComponent.sprite = IfIcon.IconSprite;
	 
  }

  public override void ShowSelectedGlow()
  {
    // The selection glow is just the enabled flag of each listed background image.
    foreach (var background in SelectionGlowBackgrounds)
      background.enabled = true;
  }

  public override void HideSelectedGlow()
  {
    foreach (var background in SelectionGlowBackgrounds)
      background.enabled = false;
  }
}
