/*
 * Settings dialog for number notation and for muting music and sound, with a line showing the
 * player's PlayFab id. Refresh only copies the three settings-manager flags into their icons. Each
 * toggle handler flips a flag, applies its side effect, then calls Refresh. The id line is built
 * once in Start and does not update while the dialog stays open.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameSettingsDialog : BaseDialog
{
    [SerializeField]
    private Image m_scientificNotationIcon;
    [SerializeField]
    private Sprite m_scientificNotationChecked;
    [SerializeField]
    private Sprite m_scientificNotationUnchecked;

    [SerializeField]
    private Image m_bgmIcon;
    [SerializeField]
    private Sprite m_bgmOn;
    [SerializeField]
    private Sprite m_bgmOff;
    [SerializeField]
    private Image m_sfxIcon;
    [SerializeField]
    private Sprite m_sfxOn;
    [SerializeField]
    private Sprite m_sfxOff;

    /// <summary>
    /// Optional. When it is unassigned, the id lookup is skipped.
    /// </summary>
    [SerializeField]
    private Text m_playFabInfo;

    // ================================================================================
    // EVENTS
    // ================================================================================

    protected override void Start()
    {
        base.Start();

        Refresh();

        if (m_playFabInfo)
        {
            string id = MonoBehaviourSingleton<PlayFabManager>.instance.playFabId;
            // Login state is checked first, so whenever the client is logged out, a stored id is
            // replaced by the not-logged-in text. The empty-id text appears only when the client
            // is logged in.
            if (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
            {
                id = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("PlayFabNotLoggedIn");
            } else if (string.IsNullOrEmpty(id))
            {
                id = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("PlayFabIdIsEmpty");
            }

            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements.Add("id", id);
            m_playFabInfo.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("PlayFabInfo", replacements);
        }
    }

    // ================================================================================
    // UI
    // ================================================================================

    private void Refresh()
    {
        if (m_scientificNotationIcon)
        {
            // The checked sprite means scientific notation is on.
            m_scientificNotationIcon.sprite = MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation ? m_scientificNotationChecked : m_scientificNotationUnchecked;
        }

        if (m_bgmIcon)
        {
            // The Off sprite is shown when muted, that is, when the flag is true.
            m_bgmIcon.sprite = MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM ? m_bgmOff : m_bgmOn;
        }

        if (m_sfxIcon)
        {
            m_sfxIcon.sprite = MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX ? m_sfxOff : m_sfxOn;
        }
    }

    // ================================================================================
    // CALLBACKS
    // ================================================================================

    public void OnScientificNotationToggle()
    {
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation = !MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation;
        Refresh();

        // Finds only active UpgradeGridItem objects in the loaded scenes, so inactive ones are not
        // told about the change.
        UpgradeGridItem[] items = GameObject.FindObjectsOfType<UpgradeGridItem>();
        if (items != null)
        {
            foreach (UpgradeGridItem item in items)
            {
                item.OnScientificNotationChanged();
            }
        }
    }

    public void OnMuteBGMToggle()
    {
        // The new value is computed once and used for both the audio manager and the stored
        // setting, which keeps the two in step.
        bool mute = !MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM;
        MonoBehaviourSingleton<AudioManager>.instance.MuteBGM(mute);
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM = mute;
        Refresh();
    }

    public void OnMuteSFXToggle()
    {
        bool mute = !MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX;
        MonoBehaviourSingleton<AudioManager>.instance.MuteSFX(mute);
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX = mute;
        Refresh();
    }
}
