/*
 * Implements a single-action token, such as a move block, with one slot below it for the next
 * token. Its recursive methods walk that chain: GetActionTreeNode turns it into linked action
 * nodes, GetAllChildTokens lists the tokens, and AllowInteractionRecursive passes an interaction
 * rule down it. Setup chooses the arrow sprite and localized label for an action type. The glow
 * methods show or hide a selection highlight sized to the stretchable body.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes.Action;
using Radiant.Core.ActionTree;
using Radiant.Core;
using Radiant.Boxes;
using SmartLocalization.Editor;
using SmartLocalization;

public class SimpleToken : AToken
{
    private const int BOTTOM_SELECTION_HIGHLIGHT_OFFSET = 15;

    [Serializable]
    public struct BackgroundImageInfo
    {
        public Sprite ArrowImage;
        public ActionType ActionType;
    }

    protected Placement _placement;

    private RectTransform _stretchable;

    public BackgroundImageInfo[] backgrounds;
    public Image SelectionGlowImageBack;
    public Image SelectionGlowImageBottom;

    public Color TokenColor;
    public Color TokenDesaturatedColor;

    public override Color CurrentColor
    {
        get{
            // Tokens placed by a level's prebuilt program are drawn in the desaturated colour.
            return InteractionType == TokenInteractionType.Preassembled ? TokenDesaturatedColor : TokenColor;
        }
    }

    protected override void Awake ()
    {
        base.Awake ();
        // Stretchable is optional, and _stretchable stays null when it is absent.
        var stretchableObject = rectTransform.Find("Stretchable");
        if(stretchableObject != null)
        {
            _stretchable = stretchableObject.GetComponent<RectTransform>();
        }
        _placement = GetComponentInChildren<Placement> ();
    }

    public override IActionTreeNode<BoxesGameBoard, ABoxesAction> GetActionTreeNode (Action<ABoxesAction, AToken> registerTokenCallback)
    {
        var nextToken = _placement.TokenInPlacement;
        IActionTreeNode<BoxesGameBoard, ABoxesAction> nextNode = null;
        if(nextToken != null){
            // The rest of the chain is built first, so the callback registers actions from the
            // tail back: for A→B, B's action is registered before A's.
            nextNode = nextToken.GetActionTreeNode(registerTokenCallback);
        }
        var simpleNode = ActionFactory.MakeSimpleNode(this.TokenType, nextNode);
        registerTokenCallback(simpleNode.Action, this);
        return simpleNode;
    }

    public override IEnumerable<AToken> GetAllChildTokens ()
    {
        // Lazy pre-order walk: this token first, then every token below it.
        yield return this;
        if(_placement.TokenInPlacement != null)
        {
            foreach(var child in _placement.TokenInPlacement.GetAllChildTokens())
            {
                yield return child;
            }
        }
    }

    public override IPlacement DefaultPlacement {
        get { return _placement; }
    }

    public override IEnumerable<IPlacement> Placements {
        get
        {
            yield return _placement;
            yield return TopPlacement;
        }
    }

    public override void AllowInteractionRecursive (Func<AToken, bool> allowInteraction)
    {
        AllowInteraction = allowInteraction;
        if(_placement.TokenInPlacement){
            _placement.TokenInPlacement.AllowInteractionRecursive (allowInteraction);
        }
    }

    public override void Setup (ActionType type, TokenInteractionType interactionType)
    {
        base.Setup (type, interactionType);
        // First throws when backgrounds has no entry for the type, so every action type set up
        // here needs one.
        var background = backgrounds.First (i => i.ActionType == type);
        var arrow = rectTransform.Find ("Stretchable/Arrow").GetComponent<Image> ();
        arrow.sprite = background.ArrowImage;
        // For MoveNorth the key is TokenMoveNorthText.
        var tokenTextKey = "Token" + type.ToString () + "Text";
        GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue (tokenTextKey);
        GetComponentInChildren<LocalizedText> ().localizedKey = tokenTextKey;
    }

    public override void ShowSelectedGlow ()
    {
        SelectionGlowImageBack.enabled = true;
        SelectionGlowImageBottom.enabled = true;

        var sizeDelta = SelectionGlowImageBottom.rectTransform.sizeDelta;
        // The bottom glow is 15 narrower than the stretchable body and never negative: a width of
        // 100 gives 85, and a width of 10 gives 0.
        SelectionGlowImageBottom.rectTransform.sizeDelta = new Vector2(Mathf.Max(_stretchable.sizeDelta.x - BOTTOM_SELECTION_HIGHLIGHT_OFFSET, 0f), sizeDelta.y);
    }

    public override void HideSelectedGlow ()
    {
        SelectionGlowImageBack.enabled = false;
        SelectionGlowImageBottom.enabled = false;
    }
}
