/*
 * Opens and closes a sliding button panel on click, and can show a full-screen transparency panel
 * that closes it again when clicked. Awake finds that panel and builds one pointer-click trigger
 * entry that calls ToggleButton. Each toggle plays a click sound and flips the animator's
 * "OnScreen" flag. It also adds or removes the entry on the panel's EventTrigger and shows or
 * hides the panel. An exit button, if present at a fixed child path, returns to the world map from
 * level scenes and to the main menu otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Code
{
	public class SlidingButtonContainer : MonoBehaviour, IPointerClickHandler,IPointerDownHandler, IPointerUpHandler
	{
		public bool UseTransparentOverlay = true;
		public Transform ButtonContainer;
		public Animator ImageAnimator;
		public Animator ButtonAnimator;

		
		private AudioSource _clickSound;
		private bool _transparencyActive = false;
		private Transform _transparencyPanel;
		/// <summary>
		/// One instance is both added and removed, so List.Remove finds the exact entry added
		/// earlier.
		/// </summary>
		private EventTrigger.Entry _panelTrigger;


		private void Awake()
		{
			_clickSound = GetComponent<AudioSource>();
			if (UseTransparentOverlay)
			{
				// Needs an object tagged "Canvas" with a direct child named "TransparencyPanel".
				_transparencyPanel = GameObject.FindWithTag("Canvas").transform.Find("TransparencyPanel");
				_panelTrigger = new EventTrigger.Entry();
				_panelTrigger.eventID = EventTriggerType.PointerClick;
				_panelTrigger.callback = new EventTrigger.TriggerEvent();
				_panelTrigger.callback.AddListener((_) =>
				{
					ToggleButton();
				});
			}

			var exitButton = transform.Find("SettingsButton/Mask/SettingsButtonLayout/ExitButton");
			if (exitButton != null)
			{
				exitButton.GetComponent<Button>().onClick.AddListener(
					() =>
					{
						if (Application.loadedLevelName.Contains("LevelScene"))
						{
							GameController.BackToWorldMap();
						}
						else
						{
							SceneManager.LoadMainMenu();
						}
					});
			}

		}

		public void OnPointerDown(PointerEventData eventData)
		{
			ImageAnimator.SetBool("Pressed",true);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			ImageAnimator.SetBool("Normal", true);
		}

		public void ToggleButton()
		{
			// While a simulation runs the toggle does nothing at all: no sound, no animation, no
			// overlay change.
			if (GameController.HasInstance && GameController.SimulationController.IsSimulating) return;

			_clickSound.Play();
			ButtonAnimator.enabled = true;
			ButtonAnimator.SetBool("OnScreen",!ButtonAnimator.GetBool("OnScreen"));

			if (UseTransparentOverlay)
			{

				// _transparencyActive records whether the entry is currently registered, so each
				// open adds it once and each close removes it.
				if (_transparencyActive)
				{
					_transparencyPanel.GetComponent<EventTrigger>().triggers.Remove(_panelTrigger);
				}
				else
				{
					_transparencyPanel.GetComponent<EventTrigger>().triggers.Add(_panelTrigger);
				}

				_transparencyActive = !_transparencyActive;
				_transparencyPanel.gameObject.SetActive(_transparencyActive);
			}
		}

			public void OnPointerClick(PointerEventData eventData)
		{
			ToggleButton();
		}
	}
}
