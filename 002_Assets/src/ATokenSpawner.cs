using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Radiant.Boxes;

/// <summary>
/// Toolbox entry for one block type. Dragging from it creates a pooled block and hands the drag
/// over to that block.
/// </summary>
public class ATokenSpawner : UIBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler
{
	private int _currentSpawnCount;
	private Image _glowBackground;
	private AudioSource _clickedAudioSource;
	private Text _counterText;

	public Radiant.Boxes.Action.ActionType TokenType;

	public Button Button { get; private set; }

	protected override void Awake()
	{
		Button = GetComponent<Button>();
		_clickedAudioSource = GetComponent<AudioSource>();
		_glowBackground = transform.Find("Background").GetComponent<Image>();
		_counterText = transform.Find("CounterText").GetComponent<Text>();
	}

	public int MaxSpawnCount { get; private set; }

	public int SpawnedTokenCount
	{
		get { return _currentSpawnCount; }
		set
		{
			// With no limit (a negative max) or a max of zero, the count is never stored and the
			// button state is left as SetMaxSpawnCounter set it.
			if (MaxSpawnCount <= 0) return;
			Button.interactable = value < MaxSpawnCount;
			_currentSpawnCount = value;

			UpdateCounterText();
		}
	}

	public void SetMaxSpawnCounter(int maxNumberOfTokens)
	{
		// A max of 0 disables the button. A negative max means unlimited, and its counter text is
		// cleared.
		Button.interactable = maxNumberOfTokens == 0 ? false : true;
		MaxSpawnCount = maxNumberOfTokens;

		if (MaxSpawnCount < 0)
		{   //We don't show counter text when we can get infinitely many tokens.
			_counterText.text = string.Empty;
		} else
			UpdateCounterText();
	}

	private void UpdateCounterText()
	{
		_counterText.text = (MaxSpawnCount - SpawnedTokenCount).ToString();
	}

	public void OnDrag(PointerEventData eventData)
	{
		//Simply here to be able to use event system to deliver events in the first place
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// The spawn is counted before the block exists. Reaching the max disables the button
		// through the SpawnedTokenCount setter.
		if (!Button.interactable) return;

		//Adding token to game immediately on OnBeginDrag.
		SpawnedTokenCount++;

		var token = TokenPoolManager.GetToken<AToken>(TokenType);
		token.gameObject.SetActive(true); //See TokenPoolManager.SpawnToken() for assumption why we need to set this
		token.rectTransform.SetParent(UIController.CodeCanvas.parent, false);
		token.rectTransform.localScale = UIController.TokenScaleWhileDragging;
        token.ShowSelectedGlow();
		// Redirecting pointerDrag makes the new block receive the rest of this drag instead of the
		// spawner.
		eventData.pointerDrag = token.gameObject; //Making it receive the drag
		token.ClickOffset = token.rectTransform.position - token.DragOffsetForFirstDrag.position;

		//We want to remove the glow image that is blue while dragging
		_glowBackground.enabled = false;

	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(!Button.interactable) return;
		_glowBackground.enabled = true;
		_clickedAudioSource.Play();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!Button.interactable) return;
		_glowBackground.enabled = false;
	}

}
