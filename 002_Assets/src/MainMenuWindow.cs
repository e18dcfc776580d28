/*
 * Base behaviour for menu windows. Opening a window enables the blur and shows the blocker, and
 * closing does the reverse. Blur and Blocker are optional and are skipped when unset, but Window
 * must be assigned.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MainMenuWindow : MonoBehaviour
{
    public GameObject Window;

    public GameObject Blocker;

    public BlurOptimized Blur;

    public void CloseWindow()
    {
        if (Blur != null)
        {
            Blur.enabled = false;
        }
        if (Blocker != null)
        {
            Blocker.SetActive(false);
        }
        Window.SetActive(false);
    }

    public void OpenWindow()
    {
        if (Blur != null)
        {
            Blur.enabled = true;
        }
        if (Blocker != null)
        {
            Blocker.SetActive(true);
        }

        Window.SetActive(true);
    }
}
