/*
 * Scales its object in to full size or out to zero over half a second; a snap hide cancels tweens
 * and zeroes the scale at once.
 */
using UnityEngine;

internal class TrashCloud : MonoBehaviour 
{
	const float ScaleTime = 0.5F;

	internal void Show()
	{
        iTween.ScaleTo(gameObject, Vector3.one, ScaleTime);
	}

    internal void Hide(bool snap = false)
    {
        if (snap) 
        {
            iTween.Stop(gameObject);
            transform.localScale = Vector3.zero;
        }
        else
        {
            iTween.ScaleTo(gameObject, Vector3.zero, ScaleTime);
        }
    }
}
