/*
 * Drives a certificate window that offers sharing on Facebook, sharing on Twitter and a
 * certificate page. Each button first hides this window and shows the parental lock window. The
 * chosen link opens only after the lock is unlocked, and then this window is shown again. The
 * share links are built from the constants here.
 */
using UnityEngine;

public class HourOfCodeCertificateWindow : MainMenuWindow
{
    public MainMenuWindow ParentalLockWindow;

    public const string BOX_ISLAND_HOUR_OF_CODE_WEBSITE = "http://puzzlegame.example/hourofcode";
    public const string APP_ID = "YOUR_FACEBOOK_APP_ID";
    public const string PICTURE = "http://i.imgur.com/eEX6WlQ.png";
    public const string NAME = "Box Island: One Hour Coding";
    public const string CAPTION = "I’ve done an #HourOfCode with #BoxIsland! Have you?";
    public const string DESCRIPTION = "Try out this free adventure that sparks children’s interest in coding!";
    private const string TWITTER_TEXT = "I’ve done an #HourOfCode with #BoxIsland! Have you? @puzzlegame http://puzzlegame.example/hourofcode";

    public void FacebookButtonPressed()
    {
        // The page opens only after the parental lock is unlocked.
        OpenParentalLock(OpenFacebookPage);
    }

    private static void OpenFacebookPage()
    {
        // Only the name, caption and description go through URL escaping; the other values are
        // inserted as they are.
        var FacebookDialogParams = string.Format(
                            "app_id={0}&link={1}&picture={2}&name={3}&caption={4}&description={5}&redirect_uri=https://facebook.com/",
                            APP_ID,
                            BOX_ISLAND_HOUR_OF_CODE_WEBSITE,
                            PICTURE,
                            WWW.EscapeURL(NAME),
                            WWW.EscapeURL(CAPTION),
                            WWW.EscapeURL(DESCRIPTION));

        Application.OpenURL("https://www.facebook.com/dialog/feed?" + FacebookDialogParams);
    }

    public void TwitterButtonPressed()
    {
        OpenParentalLock(OpenTwitterPage);
    }

    private static void OpenTwitterPage()
    {
        var webPlayerUrl = "http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(TWITTER_TEXT) +
            "&url=" + WWW.EscapeURL(BOX_ISLAND_HOUR_OF_CODE_WEBSITE) + "&related=examplestudio,puzzlegame&lang=" + WWW.EscapeURL("en");
        // On Android the web intent is opened directly. Other platforms first try the Twitter
        // app's URL scheme.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(webPlayerUrl);
        }
        else
        {
            // The level time is read before and after the app link opens. If one second or less
            // has passed, the web intent is opened as well.
            var time = Time.timeSinceLevelLoad;
            Application.OpenURL(string.Format("twitter://post?message={0}", TWITTER_TEXT));
            if (Time.timeSinceLevelLoad - time <= 1f)
            {
                Application.OpenURL(webPlayerUrl);
            }
        }
    }

    public void CertificateButtonPressed()
    {
        OpenParentalLock(() => Application.OpenURL("https://code.org/api/hour/finish"));
    }

    /// <summary>
    /// Each call replaces the lock button's callback, so only the most recently requested action
    /// runs on unlock. After that action runs, this window reopens.
    /// </summary>
    void OpenParentalLock(System.Action authenticatedCallback)
    {
        this.CloseWindow();
        ParentalLockWindow.OpenWindow();

        var parentalButton = ParentalLockWindow.GetComponentInChildren<ParentalLockButton>();
        parentalButton.OnUnlockCallback = () =>
        {
            authenticatedCallback();
            this.OpenWindow();
        };
    }
}
