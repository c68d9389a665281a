using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Shows one current dialog at a time inside the container. Dialogs pushed aside by StackDialog
/// wait in the stack, newest last. The backdrop panel is active while a dialog is shown.
/// </summary>
public class DialogManager : MonoBehaviourSingleton<DialogManager>
{
    // resources
    const string SCREEN_MOBILE = "Mobile";
    const string SCREEN_WEB = "Web";
    [SerializeField]
    GameObject m_dialogPanel;
    [SerializeField]
    GameObject m_dialogContainer;

    // state
    BaseDialog m_currentDialog;
    List<BaseDialog> m_dialogStack = new List<BaseDialog>();

    /// <summary>
    /// At startup the panel is hidden and any leftover dialogs are removed. Missing references are
    /// only logged.
    /// </summary>
    void Awake()
    {
        if (m_dialogPanel == null)
        {
            Debug.LogError("Dialog panel is null. DIALOGS WILL NOT WORK!", gameObject);
        }
        else
        {
            SetDialogPanelActive(false);
        }

        if (m_dialogContainer == null)
        {
            Debug.LogError("Dialog container is null. DIALOGS WILL NOT WORK!", gameObject);
        }
        else
        {
            ClearDialogStack();
        }
    }

    public bool HasActiveDialog()
    {
        return (m_currentDialog != null);
    }

    public void CloseActiveDialog()
    {
        if (m_currentDialog)
        {
            m_currentDialog.OnCloseButtonClick();
        }
    }

    /// <summary>
    /// Only the current dialog clears the reference and hides the panel. A stacked dialog closing
    /// leaves the current one untouched. Nothing is unstacked automatically.
    /// </summary>
    public void OnDialogClose(BaseDialog dialog)
    {
        if (m_currentDialog == dialog)
        {
            m_currentDialog = null;
            SetDialogPanelActive(false);
        }

        // detect quality settings
        QualitySettingsHelper.DetectQualitySettings();
    }

    // ~~~

    string GetScreenType()
    {
        if (UIManager.instance.uiType == UIType.Web)
        {
            return SCREEN_WEB;
        }
        return SCREEN_MOBILE;
    }

    /// <summary>
    /// Prefers a screen-specific prefab named "Type@Web" or "Type@Mobile" and falls back to the
    /// plain type name.
    /// </summary>
    GameObject GetDialog(string dialogType)
    {
        GameObject dialogPrefab = null;
        // try to grab platform specific prefab resource
        string typeKey = dialogType + "@" + GetScreenType();
        dialogPrefab = MonoBehaviourSingleton<UnityResourceManager>.instance.GetPrefabResource(typeKey, true);
        // fall back to default prefab resource
        if (dialogPrefab == null)
        {
            dialogPrefab = MonoBehaviourSingleton<UnityResourceManager>.instance.GetPrefabResource(dialogType);
        }
        return dialogPrefab;
    }

    public T DisplayDialog<T>() where T : BaseDialog
    {
        return (T)DisplayDialog(typeof(T));
    }

    /// <summary>
    /// Replaces the current dialog without stacking the previous one; use StackDialog to keep it.
    /// Returns null when the container, prefab or component is missing.
    /// </summary>
    public BaseDialog DisplayDialog(Type windowType)
    {
        BaseDialog dialog = null;

        if (m_dialogContainer != null)
        {
            SetDialogPanelActive(true);

            // get prefab resource
            string windowTypeStr = windowType.ToString();
            GameObject prefab = GetDialog(windowTypeStr);
            if (prefab != null)
            {
                // instantiate window in container, this will trigger Awake!
                GameObject go = UIUtil.AddChild(m_dialogContainer, prefab);
                GameObjectUtil.StripCloneFromGameObjectName(go);
                MonoBehaviourSingleton<AudioManager>.instance.Play("menu_open");

                // get window component
                if (go != null)
                {
                    // grab component off child behaviour, stupid MonoBehavior.GetComponent<> wasn't letting me override with generics from T baseclass
                    dialog = (BaseDialog)go.GetComponent(windowType);
                    if (dialog)
                    {
                        // store reference
                        m_currentDialog = dialog;

                        // create frame as child
                        if (dialog.framePrefab)
                        {
                            // The frame is added to the same container, and Populate then hands it
                            // the dialog content.
                            GameObject frameGO = UIUtil.AddChild(m_dialogContainer, dialog.framePrefab);
                            if (frameGO != null)
                            {
                                // attach the content to the frame, which will trigger awake
                                BaseDialogFrame frame = GameObjectUtil.GetComponent<BaseDialogFrame>(frameGO);
                                if (frame)
                                {
                                    frame.Populate(m_currentDialog);
                                }
                                else
                                {
                                    Debug.LogWarning("Dialog frame resource was loaded but does not have a component of sub-class " + nameof(BaseDialogFrame) + ".");
                                }
                            }
                        }

                        // limit the dialog width when the container is wider than allowed
                        if (Mathf.Approximately(dialog.maxWidth, 0f) == false)
                        {
                            RectTransform containerTransform = m_dialogContainer.GetComponent<RectTransform>();
                            if (containerTransform != null)
                            {
                                if (containerTransform.rect.width > dialog.maxWidth)
                                {
                                    LayoutElement layoutElement = GameObjectUtil.GetOrCreateComponent<LayoutElement>(dialog.dialogRoot);
                                    layoutElement.preferredWidth = dialog.maxWidth;
                                    ContentSizeFitter sizeFitter = GameObjectUtil.GetOrCreateComponent<ContentSizeFitter>(dialog.dialogRoot);
                                    sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                                }
                            }
                        }

                        // limit the dialog height when the container is taller than allowed
                        if (Mathf.Approximately(dialog.maxHeight, 0f) == false)
                        {
                            RectTransform containerTransform = m_dialogContainer.GetComponent<RectTransform>();
                            if (containerTransform != null)
                            {
                                if (containerTransform.rect.height > dialog.maxHeight)
                                {
                                    LayoutElement layoutElement = GameObjectUtil.GetOrCreateComponent<LayoutElement>(dialog.dialogRoot);
                                    layoutElement.preferredHeight = dialog.maxHeight;
                                    ContentSizeFitter sizeFitter = GameObjectUtil.GetOrCreateComponent<ContentSizeFitter>(dialog.dialogRoot);
                                    sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                                }
                            }
                        }

                        // populate the dialog by calling Show
                        dialog.Show();
                        dialog.SetTitleText(dialog.GetDefaultTitleText());
                    }
                    else
                    {
                        Debug.LogWarning("Dialog resource was loaded but does not have a " + windowType.ToString() + " component.");
                        Destroy(go);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Unable to load dialog resource: " + windowTypeStr);
            }
        }
        else
        {
            Debug.LogWarning("Dialog container is null.");
        }

        // a dialog that could not be shown leaves no backdrop without a dialog
        if (dialog == null && m_currentDialog == null)
        {
            SetDialogPanelActive(false);
        }

        // detect quality settings
        QualitySettingsHelper.DetectQualitySettings();

        return dialog;
    }

    public T StackDialog<T>(bool hideCurrentDialog = true) where T : BaseDialog
    {
        return (T)StackDialog(typeof(T), hideCurrentDialog);
    }

    /// <summary>
    /// Pushes the current dialog onto the stack before displaying the new one. With
    /// hideCurrentDialog false, the previous dialog stays visible underneath.
    /// </summary>
    public BaseDialog StackDialog(Type windowType, bool hideCurrentDialog = true)
    {
        BaseDialog dialog = null;

        // store current window if we had one
        bool stacked = (m_currentDialog != null);
        if (stacked)
        {
            m_dialogStack.Add(m_currentDialog);

            if (hideCurrentDialog == true)
            {
                m_currentDialog.Hide();
            }

            m_currentDialog = null;
        }

        // display new window; if it cannot be shown, the stored one comes back
        dialog = DisplayDialog(windowType);
        if (dialog == null && stacked)
        {
            UnstackDialog();
        }
        return dialog;
    }

    public void UnstackDialog(bool refreshDialog = false)
    {
        // Top of the stack, or -1 when it is empty, in which case nothing happens.
        int stackIndex = m_dialogStack != null && m_dialogStack.Count > 0 ? m_dialogStack.Count - 1 : -1;
        if (stackIndex >= 0)
        {
            // get the window
            BaseDialog dialog = m_dialogStack[stackIndex];

            // set as current window
            m_currentDialog = dialog;

            // remove it from the stack (must come before show for CurrentFavorModel to look up correct summary)
            m_dialogStack.RemoveAt(stackIndex);
            
            // show the window's content and frame
            dialog.Show(isUnstacking: true);
            // The panel is turned back on because closing the previous current dialog may have
            // hidden it.
            SetDialogPanelActive(true);

            // notify dialog back
            dialog.OnUnstack(refreshDialog);
        }
    }

    /// <summary>
    /// Destroys every stacked dialog except the given one, empties the stack and then removes all
    /// children of the container but the given dialog's root; the given dialog stays current if it was.
    /// </summary>
    public void ClearDialogStack(BaseDialog exception = null)
    {
        if (m_currentDialog != exception)
        {
            m_currentDialog = null;
        }
        if (m_dialogStack != null)
        {
            foreach (BaseDialog dialog in m_dialogStack)
            {
                if (dialog != exception)
                {
                    // destroy dialog go and all attached curency go's
                    try
                    {
                        // Entries whose dialog or root is already gone are skipped.
                        if (dialog != null && dialog.dialogRoot)
                        {
                            Destroy(dialog.gameObject);
                        }
                    }
                    catch (MissingReferenceException)
                    {
                        // this will happen when we pass in a dialog that is already destroyed
                    }
                }
            }

            m_dialogStack.Clear();
        }

        // clear all UI prefabs from panel; the kept dialog's root is set aside meanwhile
        Transform keptRoot = exception != null ? exception.dialogRoot.transform : null;
        if (keptRoot != null)
        {
            keptRoot.SetParent(null, false);
        }
        GameObjectUtil.DestroyChildren(m_dialogContainer);
        if (keptRoot != null)
        {
            keptRoot.SetParent(m_dialogContainer.transform, false);
        }
    }

    /// <summary>
    /// A backdrop click closes the current dialog through its own close handler.
    /// </summary>
    public void OnDialogPanelClick()
    {
        CloseActiveDialog();
    }

    void SetDialogPanelActive(bool value)
    {
        if (m_dialogPanel)
        {
            m_dialogPanel.SetActive(value);
        }
    }
}
