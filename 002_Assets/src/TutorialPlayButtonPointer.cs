/*
 * Pointer aimed at the button tagged PlayButton. PlayTutorial waits half a second, moves the hand
 * so the finger is over the button, and loops the press. Update pauses it while the button is
 * disabled or OnStart has nothing attached. It replays once the button is usable again, no
 * simulation runs and no result shows. Clicking the button also pauses it.
 */
using System;
using Radiant.Boxes.Ingame;
using UnityEngine;
using Radiant.Boxes.Action;
using UnityEngine.UI;

public class TutorialPlayButtonPointer : TutorialHandPointer
{
  private Button _playbutton;

  public override TutorialType TutorialType
  {
    get
    {
      return TutorialType.PointingAtPlayButton;
    }
  }

  protected override void Awake()
  {
    base.Awake();

    // FindGameObjectWithTag returns null when no object has the tag, which makes GetComponent
    // throw here.
    _playbutton = GameObject.FindGameObjectWithTag("PlayButton").GetComponent<Button>();
    _playbutton.onClick.AddListener( () =>
        {
          if (gameObject.activeSelf)
          {
            PauseTutorial();
          }
        });
  }

  public override void PlayTutorial(Action doneCallback)
  {
    DoneCallback = doneCallback;

    State = TutorialState.Playing;

    this.StopAllCoroutines();

    //Wait before play the animation
    StartCoroutine(Utils.Wait(0.5f, () =>
      {
        var buttonPosition = _playbutton.transform.position;
        var fingerPosition = _fingerPointer.transform.position;
        transform.position += buttonPosition - fingerPosition;

       Show();
       StartCoroutine(LoopPress(fingerPressTime));
     }));
  }
  public override void StopTutorial()
  {
    // Unlike the base version, this override neither unsubscribes from simulation events nor calls
    // the done callback.
    State = TutorialState.Stopped;
    Hide();

    this.StopAllCoroutines();
  }
  public override void PauseTutorial()
  {
    State = TutorialState.Paused;

    Hide();

    this.StopAllCoroutines();
  }

  void Update()
  {
    if (State == TutorialState.Playing)
    {
      if (_playbutton.interactable == false)
      {
        PauseTutorial();
      }
      if (!UIController.OnStartToken.HasTokenAttached)
      {
        PauseTutorial();
      }
    }
    else if (State == TutorialState.Paused)
    {
      if (!_isGameInSimulation && _playbutton.interactable &&
          !UIController.ResultContainer.IsShowing)
      {
        PlayTutorial(DoneCallback);
      }
    }
  }
}
