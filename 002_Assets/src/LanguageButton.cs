using UnityEngine;

/// <summary>
/// Language choice button whose Glow child marks the currently stored language.
/// </summary>
public class LanguageButton : MonoBehaviour
{
    public Language Language;

    private GameObject _glow;

    private LanguageWindow _languageWindow;

    public void Start()
    {
        _languageWindow = GetComponentInParent<LanguageWindow>();
        // Needs a child named "Glow"; Find returns null otherwise and gameObject then throws.
        _glow = transform.Find("Glow").gameObject;
        if (Language == PlayerStoredData.GetLanguage())
        {
            _glow.SetActive(true);
        }
        else
        {
            _glow.SetActive(false);
        }
    }

    public void Clicked()
    {
        _languageWindow.SelectLanguage(Language);
    }

    // The window also updates buttons that are inactive and so have not started, with no _glow yet:
    // the child is looked up here.
    public void HideGlow()
    {
        transform.Find("Glow").gameObject.SetActive(false);
    }

    public void ShowGlow()
    {
        transform.Find("Glow").gameObject.SetActive(true);
    }
}
