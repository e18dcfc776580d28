/*
 * Adds a fading hand pointer to the tutorial base. Awake starts the hand transparent. Show and
 * Hide fade the CanvasGroup alpha over FADE_TIME, but only when visibility actually changes.
 * PlayTutorial stores the done callback and marks the state Playing. LoopPress repeats the press
 * animation until its coroutine is stopped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class ATutorialHand : ATutorial
{
  protected const float FADE_TIME = 0.25f;

  public TutorialState State;
  public AnimationClip pressAnimation;

  public Action DoneCallback { get; protected set; }
  public bool IsShowing { get; private set; }

  protected Transform _fingerPointer;
  protected CanvasGroup _canvasGroup;

  protected override void Awake ()
  {
    base.Awake();
    _canvasGroup = GetComponent<CanvasGroup>();
    _fingerPointer = transform.Find("pointer");
    iTween.Init(gameObject);

    IsShowing = false;
    // Alpha is set to zero directly because IsShowing was just set false, so the Hide call below
    // does not fade.
    _canvasGroup.alpha = 0;
    Hide();
    State = TutorialState.NotStarted;
  }

  protected void Show()
  {
    if(!IsShowing)
    {
      fade(0, 1);
      IsShowing = true;
    }
  }

  protected void Hide()
  {
    if(IsShowing)
    {
      fade(1, 0);
      IsShowing = false;
    }
  }

  public override void PlayTutorial( Action doneCallback )
  {
    DoneCallback = doneCallback;
    State = TutorialState.Playing;
  }

  public virtual void PauseTutorial()
  {

  }
  public abstract void StopTutorial();

  protected IEnumerator LoopPress(float pressTime)
  {
	// This scales playback so one clip lasts pressTime. A 0.5 s clip with pressTime 0.25 gives
	// speed 2, and the trigger then fires every 0.5 s, leaving a press-length pause between
	// presses.
	_tutorialAnimator.speed = pressAnimation.length / pressTime;

    var pressUpAndDown = pressTime * 2;
    while(true)
    {
      _tutorialAnimator.SetTrigger("Drop");
	  
      yield return new WaitForSeconds(pressUpAndDown);
    }
  }

  private void fade(float from, float to)
  {
    // Stopping tweens that are still running keeps a new fade from competing with an unfinished
    // one.
    iTween.Stop(gameObject);
    iTween.ValueTo( gameObject, iTween.Hash(
      "from", from,
      "to", to,
      "time", FADE_TIME,
      "easeType", iTween.EaseType.linear,
      "onupdate", (Action<object>)((newVal) => {
        _canvasGroup.alpha = (float)newVal;
      })
    ));
  }
}
