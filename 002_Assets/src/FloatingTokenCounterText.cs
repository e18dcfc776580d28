using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script on prefab FloatingTokenCounterText. Shows the change in token count as floating text and destroys itself when done floating.
/// </summary>
public class FloatingTokenCounterText : MonoBehaviour 
{
	public void StartFloating(int tokenCount)
	{
		var counterText = GetComponentInChildren<Text>();
		// Positive counts get an explicit plus sign, while ToString already adds the minus sign
		// for negatives. For example 3 shows "+3".
		if (tokenCount > 0)
			counterText.text = "+" + tokenCount; //otherwise plus sign won't show
		else
			counterText.text = tokenCount.ToString();
	}

	public void DoneFloating()
	{
		Destroy(gameObject);
	}

}
