/*
 * Displays the running program in a side panel and follows the simulation step by step. SetupDebug
 * moves the start token's tree into a scrollable code area, sizes it, scales it down if needed to
 * fit, and subscribes to the controller's step event. Each step then slides a pointer to the
 * current token, scrolls it into view and moves the selection glow; for conditional tokens it also
 * fades in a true or false indicator. Start must have found the child objects before SetupDebug
 * runs. Disable hides the container after a short delay, and Enable cancels that delay and shows
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Radiant.Boxes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IEnumerator = System.Collections.IEnumerator;
using Action = System.Action;

public class DebugUIPanel : UIBehaviour
{
	const float TRUE_FALSE_INDICATOR_FADE_TIME = 0.3f;
	const float SIDEBAR_SLIDE_IN_TIME = 0.2f;
	const float BOTTOM_SPACING = 20;

	/// <summary>
	/// Token that got the selection glow last, so the next step can remove it.
	/// </summary>
	AToken prevToken;

	private RectTransform _debugCodeArea;
	private ScrollRect _debugCodeContainer;
	private RectTransform _onStartPosition;
	private SimulationController _simulationController;
	private RectTransform _debugPointer;
	private Transform _debugContainer;

	public Image TrueIndicator;
	public Image FalseIndicator;

	protected override void Start()
	{
		_debugContainer = transform.Find("DebugContainer");
		_debugCodeContainer = _debugContainer.Find("DebugCodeView").GetComponent<ScrollRect>();

		_debugCodeArea = _debugCodeContainer.content.Find("CodeArea").GetComponent<RectTransform>();
		_onStartPosition = _debugCodeArea.Find("OnStartPosition").GetComponent<RectTransform>();
		_debugPointer = _debugCodeContainer.content.Find("Pointer").GetComponent<RectTransform>();
	}

	public void SetupDebug(OnStartToken startToken, SimulationController simulationController)
	{
		_simulationController = simulationController;
		// Removed first, so a panel set up again for the next run still moves once a step.
		simulationController.OnSimulationStepToken -= SimulationController_OnSimulationStep;
		simulationController.OnSimulationStepToken += SimulationController_OnSimulationStep;

		startToken.rectTransform.position = _onStartPosition.position;



		startToken.rectTransform.SetParent(_debugCodeArea, true);
		startToken.rectTransform.SetAsFirstSibling();

		// Content height is the tree height plus the start token's own height plus spacing; for
		// example, 600 + 80 + 20 gives 700.
		var sizeOfcodeComponent = startToken.TreeHeight() + startToken.LayoutElement.preferredHeight + BOTTOM_SPACING;
		_debugCodeContainer.content.sizeDelta = _debugCodeContainer.content.sizeDelta.SetY(sizeOfcodeComponent);


		var codeBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(startToken.rectTransform);

		// Example: bounds 1000 wide in an 800-wide area give scale 0.8 and a content height of 0.8
		// × 700 = 560. The pointer gets the same scale so it lines up with the shrunk tokens.
		if (codeBounds.size.x > _debugCodeArea.rect.width)
		{
			//Scale the code area down to match panel width
			var scale = _debugCodeArea.rect.width / codeBounds.size.x;
			var scaleVec = new Vector3(scale, scale, 1);

			startToken.rectTransform.localScale = scaleVec;
			_debugPointer.localScale = scaleVec;

			//Shrink the scrollrect content size by an amount because the scale property doesn't take effect until unity
			//refreshes down the line, this would cause the sizeDelta of this construct to be that of prior to refresh.

			_debugCodeContainer.content.sizeDelta = _debugCodeContainer.content.sizeDelta.SetY(scale * sizeOfcodeComponent);
		}

		_debugPointer.localPosition = Vector3.zero;
		_debugPointer.GetComponent<Image>().CrossFadeAlpha(1, TRUE_FALSE_INDICATOR_FADE_TIME, false);
		SetDebugPointerAt(startToken);
	}

	private void SimulationController_OnSimulationStep(AToken newCurrentToken)
	{
		SetDebugPointerAt(newCurrentToken);
	}

	private void SetDebugPointerAt(AToken token)
	{
		TrueIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
		FalseIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);

		// Only the vertical position follows the token; the pointer keeps its own x.
		var positionInScrollsSpace = new Vector3(_debugPointer.position.x, token.rectTransform.position.y);

		// Stopping any running tween first keeps a new MoveBy from adding to an unfinished one and
		// overshooting.
		iTween.Stop(_debugPointer.gameObject);
		iTween.MoveBy(_debugPointer.gameObject, positionInScrollsSpace - _debugPointer.position, SIDEBAR_SLIDE_IN_TIME);
		_debugCodeContainer.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(token.rectTransform);

		HideSelectionGlowForPreviousToken();
		token.ShowSelectedGlow();
		prevToken = token;

		var condition = token as TwoBranchToken;
		// Unity's bool conversion is false both when the cast fails and when the object has been
		// destroyed.
		if (condition)
		{
			// Shows the controller's answer for the current condition, with the indicator placed
			// on the token's parameter picker.
			var isTrue = _simulationController.CheckCurrentCondition();

			var indicator = isTrue ? TrueIndicator : FalseIndicator;
			indicator.transform.position = condition.ParameterPicker.transform.position;
			indicator.CrossFadeAlpha(1, TRUE_FALSE_INDICATOR_FADE_TIME, false);
		}
	}

	private void HideSelectionGlowForPreviousToken()
	{
		if (prevToken != null)
		{
			prevToken.HideSelectedGlow();
		}
	}

	public void Disable()
	{
		HideSelectionGlowForPreviousToken();
		
		// Deactivation waits for the slide time; calling Enable before then stops this coroutine.
		StartCoroutine(Utils.Wait(SIDEBAR_SLIDE_IN_TIME, () => _debugContainer.gameObject.SetActive(false)));
	}

	public void Enable()
	{
		// A hide still pending from Disable would take the container away again.
		StopAllCoroutines();
		_debugContainer.gameObject.SetActive(true);
	}

	internal void StopDebugging()
	{
		// Besides hiding the panel, fades out the pointer and both indicators and scrolls back to
		// the pointer.
		Disable();

		_debugPointer.GetComponent<Image>().CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
		_debugCodeContainer.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(_debugPointer);
		TrueIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
		FalseIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
	}
}
