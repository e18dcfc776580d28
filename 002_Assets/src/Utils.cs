/*
 * Shared static helpers: enum listing, coroutines that run a callback later, RectTransform hit and
 * overlap tests, a ScrollRect position for centering an item, and small vector tweaks. Wait and
 * WaitSingleFrame only do anything once they are started with StartCoroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public static class Utils {

	/// <summary>
	/// Returns every declared value of enum T, in the order Enum.GetValues gives them (sorted by
	/// underlying value).
	/// </summary>
	public static IEnumerable<T> EnumValues<T>() where T : struct, IComparable, IFormattable {
		return Enum.GetValues(typeof(T)).Cast<T>();
	}
	
	public static IEnumerator Wait (float seconds, Action callback) {
		yield return new WaitForSeconds (seconds);
		callback();
	}
	
	public static IEnumerator WaitSingleFrame(Action callback) {
		// Yielding null resumes the coroutine on the next frame.
		yield return null;
		callback ();
	}

	public static bool Contains(this RectTransform transform, Vector2 position)
	{
		
		var corners = new Vector3[4];
		transform.GetWorldCorners(corners);
		
		// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
		// bottom-right. The point must be in world space, and the edges count as inside.
		float minX = corners[0].x;
		float minY = corners[3].y;
		
		float maxX = corners[2].x;
		float maxY = corners[1].y;
		
		if ((position.x >= minX && position.x <= maxX) && (position.y >= minY && position.y <= maxY))
		{
			return true;
		}
		
		return false;
	}

	public static Bounds GetBounds (this RectTransform transform) {
		return RectTransformUtility.CalculateRelativeRectTransformBounds (transform);
	}

	public static bool Intersects(this RectTransform @this, RectTransform other, RectTransform root) {

		// Both bounds are expressed in root's space so they can be compared in one coordinate
		// frame.
		Bounds thisBounds   = RectTransformUtility.CalculateRelativeRectTransformBounds (root, @this);
		Bounds otherBounds      = RectTransformUtility.CalculateRelativeRectTransformBounds (root, other);

		return thisBounds.Intersects (otherBounds);
	}

	public static Vector2 GetCenterVectorForItem(this ScrollRect scrollRect, RectTransform itemInScrollRect){

		RectTransform content = scrollRect.content;

		// handleSize is half of the scroll rect's own size.
		var handleSize = (scrollRect.transform as RectTransform).rect.size * 0.5f;
		var contentSize = content.rect.size;

		Vector3 itemPosition = content.InverseTransformPoint(itemInScrollRect.position);

		itemPosition += new Vector3 (itemInScrollRect.rect.size.x , itemInScrollRect.rect.size.y, 0) * 0.25f;
		
		// Example: content 1000 wide, handle 200, and an item at x 300 with width 100 give 325 /
		// 800 = 0.40625. The ratio 0.2 then lowers x by 0.59375 × 0.2, giving 0.2875.
		var targetLocalValue = new Vector2(
			Mathf.Clamp01(itemPosition.x / (contentSize.x - handleSize.x)),
			1f - Mathf.Clamp01(itemPosition.y / -(contentSize.y - handleSize.y)));
		
		var oneWidthRatio = new Vector2(handleSize.x / contentSize.x, handleSize.y / contentSize.y);
		
		targetLocalValue.x -= (1f - targetLocalValue.x) * oneWidthRatio.x;
		targetLocalValue.y += targetLocalValue.y * oneWidthRatio.y;
		
		targetLocalValue.x = Mathf.Clamp01(targetLocalValue.x);
		targetLocalValue.y = Mathf.Clamp01(targetLocalValue.y);

		return targetLocalValue;
	}

	public static Vector2 ToVector2 (this Vector3 v)
	{
		return new Vector2 (v.x, v.y);
	}

	public static Vector2 SetX (this Vector2 v, float x)
	{
		return new Vector2 (x, v.y);
	}

	public static Vector2 SetY (this Vector2 v, float y)
	{
		return new Vector2 (v.x, y);
	}

}
