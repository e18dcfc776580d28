/*
 * Each time its animator state is entered, finds the LoadingPanel object's AudioSource and plays
 * the assigned clip on it once.
 */
using UnityEngine;

public class LoadingPanelSoundsBehaviour : StateMachineBehaviour
{
    public AudioClip clip;
    private AudioSource _source;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _source = GameObject.Find("LoadingPanel").GetComponent<AudioSource>();
        _source.PlayOneShot(clip);
    }
}
