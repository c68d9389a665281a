/*
 * Polls key releases every frame and routes Escape and Menu to handlers; on Android the back
 * button arrives as Escape. Escape either closes the open dialog or asks to quit. It is ignored
 * during tutorial steps or before the game is ready.
 */
using Alvedex;
using UnityEngine;

public class KeyboardShortcuts : MonoBehaviour
{
    private void Update()
    {
        // Exceptions from the handlers are logged as warnings rather than left to surface as
        // errors.
        try
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                OnEscapeKeyUp();
            }
            if (Input.GetKeyUp(KeyCode.Menu))
            {
                OnMenuKeyUp();
            }
        }
        catch(System.Exception e)
        {
            Debug.LogWarning("Exception with KeyboardShortcuts. Usually not a big deal: " + e);
        }
    }

    private void OnEscapeKeyUp()
    {
        // Checks run in order: an active tutorial swallows the key, an open dialog is closed next,
        // and only with neither is the quit confirmation shown.
        if (GameManager.IsReady())
        {
            if (MonoBehaviourSingleton<FTUEManager>.instance.IsAnyFTUEActive())
            {
                // ignore during tutorial tips
            }
            else if (MonoBehaviourSingleton<DialogManager>.instance.HasActiveDialog())
            {
                MonoBehaviourSingleton<DialogManager>.instance.CloseActiveDialog();
            }
            else
            {
                var dialogOptions = new ConfirmDialog.Options()
                {
                    titleText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("ExitGame", "ConfirmTitle_"),
                    messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("ExitGame", "ConfirmMessage_"),
                    acceptButtonCallback = OnAcceptExitGame
                };
                DialogHelper.DisplayConfirm(dialogOptions);
            }
        }
    }

    private void OnAcceptExitGame()
    {
        Application.Quit();
    }

    private void OnMenuKeyUp()
    {
        if (GameManager.IsReady())
        {
        }
    }

    private void ToggleFPSCounter()
    {
        // Adds or removes FPSCounter on this object and stores the new state under FPS_COUNTER,
        // which LocalStorage.Set saves right away.
        var fpsCounter = GetComponent<FPSCounter>();
        if (fpsCounter == null)
        {
            gameObject.AddComponent<FPSCounter>();
            LocalStorage.Set(LocalStorageConstants.FPS_COUNTER, true);
        }
        else
        {
            Destroy(fpsCounter);
            LocalStorage.Set(LocalStorageConstants.FPS_COUNTER, false);
        }
    }
}
