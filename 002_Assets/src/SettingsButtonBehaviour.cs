/*
 * Entering the SlideIn state sets the paused volume; entering any other state carrying this
 * behaviour restores the default volume.
 */
using UnityEngine;

public class SettingsButtonBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("SlideIn"))
        {
            SoundManager.SetPausedVolume();
        }
        else
        {
            SoundManager.SetDefaultVolume();
        }
    }
}
