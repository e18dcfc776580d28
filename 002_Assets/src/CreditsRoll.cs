using System.Collections;
using UnityEngine;

/// <summary>
/// Rolls the credits Content up through this object's rect, then hides itself and calls back.
/// </summary>
public class CreditsRoll : MonoBehaviour
{
    public RectTransform Content;
    public float ScrollTime = 20f;

    private Vector3 _startPosition;

    void Awake()
    {
        _startPosition = Content.localPosition;
    }

    public void ResetCredits()
    {
        StopAllCoroutines();
        Content.localPosition = _startPosition;
    }

    public void StartScroll(System.Action onFinished)
    {
        StartCoroutine(Scroll(onFinished));
    }

    private IEnumerator Scroll(System.Action onFinished)
    {
        // The content enters at the bottom and leaves at the top.
        var distance = Content.rect.height + ((RectTransform)transform).rect.height;
        var time = 0f;
        while (time < ScrollTime)
        {
            time += Time.deltaTime;
            Content.localPosition = _startPosition + Vector3.up * distance * Mathf.Clamp01(time / ScrollTime);
            yield return null;
        }
        // Hidden before the callback, which may load another scene.
        gameObject.SetActive(false);
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
