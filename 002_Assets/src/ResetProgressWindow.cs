/// <summary>
/// Resetting clears the stored progress and closes the window, while cancelling closes it and
/// returns to the parents window.
/// </summary>
public class ResetProgressWindow : MainMenuWindow
{
    public MainMenuWindow ParentsWindow;

    public void ConfirmResetProgess()
    {
        PlayerStoredData.ResetPlayerProgression();
        CloseWindow();
    }

    public void CancelResetProgess()
    {
        CloseWindow();
        ParentsWindow.OpenWindow();
    }
}
