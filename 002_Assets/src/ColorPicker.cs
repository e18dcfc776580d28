/*
 * Lets the player pick a colour condition for conditional tokens. Awake maps the four colour
 * buttons and subscribes to canvas clicks. Start wires each button's click and sets its background
 * sprite for the current environment. Show reveals only the colours present on the board.
 * FillMissingColorConditions queues tokens and steps through them: each palette click writes the
 * colour into SelectedToken and moves on until the queue is empty. Hide drops the queue, and a
 * canvas click hides the picker only while AllowDismissal is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Radiant.Boxes;

using Assets.Code.Token;

public class ColorPicker : MonoBehaviour
{
	private Animator _animator;
	public ColorButton YellowButton;
	public ColorButton RedButton;
	public ColorButton GreenButton;
	public ColorButton BlueButton;

	public EnvironmentSprites[] ColorSprites;

	[Serializable]
	public struct EnvironmentSprites
	{
		public Radiant.Boxes.Condition.ConditionType ColorType;
		public EnvironmentType Environment;
		public Sprite ButtonBackground;
		public Sprite ConditionalTokenImage;
	}

	/// <summary>
	/// Tokens still waiting for a colour; the head is dequeued when it becomes the current target.
	/// </summary>
	private readonly Queue<TwoBranchToken> _tokensMissingColorCondition = new Queue<TwoBranchToken>();

    public IConditionalToken SelectedToken { get; internal set; }
    public bool IsShowing { get; private set; }

	public Dictionary<ColorButtonType, ColorButton> ColorButtons { get; private set; }

	public bool AllowDismissal { get; set; }

	private void Awake()
	{
		AllowDismissal = true;

		_animator = GetComponent<Animator>();
		UIController.OnCanvasClick += ColorPicker_OnCanvasClick;

		ColorButtons = new Dictionary<ColorButtonType, ColorButton>
		{
			{ ColorButtonType.Red, RedButton },
			{ ColorButtonType.Yellow, YellowButton },
			{ ColorButtonType.Green, GreenButton },
			{ ColorButtonType.Blue, BlueButton }
		};
	}

	private void Start()
	{
		// Builds one closure per button, so each listener passes the button it was built for.
		Func<ColorButton, UnityEngine.Events.UnityAction> f = button => (() => ColorPaletteClicked(button));

		foreach (var button in ColorButtons.Select(i => i.Value))
		{
			button.GetComponent<Button>().onClick.AddListener(f(button));

			// First throws if ColorSprites has no entry for both the current environment and this
			// button's condition type.
			Sprite image = (from value in ColorSprites
							where (value.Environment == EnvironmentController.CurrentEnvironment && value.ColorType == button.conditionType)
							select value.ButtonBackground).First();

			button.GetComponent<Image>().sprite = image;
		}

	}
	
	private void ColorPicker_OnCanvasClick(ref bool wasConsumed)
	{
		// With dismissal off, a tap on the canvas leaves the picker and its queue of blocks alone.
		if (IsShowing && AllowDismissal)
		{
			Hide();
			wasConsumed = true;
		}
	}

	public void Show()
	{
		IsShowing = true;
		_animator.SetBool("Show", true);
		ShowOnlyPalettesOnBoard();

		if (!AllowDismissal) return;

		//Allow the player to dismiss this panel any time by clicking something 
		var dismissableTokens = new List<AToken>();
		foreach (var token in TokenPoolManager.AllTokens)
		{
			dismissableTokens.Add(token);

			// Each callback hides the picker, gives every collected token back
			// AToken.AllowInteractionFunc, then returns true. The list is shared by all callbacks,
			// so one run after the loop resets every pooled token, not just those added before it.
			token.AllowInteractionRecursive(t =>
			{
				//Pretend like the token will be used first
				Hide();

				foreach (var dismissableToken in dismissableTokens)
					dismissableToken.AllowInteractionRecursive(AToken.AllowInteractionFunc);

				return true;
			});
		}
	}

	private void ShowOnlyPalettesOnBoard()
	{
		var tiles = GameController.GameBoard.Tiles;

		foreach (var colorButton in ColorButtons)
		{
			var show = false;
			// Example: a board with only red and blue tiles leaves yellow and green hidden; an
			// unlisted key keeps show false and hides its button.
			switch (colorButton.Key)
			{
				case ColorButtonType.Yellow:
					show = tiles.Any(t => t.Value == TileType.YellowTile);
					break;

				case ColorButtonType.Blue:
					show = tiles.Any(t => t.Value == TileType.BlueTile);
					break;

				case ColorButtonType.Red:
					show = tiles.Any(t => t.Value == TileType.RedTile);
					break;

				case ColorButtonType.Green:
					show = tiles.Any(t => t.Value == TileType.GreenTile);
					break;
				default:
					break;
			}

			colorButton.Value.gameObject.SetActive(show);


		}
	}

	public void FillMissingColorConditions(IEnumerable<TwoBranchToken> tokensMissingColorCondition)
	{
		_tokensMissingColorCondition.Clear();

		foreach (var tokenMissingCondition in tokensMissingColorCondition)
		{
			_tokensMissingColorCondition.Enqueue(tokenMissingCondition);
		}

		// Dequeue throws on an empty queue, so the argument must hold at least one token.
		NextConditionLessToken();
	}

	public void Hide()
	{
		if (!IsShowing)
			return;

		// Hide also drops the queued blocks, while HidePicker keeps them. ColorPaletteClicked
		// relies on that to keep walking the queue.
		_tokensMissingColorCondition.Clear();

		HidePicker();
	}

	private void HidePicker()
	{
		IsShowing = false;

		if (SelectedToken != null)
			SelectedToken.HideGlow();

		if (_animator != null)
			_animator.SetBool("Show", false);

		// With SelectedToken null, later palette clicks are ignored by ColorPaletteClicked.
		SelectedToken = null;
	}

	private void ColorPaletteClicked(ColorButton palette)
	{
		if (SelectedToken != null)
		{
			SelectedToken.ConditionType = palette.conditionType;

			// The current token was already dequeued, so an empty queue means it was the last one
			// and the picker closes.
			if (_tokensMissingColorCondition.Count == 0)
				HidePicker();
			else
				NextConditionLessToken();
		}
	}

	private void NextConditionLessToken()
	{
		var token = _tokensMissingColorCondition.Dequeue();
		UIController.ShowColorPickerFor(token);
		token.ShowGlow();
	}
	
	void OnDestroy()
	{
		UIController.OnCanvasClick -= ColorPicker_OnCanvasClick;
	}
}
