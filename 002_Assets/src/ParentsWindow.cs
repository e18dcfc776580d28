/*
 * Offers the parents' links, credits and progress reset. The store IDs depend on the game edition:
 * the Normal edition gets one ID, and any other edition gets the second.
 */
using UnityEngine;

public class ParentsWindow : MainMenuWindow
{
    public CreditsRoll Credits;

    public MainMenuWindow ResetProgressWindow;

    public string GoogleAppID
    {
        get
        {
            return GameController.GameEdition == GameEdition.Normal ? "com.example.boxes" : "com.example.boxeshourofcode2015";
        }
    }

    public string iOSAppID
    {
        get
        {
            return GameController.GameEdition == GameEdition.Normal ? "YOUR_IOS_APP_ID" : "YOUR_IOS_HOUROFCODE_APP_ID";
        }
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio");
    }

    public void OpenTwitterPage()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    public void OpenAppListing()
    {
        // The market: scheme opens the listing in the Android store app instead of a browser.
        Application.OpenURL("market://details?id=" + GoogleAppID);
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://examplestudio.example/privacy");
    }

    public void OpenEULA()
    {
        Application.OpenURL("http://apple.com/legal/internet-services/itunes/appstore/dev/stdeula/");
    }

    /// <summary>
    /// The credits song starts first. The credits are then shown, reset and scrolled, with
    /// OnCreditsClose passed in to restore the menu song when they close.
    /// </summary>
    public void PlayCredits()
    {
        SoundManager.PlaySong(SoundManager.Song.CREDITS);
        Credits.gameObject.SetActive(true);
        Credits.ResetCredits();
        Credits.StartScroll(OnCreditsClose);
        CloseWindow();
    }

    public void OnCreditsClose()
    {
        SoundManager.PlaySong(SoundManager.Song.MENU);
    }

    public void OpenResetWindow()
    {
        CloseWindow();
        ResetProgressWindow.OpenWindow();
    } 
}
