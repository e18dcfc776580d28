/*
 * Sets the attached Text either directly or by formatting a float into baseText. For example,
 * baseText "Speed {0}" with 1.5 gives "Speed 1.5".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Text))]
public class SetTextDynamic : UIBehaviour
{
    public string baseText;

    public void SetText(string text)
    {
        GetComponent<Text>().text = text;
    }

    public void SetText(float val)
    {
        GetComponent<Text>().text = string.Format(baseText, val);
    }
}
