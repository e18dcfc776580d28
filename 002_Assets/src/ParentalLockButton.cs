/*
 * Unlocks when the button is held down for LockTime seconds. Releasing the button or moving the
 * pointer off it cancels the wait. On unlock it plays a sound, closes its window, opens the
 * optional parents window, runs any set callback and turns off the glow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParentalLockButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    private const float LockTime = 2.5f;

    public MainMenuWindow Window;

    public MainMenuWindow ParentsWindow;

    public AudioSource UnlockSound;

    public Image Glow;

    public System.Action OnUnlockCallback { get; set; }

    public void OnPointerDown(PointerEventData eventData)
    {
        StartCoroutine(Utils.Wait(LockTime, () =>
            {
                UnlockSound.Play();
                this.Window.CloseWindow();
                if (this.ParentsWindow)
                {
                    this.ParentsWindow.OpenWindow();
                }
                if (OnUnlockCallback != null)
                { 
                    OnUnlockCallback();
                }

                Glow.enabled = false;
            }));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Stopping every coroutine on this component cancels the pending unlock wait.
        StopAllCoroutines();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
    }
}
