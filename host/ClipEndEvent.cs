// Stands in for an animation event at the end of a clip: the stand-in Animator plays nothing, so this sends the
// event's message to its object once the clip's length has passed after the object starts, as the clip would.
using System.Collections;
using UnityEngine;

class ClipEndEvent : MonoBehaviour
{
    public AnimationClip Clip;
    public string FunctionName;

    void Start()
    {
        StartCoroutine(SendAtEnd());
    }

    private IEnumerator SendAtEnd()
    {
        yield return new WaitForSeconds(Clip.length);
        Engine.SendMessageTo(gameObject, FunctionName);
    }
}
