/*
 * Base for tutorial overlays: Awake caches the first Animator on the object or its children, and
 * PlayTutorial receives a completion callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ATutorial : UIBehaviour 
{
  protected Animator _tutorialAnimator;

  public abstract TutorialType TutorialType { get; }

  protected override void Awake ()
  {
    base.Awake ();
    _tutorialAnimator = GetComponentInChildren<Animator>();
  }

  public abstract void PlayTutorial(Action doneCallback);

}
