/*
 * Base behaviour for a draggable code token that snaps into placements to build a chain of
 * actions. Pointer-down records the grab offset. Begin-drag takes the token out of its placement
 * and moves the token that followed it up into the gap. Each drag frame follows the pointer and
 * previews either the nearest free placement or the trash zone, and end-drag attaches, trashes or
 * drops the token. Parent comes from InPlacement, and TokenAttachedToChain and OnChildDetach walk
 * up that Parent chain, while subclasses supply color, placements, child tokens, glow and the
 * action tree node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Radiant.Core.ActionTree;
using Radiant.Core.Parser;

public abstract class AToken :
    UIBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IDragHandler,
    IBeginDragHandler,
    IEndDragHandler,
    IEquatable<AToken>
{
    // CONSTANTS

    private const float MAX_DISTANCE_TO_SELECTED_PLACEMENT = 350.0f;
    /// <summary>
    /// Speed passed to iTween.FloatUpdate each frame when lifting the token above the finger; a
    /// larger value closes the remaining hover offset faster.
    /// </summary>
    private const float TOKEN_HOVER_OVER_FINGER_MOVE_SPEED = 15.0f;

    // INSPECTOR FIELDS

    public GameObject StretchLayout;
    public AudioSource TokenTouchSound;
    public AudioSource TokenCombineSound;
    public AudioSource TokenDropSound;
    public RectTransform PreassembledLockImage;
    public Image[] ColoredImages;

    // INSTANCE FIELDS

    private float _currentHoverOffset;
    /// <summary>
    /// Found among child components in Awake; shown while the pointer is in the trash zone during a
    /// drag and hidden otherwise.
    /// </summary>
    private TrashCloud _trashCloud;
    /// <summary>
    /// Placement opened as the drop preview during a drag; every branch that moves away from it
    /// closes it first, so at most one preview is open, and OnEndDrag attaches into it.
    /// </summary>
    private IPlacement _closestPlacement;

    // STATIC PROPERTIES

    public static readonly Func<AToken, bool> AllowInteractionFunc = delegate { return true; };
    public static readonly Func<AToken, bool> NotAllowInteractionFunc = delegate { return false; };

    /// <summary>
    /// Two thirds of a centimetre in pixels: dpi / 2.54 is pixels per centimetre, divided by 3 and
    /// doubled. At 254 dpi that is 100 px per cm, so about 66.7 px.
    /// </summary>
    private static float TokenHoverOffset { get { return (2.0f * ((Screen.dpi / 2.54f) / 3.0f)); } }

    // INSTANCE PROPERTIES

    public TokenInteractionType InteractionType { get; protected set; }
    public ActionType TokenType { get; protected set; }
    public LayoutElement LayoutElement { get; private set; }
    public bool IsTutorialSpawnedToken { get; set; }
    public Placement TopPlacement { get; protected set; }
    /// <summary>
    /// Token position minus pointer position, set on pointer down; OnDrag adds it back to the
    /// pointer so the grab point stays put, and RaiseTokenOverFinger raises its y.
    /// </summary>
    public Vector2 ClickOffset { get; set; }
    public Transform DragOffsetForFirstDrag { get; private set; }
    /// <summary>
    /// Fallback preview target in OnDrag when no placement is close enough: the default placement
    /// of the start token.
    /// </summary>
    private IPlacement _onStartPlacement { get { return UIController.OnStartToken.DefaultPlacement; } }

    public RectTransform rectTransform
    {
        get;
        private set;
    }

    public IPlacement InPlacement
    {
        get;
        private set;
    }

    public bool BeingDragged
    {
        get;
        private set;
    }

    public abstract Color CurrentColor { get; }
    public abstract IPlacement DefaultPlacement { get; }
    public abstract IEnumerable<IPlacement> Placements { get; }

    /// <summary>
    /// Owner of the placement this token sits in, or null for a loose token; this is the link the
    /// recursive chain methods walk up.
    /// </summary>
    public AToken Parent
    {
        get { return InPlacement == null ? null : InPlacement.Parent; }
    }

    public Func<AToken, bool> AllowInteraction { get; protected set; }

    // ABSTRACT METHODS

    public abstract void AllowInteractionRecursive(Func<AToken, bool> allowInteraction);
    public abstract IActionTreeNode<BoxesGameBoard, ABoxesAction> GetActionTreeNode(System.Action<ABoxesAction, AToken> registerTokenCallback);
    public abstract IEnumerable<AToken> GetAllChildTokens();
    public abstract void ShowSelectedGlow();
    public abstract void HideSelectedGlow();

    // UNITY METHODS

    protected override void Awake()
    {
        base.Awake();

        // Start with the full hover offset, which Update then spends lifting the token over the
        // following frames.
        _currentHoverOffset = TokenHoverOffset;

        LayoutElement = GetComponent<LayoutElement>();
        AllowInteraction = AllowInteractionFunc;

        rectTransform = (RectTransform)transform;
        // Requires children named TopPlacement, carrying a Placement component, and GrapPoint; if
        // TopPlacement is missing, Find returns null and the GetComponent call throws.
        TopPlacement = rectTransform.Find("TopPlacement").GetComponent<Placement>();
        DragOffsetForFirstDrag = rectTransform.Find("GrapPoint");

        TopPlacement.Initialize();

        _trashCloud = GetComponentInChildren<TrashCloud>();
    }

    protected override void Start()
    {
        base.Start();

        if (StretchLayout != null)
        {
            // Only tokens with an assigned stretch layout get their layout components switched
            // off.
            StartCoroutine(DisableLayout());
        }
    }

    /// <summary>
    /// Waits until the end of the frame so the layout group and size fitter size the layout once,
    /// then disables both so they stop resizing it afterwards.
    /// </summary>
    IEnumerator<YieldInstruction> DisableLayout()
    {
        yield return new WaitForEndOfFrame();
        StretchLayout.GetComponent<HorizontalLayoutGroup>().enabled = false;
        StretchLayout.GetComponent<ContentSizeFitter>().enabled = false;
    }

    // INSTANCE METHODS

    protected virtual void DeactivateAndReset()
    {
        // Leaves the code canvas first, then deactivates the tokens held in its own placements
        // depth-first, leaves its own placement, gives back a spawner slot and hides itself.
        rectTransform.SetParent(UIController.CodeCanvas.parent);
        _currentHoverOffset = TokenHoverOffset; 

        foreach (var p in Placements)
        {
            if (p.TokenInPlacement)
            {
                p.TokenInPlacement.DeactivateAndReset();
            }
        }

        if (InPlacement != null)
        {
            var placement = InPlacement;
            // InPlacement is cleared before the placement is told, so Parent is already null while
            // DetachedChild and ClosePlacement run.
            InPlacement = null;

            placement.DetachedChild();
            placement.ClosePlacement(true);
        }

        _trashCloud.Hide(true);

        // Only the first spawner of this TokenType is updated, and only if its MaxSpawnCount is
        // above zero; giving one count back lets that spawner create another token.
        if (UIController.ToolBox != null && UIController.ToolBox.TokenSpawners != null)
        {
            var tokenSpawner = UIController.ToolBox.TokenSpawners.Where(t => t.TokenType == this.TokenType).FirstOrDefault();
            if (tokenSpawner != null && tokenSpawner.MaxSpawnCount > 0)
            {
                tokenSpawner.SpawnedTokenCount--;
            }
        }

        gameObject.SetActive(false);
    }

    ///<summary>
    ///Setups the token with all its required values.
    ///</summary>
    public virtual void Setup(ActionType type, TokenInteractionType interactionType)
    {
        TokenType = type;
        InteractionType = interactionType;
        // The lock image shows only for preassembled tokens, which AllowedInteraction also refuses
        // to move.
        PreassembledLockImage.gameObject.SetActive(InteractionType == TokenInteractionType.Preassembled);
        // CurrentColor is read once, after TokenType and InteractionType are set, and applied to
        // every image in ColoredImages.
        Color color = CurrentColor;
        foreach (Image image in ColoredImages)
        {
            image.color = color;
        }
    }

    // UIBEHAVIOUR METHODS

    void Update()
    {
        // Parameter, tutorial-spawned and preassembled tokens are never lifted over the finger.
        if (TokenType == ActionType.PARAMETER)
            return;
        if (IsTutorialSpawnedToken || InteractionType == TokenInteractionType.Preassembled)
            return;
        RaiseTokenOverFinger();

    }

    private void RaiseTokenOverFinger()
    {
        // Each frame FloatUpdate moves ClickOffset.y part of the way toward ClickOffset.y plus the
        // remaining offset. That step is subtracted from the remaining offset, and the token moves
        // up by the same step, clamped to the screen. For example, with 66.7 left the first step
        // is taken off, and the next frame aims at what remains, until 0.1 or less is left.
        if(_currentHoverOffset > 0.1)
        {
            float y = iTween.FloatUpdate(ClickOffset.y, ClickOffset.y + _currentHoverOffset, TOKEN_HOVER_OVER_FINGER_MOVE_SPEED);
            float newOffset = y - ClickOffset.y;
            _currentHoverOffset -= newOffset;

            ClickOffset = ClickOffset.SetY(y);
            rectTransform.position = ClampMovementToScreen(new Vector2( rectTransform.position.x, rectTransform.position.y + newOffset));
        }
    }

    public float TreeHeight()
    {
        // Adds the preferred height of each child token and of its default placement; If and
        // RepeatUntil tokens also add their inner branch placement, and the cast throws if such a
        // token is not a TwoBranchToken.
        float height = 0.0f;
        foreach (AToken token in GetAllChildTokens())
        {
            height += token.LayoutElement.preferredHeight;
            height += token.DefaultPlacement.LayoutElement.preferredHeight;

            if (token.TokenType == ActionType.If || token.TokenType == ActionType.RepeatUntil)
                height += ((TwoBranchToken)token).InsideBranchPlacement.LayoutElement.preferredHeight;
        }
        return height;
    }

    /// <summary>
    /// Call this whenever a token is attached to this chain
    /// This will prevent parameters from returning to the pool in an incorrect state
    /// </summary>
    public virtual void TokenAttachedToChain()
    {
        // The base version only forwards to the parent, so the call climbs to the root unless an
        // override stops it.
        if (Parent != null)
            Parent.TokenAttachedToChain();
    }

    protected virtual AToken GetRootToken()
    {
        // Follows Parent until a token has none; OnDrag uses this to skip placements on any tree
        // whose root is being dragged.
        if (Parent == null) 
            return this;

        return Parent.GetRootToken();
    }

    /// <summary>
    /// Handle a detach from the chain and allow actions up the tree to react to the loss of a child token
    /// </summary>
    public virtual void OnChildDetach(AToken detachedToken, int depth)
    {
        // depth counts levels above the detached token: OnBeginDrag gives the direct parent 1,
        // that token's parent gets 2, and so on.
        if (Parent != null)
            Parent.OnChildDetach(detachedToken, depth + 1);
    }

    public virtual void DroppedIntoPlace(IPlacement placement)
    {
        // Preassembled tokens are placed silently; all others play the combine sound.
        if (InteractionType != TokenInteractionType.Preassembled)
        {
            TokenCombineSound.Play();
        }

        InPlacement = placement;
    }

    public IPlacement LastDefaultPlacement
    {
        get { return Placement.LastDefaultPlacement(this); }
    }

    public void ExecutionEnds()
    {
    }

    public void ExecutionStarts()
    {
    }

    protected bool AllowedInteraction(PointerEventData eventData)
    {
        if (!AllowInteraction(this) || InteractionType == TokenInteractionType.Preassembled)
        {
            //If we can't interact due to crazy game not allowing it, fake the touch is being handled
            //Otherwise the cursor objects below would remove themselves since it stopped dragging
            eventData.pointerDrag = null;
            eventData.Use();
            return false;
        }
        return true;
    }

    protected Vector2 ClampMovementToScreen(Vector2 newPosition)
    {
        // Clamps each axis separately into CanvasScreenRect; for example, x = -20 with xMin = 0
        // becomes 0, and y is kept if it is inside.
        var screenRect = UIController.CanvasScreenRect;

        return new Vector2(Mathf.Clamp(newPosition.x, screenRect.xMin, screenRect.xMax),
                           Mathf.Clamp(newPosition.y, screenRect.yMin, screenRect.yMax));
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {

    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData)) return;

        // Example: a token at (100, 200) and a pointer at (90, 180) give (10, 20), so during the
        // drag the token stays 10 right of and 20 above the pointer.
        ClickOffset = rectTransform.position.ToVector2() - eventData.position;
        TokenTouchSound.Play();
        ShowSelectedGlow();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData)) return;

        // Hides the glow that pointer down showed.
        HideSelectedGlow();
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData)) return;

        UIController.TrashBin.ShowTrashBin();

        // Refills the hover offset so Update lifts the token again during this drag.
        _currentHoverOffset = TokenHoverOffset;

        // Keeps the world position so the token does not jump when reparented; last sibling draws
        // it above the other tokens.
        rectTransform.SetParent(UIController.CodeCanvas, worldPositionStays: true);
        rectTransform.SetAsLastSibling();

        if (InPlacement != null)
        {
            var placement = InPlacement;

            InPlacement = null;

            placement.DetachedChild();
            // The vacated placement becomes the preview and is reopened for this token, so a
            // release close to the old spot can put the token back there.
            _closestPlacement = placement;

            // The token that followed this one moves into the vacated placement, so the rest of
            // the chain closes up and the dragged token leaves without it.
            AToken insert = DefaultPlacement.TokenInPlacement;
            if (insert)
            {
                DefaultPlacement.DetachedChild();
                DefaultPlacement.ClosePlacement(true);

                placement.AttachChild(insert);
            }

            placement.OpenPlacement(this, true);
            // The old owner is the direct parent, so depth starts at 1.
            placement.Parent.OnChildDetach(this, 1);
        }

        rectTransform.localScale = UIController.TokenScaleWhileDragging;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData)) return;

        // Follows the pointer plus the grab offset, clamped so the token cannot leave the screen.
        rectTransform.position = ClampMovementToScreen(eventData.position + ClickOffset);

        BeingDragged = true;
        // Records the time of this movement in the shared TokenPoolManager field.
        TokenPoolManager.TimeStampForLastTokenMovement = Time.time;

        bool trashSet = false;

        // A token not yet under the code canvas is reparented once the pointer enters it; until
        // then no trash check is made.
        if (rectTransform.parent != UIController.CodeCanvas)
        {
            if (UIController.CodeCanvas.Contains(eventData.position))
            {
                rectTransform.SetParent(UIController.CodeCanvas);
                UIController.TrashBin.ShowTrashBin();
            }
        }
        else
        {
            // A pointer left of the canvas position's x counts as the trash zone: the cloud and
            // open lid show, and any preview is closed instead of searching placements.
            if (UIController.CodeCanvas.position.x > eventData.position.x)
            {
                _trashCloud.Show();
                UIController.TrashBin.OpenLid();
                trashSet = true;
            }
            else
            {
                _trashCloud.Hide(false);
                UIController.TrashBin.CloseLid();
            }
        }

        if (trashSet)
        {
            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(false);
                _closestPlacement = null;
            }
            return;
        }

        // Candidates must be active, accept tokens and belong to a tree whose root is not being
        // dragged; after begin-drag this token has no Parent, so its own placements are excluded.
        // Those within 350 units are sorted nearest first.
        var closest = TokenPoolManager.AllPlacements
            .Where(p => p.RectTransform.gameObject.activeInHierarchy &&
                        p.AllowTokensToAttach                        &&
                        !p.Parent.GetRootToken().BeingDragged)
            .Select(p => new { p = p, distance = (rectTransform.position - p.RectTransform.position).magnitude })
            .Where(a => a.distance < MAX_DISTANCE_TO_SELECTED_PLACEMENT)
            .OrderBy(a => a.distance)
            .Select(a => a.p);

        var placement = closest.FirstOrDefault();

        // With nothing in range, the start token's default placement becomes the preview if it is
        // empty; if it already is the preview, nothing changes.
        if (placement == null)
        {
            if (_closestPlacement == _onStartPlacement)
                return;
            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(false);
                _closestPlacement = null;
            }

            if (_onStartPlacement.TokenInPlacement == null)
            {
                _closestPlacement = _onStartPlacement;
                _onStartPlacement.OpenPlacement(this, useRealRect: false);
            }
            return;
        }

        // Only a change of nearest placement closes the old preview and opens the new one, so the
        // same placement is not reopened every frame.
        if (_closestPlacement != placement)
        {
            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(false);
            }

            _closestPlacement = placement;
            placement.OpenPlacement(this, useRealRect: false);
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData)) return;

        // Don't hiver the token if we let go
        _currentHoverOffset = 0;

        UIController.TrashBin.HideTrashBin();
        _trashCloud.Hide(false);

        HideSelectedGlow();

        // Restores the normal scale after the enlarged dragging scale.
        transform.localScale = UIController.TokenScale;

        rectTransform.SetParent(UIController.CodeCanvas);
        BeingDragged = false;

        // A release in the trash zone, tested the same way as in OnDrag, deactivates this token
        // and those in its placements, then closes the preview.
        if (UIController.CodeCanvas.position.x > eventData.position.x)
        {
            UIController.TrashBin.PlayTrashSound();
            DeactivateAndReset();

            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(true);
                _closestPlacement = null;
            }
            return;
        }

        if (_closestPlacement != null)
        {
            // Attaches when the token's rect overlaps the preview placement or the start token;
            // otherwise only the drop sound plays and the token stays where it was released.
            if (_closestPlacement.RectTransform.Intersects(rectTransform, UIController.CodeCanvas))
            {
                _closestPlacement.AttachChild(this);
                Parent.TokenAttachedToChain();
            }
            else if (UIController.OnStartToken.rectTransform.Intersects(rectTransform, UIController.CodeCanvas))
            {
                _closestPlacement.AttachChild(this);
                Parent.TokenAttachedToChain();
            }
            else
            {
                TokenDropSound.Play();
            }

            _closestPlacement.ClosePlacement(true);
            _closestPlacement = null;

            // TopPlacement is shown only while the token heads a loose chain; a token attached
            // under another has no top slot.
            if ((Parent == null))
            {
                TopPlacement.gameObject.SetActive(true);
            }
            else
            {
                TopPlacement.gameObject.SetActive(false);
            }
        }
        else
        {
            // With no preview, the token is left loose on the canvas with its top slot shown.
            TopPlacement.gameObject.SetActive(true);
            TokenDropSound.Play();
        }
    }

    // OBJECT OVERRIDES

    public override bool Equals(object o)
    {
        return Equals(o as AToken);
    }

    public bool Equals(AToken other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (other == null) return false;

        // Equality is by rectTransform, which Awake sets to the same object as transform, so
        // tokens that are equal share a hash code.
        return rectTransform.Equals(other.rectTransform);
    }

    public override int GetHashCode()
    {
        return transform.GetHashCode();
    }
}
