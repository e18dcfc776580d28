/*
 * Returns one of the assigned clips, picked uniformly at random on each call.
 */
using UnityEngine;

public class AudioClipRandomizer : MonoBehaviour
{
    public AudioClip[] Clips;

    public AudioClip GetClip()
    {
        // The int overload of Random.Range excludes its maximum, so indices run 0 to Length-1; at
        // least one clip is needed.
        return Clips[Random.Range(0, Clips.Length)];
    }
}
