using System;
using UnityEngine;
using Alvedex;

/// <summary>
/// ToasterManager is a singleton that manages the toaster window(s).
/// There can only ever be one toaster window active on the screen at once.
/// </summary>
public class ToasterManager : MonoBehaviourSingleton<ToasterManager> {
    //
    // public
    //
    
    // callback(s).
    public event Action onShowToasterCallbacks;

    // game objects.
    public GameObject toasterPanel;

    public GameObject toasterWindowPrefab;

    //
    // private
    //

    // the instantiated toaster views.
    private ToasterWindow m_toasterWindow;

    //
    // mono behaviour
    //
    void Start() {
        if (toasterPanel == null) {
            Debug.LogWarning("toaster panel is null.");
            return;
        }

        if (toasterWindowPrefab == null) {
            Debug.LogWarning("toaster window prefab is null.");
            return;
        }

        // Only one window is ever created; later toasters reuse it, which is what keeps a single
        // toaster on screen.
        var toasterWindowGO = Instantiate(toasterWindowPrefab);
        
        m_toasterWindow = toasterWindowGO.GetComponent<ToasterWindow>();
        // Without the component the instance stays unattached and m_toasterWindow remains null, so
        // ShowToaster logs and does nothing.
        if (m_toasterWindow == null) {
            Debug.LogWarning("toaster window game object does not have a ToasterWindow component.");
            return;
        }
        
        UIUtil.AttachChild(toasterPanel, toasterWindowGO);
        
        // Hidden immediately so the panel starts empty until the first ShowToaster call.
        m_toasterWindow.InstantHide();
    }
    
    //
    // public
    //
    
    // toasters.
    public void ShowToaster(ToasterType type, string title, string description) {
        if (m_toasterWindow == null) {
            Debug.LogWarning("toaster window is null.");
            return;
        }

        m_toasterWindow.ShowToaster(type, title, description);
        
        // The sound and callbacks fire only after the window accepted the content, never when the
        // window is missing.
        AudioManager.instance.Play("toaster");

        if (onShowToasterCallbacks != null) {
            onShowToasterCallbacks();
        }
    }
}
