/*
 * Declares tutorial run states and tutorial kinds; TutorialType starts at one, so its default of
 * zero matches no named kind.
 */
using UnityEngine;
using UnityEngine.UI;
using Radiant.Boxes;

public enum TutorialState { Playing, Paused, NotStarted, Stopped };

public enum TutorialType
{
    TokenDragger = 1,
    PointingAtToken = 2,
    PointingAtPlayButton = 3,
    PointingAtColorPicker = 4,
	HeroOverlay = 5,
}
