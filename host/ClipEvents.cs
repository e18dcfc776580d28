// Stands in for a clip's animation events: the stand-in Animator plays nothing, so this sends each event's message
// to the animator's object at its time in the clip, as the clip would. With no parameter the clip plays once when
// the object starts; with a trigger, once each time the trigger is set (its transition uses the trigger up); with
// a looping clip's bool, loop after loop while the bool is set, and clearing the bool stops the clip where it is.
using System.Collections;
using UnityEngine;

class ClipEvents : MonoBehaviour
{
    public AnimationClip Clip;
    public string Parameter;
    public bool Loop;
    /// <summary>The functions the clip's events call, in order, each at its time in the clip.</summary>
    public (float Time, string Function)[] Events;

    /// <summary>Adds the events of <paramref name="clip"/> to the animated object, played as the parameter says.</summary>
    public static void Add(GameObject animated, AnimationClip clip, string parameter, bool loop, params (float, string)[] events)
    {
        var clipEvents = animated.AddComponent<ClipEvents>();
        clipEvents.Clip = clip;
        clipEvents.Parameter = parameter;
        clipEvents.Loop = loop;
        clipEvents.Events = events;
    }

    void OnEnable()
    {
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        var animator = GetComponent<Animator>();
        do
        {
            while (Parameter != null && !animator.GetBool(Parameter))
            {
                yield return null;
            }
            if (Parameter != null && !Loop)
            {
                animator.ResetTrigger(Parameter);
            }
            var start = Time.time;
            var sent = 0;
            while (sent < Events.Length && !(Loop && !animator.GetBool(Parameter)))
            {
                if (Time.time - start >= Events[sent].Time)
                {
                    Engine.SendMessageTo(gameObject, Events[sent++].Function);
                    continue;
                }
                yield return null;
            }
            if (sent == Events.Length)
            {
                yield return new WaitForSeconds(start + Clip.length - Time.time);
            }
        }
        while (Parameter != null);
    }
}
