/*
 * Stretches a container to cover the inside slot of its parent TwoBranchToken plus the tree inside
 * it. It does this work only within one second of TokenPoolManager's last movement stamp.
 */
using UnityEngine;

public class RepeatScaler : MonoBehaviour {
	
	public RectTransform container;
	private IPlacement _placement;
	private float _defaultHeight;
	private float _targetHeight;
    private const int TIGHT_TOKEN_GRIP_OFFSET = 15;
	
	void Awake() {
		_defaultHeight = _targetHeight = container.sizeDelta.y;
		var twoBranch = GetComponentInParent<TwoBranchToken>();
		_placement = twoBranch.InsideBranchPlacement;
	}

	public void Reset()
	{
		_targetHeight = _defaultHeight;
		container.sizeDelta = new Vector2(container.sizeDelta.x, _defaultHeight);
	}
	
	void LateUpdate() {

        if(Time.time - TokenPoolManager.TimeStampForLastTokenMovement >= 1f)
        {
            return;
        }
        // Example: an empty slot 80 high gives 80 - 15 = 65.
        var newHeight = _placement.RectTransform.sizeDelta.y - TIGHT_TOKEN_GRIP_OFFSET;

        if(_placement.TokenInPlacement != null)
        {
            newHeight += _placement.TokenInPlacement.TreeHeight();
        }

        if(container.sizeDelta.y != newHeight)
        {
            container.sizeDelta = new Vector2(container.sizeDelta.x, newHeight);
        }
	}
}
