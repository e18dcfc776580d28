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

    public void HideGlow()
    {
        _glow.SetActive(false);
    }

    public void ShowGlow()
    {
        _glow.SetActive(true);
    }
}
