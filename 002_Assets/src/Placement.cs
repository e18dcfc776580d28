/*
 * Represents a drop slot below or above a token. Its height opens to fit a token being dragged
 * over it and closes once that token has settled. AttachChild places a token and pushes any
 * current occupant to the end of the new token's chain; a top slot instead moves its own parent
 * token under the dropped chain. Each Update moves the height toward TargetHeight unless
 * AllowTokensToAttach is false, which freezes the slot. Always-open slots keep an 80-unit gap
 * while they are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Placement : UIBehaviour, IPlacement {

	public const float EXPANSION_SPEED = 12f;

    private const float DEFAULT_HEIGHT = 0f;
    private const float DEFAULT_HEIGHT_FOR_ALWAYS_OPEN = 80f;
    private const float INDICATE_EMPTY_FLASH_HEIGHT = 110f;
    private const float INDICATE_EMPTY_FLASH_DURATION = 0.15f;
	
	public bool IsAlwaysOpen;
	public bool IsTopPlacement;

    public Sprite EmptyPlacementIndicatorImage;

	bool IPlacement.IsAlwaysOpen {
		get { return IsAlwaysOpen; }
	}
	
	bool IPlacement.IsTopPlacement {
		get { return IsTopPlacement; }
	}
	
	public RectTransform RectTransform {
		get;
		private set;
	}
	
	/// <summary>
	/// When false, opening, closing and per-frame resizing all do nothing, which is how
	/// preassembled slots are locked.
	/// </summary>
	private bool _allowTokensToAttach = true;
	public bool AllowTokensToAttach {
		get { return _allowTokensToAttach; }
		set { _allowTokensToAttach = value; }
	}
	
	public float TargetHeight {
		get;
		private set;
	}
	
	public float CurrentHeight {
		get;
		private set;
	}
	
	public AToken Parent {
		get;
		private set;
	}
	
	public AToken TokenInPlacement {
		get;
		private set;
	}
	
	public LayoutElement LayoutElement {
		get;
		private set;
	}
	
	/// <summary>
	/// Lets code fill the component references before Unity calls Awake.
	/// </summary>
	public void Initialize() {
		this.Awake();
	}
	
	protected override void Awake ()
	{
		Parent = GetComponentInParent<AToken>();
		LayoutElement = GetComponent<LayoutElement>();
		RectTransform = GetComponent<RectTransform>();

	}
	
	public void AttachChild(AToken tokenToAttach) {
		// Dropping onto a top slot puts the dragged chain above this slot's token: the parent is
		// moved to the end of the dropped chain, and the top slot hides itself.
		if(IsTopPlacement) {
			var newHome = Placement.LastDefaultPlacement(tokenToAttach);
			newHome.AttachChild(Parent);
			Parent.transform.localPosition = new Vector3(0f, -DEFAULT_HEIGHT);
            gameObject.SetActive(false);
		} else {
			// Insertion case: with A in the slot and the chain B→C dropped, A is moved under C,
			// giving B→C→A.
			if(TokenInPlacement != null) {
				var newHome = Placement.LastDefaultPlacement(tokenToAttach);
				newHome.AttachChild (TokenInPlacement);
				TokenInPlacement.transform.localPosition = new Vector3(0f, -DEFAULT_HEIGHT);
			}
			
			TokenInPlacement = tokenToAttach;
			tokenToAttach.transform.SetParent(RectTransform);
			
			tokenToAttach.DroppedIntoPlace(this);
		}
	}
	
	public static IPlacement LastDefaultPlacement(AToken token) {
		IPlacement placement = token.DefaultPlacement;
		
		// Follows each occupant's default slot down to the first empty one.
		while(placement.TokenInPlacement != null)
		{
			placement = placement.TokenInPlacement.DefaultPlacement;
		}
		
		return placement;
	}
	
	public void OpenPlacement(AToken movingToken, bool snapOpen = false) {
		if(AllowTokensToAttach == false) {
			return;
		}
		
		TargetHeight = movingToken.TreeHeight();
		
		if(snapOpen) {
			Scale(TargetHeight);
		}
	}
	
	public void ClosePlacement(bool snapClose) {
		if(AllowTokensToAttach == false) {
			return;
		}
		
		var newTargetHeight = DEFAULT_HEIGHT;
		// Comparing TokenInPlacement with false uses Unity's object-to-bool test, so an empty
		// always-open slot closes to 80 instead of 0.
		if(IsAlwaysOpen && (TokenInPlacement == false)) {
			newTargetHeight = DEFAULT_HEIGHT_FOR_ALWAYS_OPEN;
		}
		
		TargetHeight = newTargetHeight;
		
		if(snapClose) {
			Scale(TargetHeight);
		}
	}
	
	void Scale (float height) {
		CurrentHeight = height;
		
		LayoutElement.preferredHeight = height;
		RectTransform.sizeDelta = RectTransform.sizeDelta.SetY(height);
		
		if(TokenInPlacement) {
			// The occupant is pushed down by the slot height so that it sits below the gap.
			TokenInPlacement.transform.localPosition = new Vector3(0, -height);
		}
	}
	
	public void Update () {
		if(AllowTokensToAttach == false) {
			return;
		}
		
		if(TargetHeight != CurrentHeight) {
			var nextHeight = iTween.FloatUpdate(CurrentHeight, TargetHeight, EXPANSION_SPEED);
			// The clamp keeps each step between 0 and the larger of the current and target
			// heights.
			Scale(Mathf.Clamp(nextHeight, 0f, Mathf.Max(TargetHeight, CurrentHeight)));
		}
		
		if( (TargetHeight == DEFAULT_HEIGHT)
		    && IsAlwaysOpen
		    && (TokenInPlacement == false)) {
			
			TargetHeight = DEFAULT_HEIGHT_FOR_ALWAYS_OPEN;
		}
	}
	
	public void DetachedChild () {
		if(TokenInPlacement) {
			// Called before the occupant is cleared, so Scale still moves the leaving token as the
			// gap snaps to that token's tree height.
			OpenPlacement(TokenInPlacement, true);
			TokenInPlacement = null;
		}
	}

    private bool _isIndicatingEmpty = false;

    public void IndicateEmpty()
    {
        if(_isIndicatingEmpty == false && IsAlwaysOpen == true)
        {
            _isIndicatingEmpty = true;
            Image image = GetComponent<Image>();
            var oldPlacementImage = image.sprite;
            image.sprite = EmptyPlacementIndicatorImage;
            // The slot snaps to 80 and then aims for 110, so Update grows it for 0.15 seconds
            // until the callback sets the target back.
            Scale(DEFAULT_HEIGHT_FOR_ALWAYS_OPEN);
            TargetHeight = INDICATE_EMPTY_FLASH_HEIGHT;
            StartCoroutine(Utils.Wait(INDICATE_EMPTY_FLASH_DURATION, () =>
                {
                _isIndicatingEmpty = false;
                image.sprite = oldPlacementImage;

                // If a block arrived during the flash, the height it set is kept.
                if(TokenInPlacement == null)
                {
                    TargetHeight = DEFAULT_HEIGHT_FOR_ALWAYS_OPEN;
                }
            }));
        }
    }
}
