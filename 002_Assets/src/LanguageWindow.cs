/*
 * Shows a glow on the chosen language's button, stores the choice and switches the localization
 * manager to it. The choice is made when a button asks this window to select its language.
 */
using UnityEngine;

public class LanguageWindow : MainMenuWindow
{
    private LanguageButton[] _buttons;

    private AudioSource _clickAudioSource;

    public void Start()
    {
        _clickAudioSource = GetComponent<AudioSource>();
        // The true argument also collects inactive buttons, so their glow state is set as well.
        _buttons = GetComponentsInChildren<LanguageButton>(true);
    }

    public void SelectLanguage(Language lang)
    {
        _clickAudioSource.Play();
        foreach (var button in _buttons)
        {
            if (button.Language == lang)
            {
                button.ShowGlow();
            }
            else
            {
                button.HideGlow();
            }
        }
        PlayerStoredData.SetLanguage(lang);
        // The language is stored first, and the stored data then supplies the code the
        // localization manager expects.
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(PlayerStoredData.GetLanguageCode(lang));
    }
}
