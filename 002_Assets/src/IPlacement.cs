using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A base interface for the placements, so that they can be considered when approaching tokens
/// in a uniform way.
/// </summary>
public interface IPlacement
{
    RectTransform RectTransform { get; }

    /// <summary>
    /// useRealRect (Placement's snapOpen) defaults to false, so callers that omit it get the non-snapping open.
    /// </summary>
    void OpenPlacement(AToken movingToken, bool useRealRect = false);
    /// <summary>
    /// Unlike OpenPlacement, snapClose has no default, so every caller must choose.
    /// </summary>
    void ClosePlacement(bool snapClose);
    AToken TokenInPlacement { get; } 							//placement already has token received as a child attached

    AToken Parent { get; }
    LayoutElement LayoutElement { get; }
    void AttachChild(AToken child);
    void DetachedChild();

    bool AllowTokensToAttach { get; set; }
    bool IsTopPlacement { get; }
    bool IsAlwaysOpen { get; }
    void IndicateEmpty();
}
