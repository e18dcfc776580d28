/*
 * Acts as the fixed head of a player's block program. Its drag and pointer-down handlers do
 * nothing, so it stays where it is, and a tap on it presses the scene's play button once a block
 * hangs below it. GetActionTree turns the attached chain into an action tree and records which
 * token produced each action. SetupForLevel looks up a level's prebuilt program text, and
 * AssembleTokenTree parses it and recursively pulls tokens from TokenPoolManager, locking each one
 * into place before reopening the final slot for the player. The static OnAttached and OnDetached
 * events tell listeners when the chain changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core.Actions;
using Radiant.Core.ActionTree;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnStartToken : SimpleToken
{
    /// <summary>
    /// Static, so a single subscription hears attachments on any start token; it is raised from
    /// TokenAttachedToChain.
    /// </summary>
    public static event Action OnAttached;
    public static event Action OnDetached;

    public Transform dragPointForTutorial;

    [Serializable]
    public struct TokenTreeInfo
    {
        public string ActionTreeCode;
        public int Level;
    }

    /// <summary>
    /// Prebuilt programs keyed by level. SetupForLevel reads this array for the Hour of Code
    /// edition and the BoxIsland array for the normal edition.
    /// </summary>
    public TokenTreeInfo[] PreassembledTokenTreesHourOfCode;
    public TokenTreeInfo[] PreassembledTokenTreesBoxIsland;
    
    public bool HasTokenAttached {
        get { return _placement.TokenInPlacement != null; }
    }

    public override void OnDrag (PointerEventData eventData)
    {

    }

    public override void OnEndDrag(PointerEventData eventData)
    {

    }

    public override void OnBeginDrag(PointerEventData eventData)
    {

    }

    public BoxesActionTree<AToken> GetActionTree() {
        AToken firstToken = _placement.TokenInPlacement;
        if(firstToken != null){
            // Keys compare by reference, so two actions that are equal by value still map to their
            // own tokens. The callback fills the map while the chain is built, and Add throws if
            // it sees the same action object twice.
            Dictionary<ABoxesAction, AToken> actionMapping = new Dictionary<ABoxesAction, AToken>(RefComperer.Instance);
            IActionTreeNode<BoxesGameBoard, ABoxesAction> node = firstToken.GetActionTreeNode((action, token) => actionMapping.Add(action, token));

            return new BoxesActionTree<AToken>(node, actionMapping);
        } else {
            return BoxesActionTree<AToken>.Empty;
        }
    }

    public override void TokenAttachedToChain ()
    {
        var handler = OnAttached;
        if(handler != null){
            handler.Invoke();
        }
    }

    public override IEnumerable<AToken> GetAllChildTokens ()
    {
        // Unlike SimpleToken, this returns only the chain below and leaves out the start token
        // itself; an empty slot yields an empty sequence.
        if(_placement.TokenInPlacement)
        {
            return _placement.TokenInPlacement.GetAllChildTokens();
        }
        else
        {
            return Enumerable.Empty<AToken>();
        }
    }

    public override void OnChildDetach (AToken detachedToken, int depth)
    {
        var handler = OnDetached;
        if(handler != null){
            handler.Invoke();
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData))
        {
            return;
        }
        if (_placement.TokenInPlacement != null)
        {
            // A tap is forwarded to the button tagged PlayButton, but only while a chain exists
            // and that button is enabled.
            Button playButton = GameObject.FindGameObjectWithTag("PlayButton").GetComponent<Button>();
            if (playButton.enabled)
            {
                playButton.OnPointerClick(eventData);
                TokenTouchSound.Play();
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {

    }


    public int SetupForLevel(int levelId) 
    {
        this.TokenType = ActionType.OnStart;
        GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("TokenOnStartText");
        GetComponentInChildren<LocalizedText> ().localizedKey = "TokenOnStartText";
        TokenTreeInfo[] preassembledTrees;
        if(GameController.GameEdition == GameEdition.Normal)
        {
            preassembledTrees = PreassembledTokenTreesBoxIsland;
        }
        else
        {
            preassembledTrees = PreassembledTokenTreesHourOfCode;
        }

        // When several entries share a level, the first one is used. With no entry the method
        // returns 0 and leaves the slot empty.
        if(preassembledTrees.Any(i => i.Level == levelId))
        {
            return AssembleTokenTree(preassembledTrees.First(i => i.Level == levelId).ActionTreeCode);
        }
        return 0;
    }

    public int AssembleTokenTree(string actionTreeCode)
    {
        var rootNode = BoxesParser.ParseTree(actionTreeCode);
        ConstructNode(rootNode, _placement);
        // AttachTokenToPlacement left the end of the built chain locked, so it is reopened here to
        // let the player keep adding blocks.
        IPlacement lastPlacement = Placement.LastDefaultPlacement(this);
        lastPlacement.AllowTokensToAttach = true;
        
        // Stamping the time makes RepeatScaler resize containers for the next second.
        TokenPoolManager.TimeStampForLastTokenMovement = Time.time;
        
        return rootNode.Size;
    }

    void ConstructNode(IActionTreeNode<BoxesGameBoard, ABoxesAction> node, IPlacement placement)
    {
        if (node == null)
        {
            // An empty branch end locks its slot so nothing can be added to the preassembled tree.
            // Always-open slots are the exception and stay usable.
            if (!placement.IsAlwaysOpen) 
            {
                placement.AllowTokensToAttach = false;
            }
            return;
        }
        // Only the four moves and the two container types build a token. Any other action type
        // leaves the slot as it is and ends that branch.
        switch (node.Action.Type)
        {
            case ActionType.MoveNorth:
            case ActionType.MoveWest:
            case ActionType.MoveSouth:
            case ActionType.MoveEast:
                ConstructSimpleToken(node as ISimpleActionNode<BoxesGameBoard, ABoxesAction>, placement);
                break;
            case ActionType.If:
            case ActionType.RepeatUntil:
                ConstructTwoBranchToken(node as ITwoBranchNode<BoxesGameBoard, ABoxesAction>, placement);
                break;
        }
    }

    void ConstructSimpleToken (ISimpleActionNode<BoxesGameBoard, ABoxesAction> simpleNode, IPlacement placement)
    {
        var token = TokenPoolManager.GetToken<SimpleToken>(simpleNode.Action.Type);
        token.gameObject.SetActive(true);
        AttachTokenToPlacement (simpleNode.Action.Type, placement, token);
        ConstructNode(simpleNode.NextNode, token.DefaultPlacement);
    }

    void ConstructTwoBranchToken(ITwoBranchNode<BoxesGameBoard, ABoxesAction> twoBranchNode, IPlacement placement)
    {
        var containerToken = TokenPoolManager.GetToken<TwoBranchToken>(twoBranchNode.Action.Type);
        containerToken.gameObject.SetActive (true);
        AttachTokenToPlacement (twoBranchNode.Action.Type, placement, containerToken);
        // The condition is copied from the parsed action. InsideBranch then fills the container's
        // inner slot, and OutsideBranch fills the slot after the container.
        var containerActionCasted = twoBranchNode.Action as IConditionalAction<BoxesGameBoard, BoxesConditional>;
        containerToken.ConditionType = containerActionCasted.Condition.Type;
        containerToken.ParameterPicker.SwitchToCurrentBackgrounds();
        ConstructNode(twoBranchNode.InsideBranch, containerToken.InsideBranchPlacement);
        ConstructNode(twoBranchNode.OutsideBranch, containerToken.OutsideBranchPlacement);
    }

    private static void AttachTokenToPlacement (ActionType TokenType, IPlacement placement, AToken token)
    {
        // Preassembled gives the token its desaturated colour. Hiding its top placement stops
        // blocks from being dropped above it.
        token.Setup(TokenType, TokenInteractionType.Preassembled);
        token.TopPlacement.gameObject.SetActive (false);
        // ClosePlacement returns early unless attaching is allowed, so the flag is raised for the
        // snap and then lowered to lock the slot.
        placement.AllowTokensToAttach = true;
        placement.AttachChild (token);
        placement.ClosePlacement (true);
        placement.AllowTokensToAttach = false;
        // The scale is reset to one after the token has been reparented into the slot.
        token.rectTransform.localScale = Vector3.one;
    }

    public override void ShowSelectedGlow ()
    {
        
    }

    public override void HideSelectedGlow ()
    {
       
    }

    public override void Setup (ActionType type, TokenInteractionType interactionType)
    {

    }

    /// <summary>
    /// Compares actions by identity, for the actionMapping dictionary in GetActionTree.
    /// </summary>
    private class RefComperer : IEqualityComparer<ABoxesAction>
    {
        private RefComperer() { }

        public static RefComperer Instance = new RefComperer();

        public bool Equals(ABoxesAction x, ABoxesAction y)
        {
            return object.ReferenceEquals(x, y);
        }

        public int GetHashCode(ABoxesAction obj)
        {
            return obj.GetHashCode();
        }
    }
}
