/*
 * Full-screen hero overlay that is switched off in Awake and switched on by the tutorial manager.
 * PlayTutorial only stores the done callback. Any pointer press then plays the hide animation and,
 * after its half-second length, deactivates the overlay and reports done.
 */
using UnityEngine;
using Radiant.Boxes.Ingame;
using UnityEngine.EventSystems;
using System;

public class HeroTutorial : ATutorial, IPointerDownHandler
{
  private const float HIDE_ANIMATION_LENGTH = 0.5f;

  private Action _doneCallback;

  public override TutorialType TutorialType
  {
    get
    {
      return TutorialType.HeroOverlay;
    }
  }

  protected override void Awake()
  {
    base.Awake();
    gameObject.SetActive(false);
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    _tutorialAnimator.SetTrigger("HideTutorial");
    StartCoroutine(Utils.Wait(HIDE_ANIMATION_LENGTH, () =>
      {
        gameObject.SetActive(false);
        _doneCallback();
      }));
  }

  public override void PlayTutorial(Action doneCallback)
  {
    _doneCallback = doneCallback;
  }
}
