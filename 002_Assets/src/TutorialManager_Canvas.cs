/*
 * Runs the tutorials set up for a level one after another. SetupForLevel hides every configured
 * tutorial, records this level's tutorials as not yet started, and after a short delay starts the
 * one with the lowest PriorityOrder. Each tutorial reports back through TutorialIsDone. That
 * method starts the next unstarted tutorial by priority or, when none is left, invokes the level's
 * finished callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Radiant.Boxes.Ingame;
using Radiant.Boxes.Action;


public class TutorialManager : MonoBehaviour
{
  private const float WAIT_BEFORE_FIRST_START = 0.5f;

  public TutorialInfo[] TutorialInfos;

  private Dictionary <TutorialInfo, bool >
  _tutorials = new Dictionary <TutorialInfo, bool> ();
  private Action _AllTutorialsFinishedCallback;

  public void SetupForLevel(int levelID, System.Action tutorialsFinishedCallback)
  {
    //Only allow dragging and setting MoveWest token
    if (levelID == 1)
    {
      // Only on level 1 does this lock every spawner except MoveWest. Other levels leave the
      // spawner buttons as they were.
      foreach (ATokenSpawner tokenSpawner in UIController.ToolBox.TokenSpawners)
      {
        tokenSpawner.Button.interactable = (tokenSpawner.TokenType == ActionType.MoveWest);
      }
    }

    // A null callback is allowed; TutorialIsDone then simply ends after the last tutorial.
    _AllTutorialsFinishedCallback = tutorialsFinishedCallback;
    foreach (TutorialInfo info in TutorialInfos)
    {
      info.Tutorial.gameObject.SetActive(false);
    }
    _tutorials.Clear();

    var tutorialsInThisLevel = TutorialInfos.Where(info => info.OnLevel == levelID);
    if (tutorialsInThisLevel.Any())
    {
      foreach (var tutorial in tutorialsInThisLevel)
      {
        // Dictionary.Add throws if the same TutorialInfo appears twice among this level's entries.
        _tutorials.Add(tutorial, false);
      }
      var firstTutorial = tutorialsInThisLevel.OrderBy(i => i.PriorityOrder).First();
      // The flag is set as soon as a tutorial is chosen, so it means started, not finished.
      _tutorials[firstTutorial] = true;

      StartCoroutine(Utils.Wait(WAIT_BEFORE_FIRST_START, () =>
      {
        StartTutorial(firstTutorial);
      }));
    }
  }

  private void StartTutorial(TutorialInfo info)
  {
    switch (info.Tutorial.TutorialType)
    {
      case TutorialType.TokenDragger:
        var tutorialHandTokenDragger = info.Tutorial as TutorialHandTokenDragger;
        tutorialHandTokenDragger.TokenType = info.TokenType;
        tutorialHandTokenDragger.gameObject.SetActive(true);
        tutorialHandTokenDragger.PlayTutorial(TutorialIsDone);
        break;
      case TutorialType.PointingAtToken:
        // First throws unless the toolbox has a spawner for the info's token type.
        var tokenSpawner = UIController.ToolBox.TokenSpawners.First(i => i.TokenType == info.TokenType);
        var tutorialHandPointer = info.Tutorial as TutorialHandPointer;
        tutorialHandPointer.gameObject.SetActive(true);
        tutorialHandPointer.TokenType= info.TokenType;
        tutorialHandPointer.PointingAt = tokenSpawner.transform;
        tutorialHandPointer.PlayTutorial(TutorialIsDone);
        break;
      case TutorialType.PointingAtPlayButton:
        info.Tutorial.gameObject.SetActive(true);
        info.Tutorial.PlayTutorial(TutorialIsDone);
        break;
      case TutorialType.HeroOverlay:
        info.Tutorial.gameObject.SetActive(true);
        info.Tutorial.PlayTutorial(TutorialIsDone);
        break;
    }
  }

  private void TutorialIsDone()
  {
    // Example: with priorities 2, 0 and 1, and 0 already started, the priority-1 tutorial starts
    // next, then 2, and the call after that fires the finished callback.
    if (_tutorials.Where(t => !t.Value).Count() > 0)
    {
      var tutorial = _tutorials.Where(t => !t.Value).OrderBy(t => t.Key.PriorityOrder).Select(t => t.Key).First();
      StartTutorial(tutorial);
      _tutorials[tutorial] = true;
    }
    else if (_AllTutorialsFinishedCallback != null)
    {
      _AllTutorialsFinishedCallback();
    }
  }
}
