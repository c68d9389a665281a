/*
 * Runs the dialog that shows retirement (prestige) progress, a cloud-save button with its
 * last-save time, and platform account buttons. Awake sets button visibility once, from the
 * platform and development mode, and blanks the labels. Update then polls, refreshing the
 * cloud-save and game-time labels, and separately the retirement texts, each at most once per
 * interval of real time. The saving flag links OnCloudSaveButtonClick to OnUserSaved: it is set
 * when a save starts and cleared by the save callback, and RefreshCloudSaveButton reads it to keep
 * the button disabled meanwhile. The retire and reset buttons open confirm dialogs, and the
 * callbacks of those dialogs do the real work.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Alvedex;

public class MoreDialog : BaseDialog
{
	/// <summary>
	/// Seconds of real time between cloud-save and game-time refreshes in Update;
	/// RETIREMENT_UPDATE_INTERVAL plays the same role for the retirement texts.
	/// </summary>
	const float CLOUD_SAVE_UPDATE_INTERVAL = 1.0f;
	const float RETIREMENT_UPDATE_INTERVAL = 1.0f;

	[SerializeField]
	Text m_prestigeCount = null;
	[SerializeField]
	Text m_prestigeBonus = null;
	[SerializeField]
	Text m_retireBonus = null;
	[SerializeField]
	Button m_retireButton = null;

    [SerializeField]
    Button m_cloudSaveButton = null;
    [SerializeField]
    Text m_cloudSaveText = null;

	[SerializeField]
	Button m_kongregateButton = null;

    [SerializeField]
    Button m_gameStatsButton = null;
    [SerializeField]
    Text m_gameTimeText = null;

	[SerializeField]
	Button m_resetGameButton = null;

	[SerializeField]
	Button m_gameCenterButton = null;
	[SerializeField]
	Image m_gameCenterIcon = null;
	[SerializeField]
	Sprite m_googlePlayGamesIcon = null;

    /// <summary>
    /// Real-time stamp of the last cloud-save refresh. It starts at 0, so the first ready frame
    /// after the first second of runtime refreshes at once.
    /// </summary>
    public float lastCloudSaveUpdateTime
    {
        get;
        private set;
    }

    public float lastRetirementUpdateTime
    {
        get;
        private set;
    }

    /// <summary>
    /// True from a started cloud save until OnUserSaved runs. While true, further save clicks are
    /// ignored and the button stays disabled.
    /// </summary>
    public bool saving
    {
        get;
        private set;
    }

    /// <summary>
    /// Clears the labels so no placeholder text shows before the first timed refresh, and fixes
    /// which buttons are visible.
    /// </summary>
    protected override void Awake()
	{
		base.Awake();

		if (m_prestigeCount != null)
		{
			m_prestigeCount.text = String.Empty;
		}

		if (m_prestigeBonus != null)
		{
			m_prestigeBonus.text = String.Empty;
		}

		if (m_retireBonus != null)
		{
			m_retireBonus.text = String.Empty;
		}

        if (m_kongregateButton != null)
        {
            // m_kongregateButton is hidden on web builds and shown on all other builds.
            if (PlatformUtil.isWeb)
            {
                m_kongregateButton.gameObject.SetActive(false);
            }
            else
            {
                m_kongregateButton.gameObject.SetActive(true);
            }
        }

        if (m_cloudSaveText != null)
        {
            m_cloudSaveText.text = String.Empty;
        }

        if (m_gameStatsButton != null)
        {
            // RefreshGameStatsButton checks activeInHierarchy, so hiding this button outside
            // development mode also stops its label updates.
            m_gameStatsButton.gameObject.SetActive(EnvironmentManager.instance.developmentMode);
        }

        if (m_resetGameButton != null)
        {
            m_resetGameButton.gameObject.SetActive(EnvironmentManager.instance.developmentMode);
        }

		if (PlatformUtil.isAndroid || PlatformUtil.isIPhone)
		{
			// On iPhone a connected account hides the button. On Android only the icon is swapped
			// to m_googlePlayGamesIcon, and the button keeps its scene state.
			bool isGameCenterConnected = PlatformBindings.IsUserGCConnected();
			bool isAndroid = false;

			if (PlatformUtil.isAndroid)
			{
				isAndroid = true;
				m_gameCenterIcon.sprite = m_googlePlayGamesIcon;
			}

			if(!isAndroid && isGameCenterConnected)
			{
				m_gameCenterButton.gameObject.SetActive(false);
			}
		}
		else
		{
			// On every other platform the account button is hidden.
			if (m_gameCenterButton != null)
			{
				m_gameCenterButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Time.realtimeSinceStartup ignores time scale, so both one-second throttles keep running even
	/// when game time is scaled or paused.
	/// </summary>
	void Update()
	{
        if (GameManager.IsReady())
        {
            float now = Time.realtimeSinceStartup;    
            if (now > lastCloudSaveUpdateTime + CLOUD_SAVE_UPDATE_INTERVAL)
            {
                RefreshCloudSaveButton();
                RefreshGameStatsButton();
                lastCloudSaveUpdateTime = now;
            }
            if (now > lastRetirementUpdateTime + RETIREMENT_UPDATE_INTERVAL)
            {
                RefreshRetirementContainer();
                lastRetirementUpdateTime = now;
            }
        }
	}

	/// <summary>
	/// Re-reads current and banked prestige on each call, and sets the three retirement labels and
	/// the retire button from them.
	/// </summary>
	void RefreshRetirementContainer()
	{
		BigInteger prestigeBonusPercent = GameplayStatManager.instance.GetGameplayStatValue("investment_bonus_from_prestige_percent");
		BigInteger prestige = ResourceManager.instance.GetResource("Prestige");
		// Multiplying before the integer division keeps precision. With prestige 3, a percent stat
		// of 7 and a denominator of 1000, the bonus is 3*7*100/1000 = 2100/1000 = 2, with the
		// fraction truncated.
		BigInteger prestigeBonus = prestige * prestigeBonusPercent * 100 / GameManager.GetDefaultGameStatDenominator();
		BigInteger prestigeInBank = RetirementManager.instance.GetPrestigeInBank();
		BigInteger bankedPrestigeBonus = prestigeInBank * prestigeBonusPercent * 100 / GameManager.GetDefaultGameStatDenominator();
		bool canEnable = true;
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		// Retirement is disabled only while current prestige is zero and the bank is below the
		// minimum. Any nonzero current prestige enables it.
		if (prestige == 0 && prestigeInBank < RetirementManager.instance.GetPrestigeRedDotMinium())
		{
			canEnable = false;
		}

		if (m_prestigeCount != null)
		{
			// One dictionary is shared by all labels, so it is cleared before each GetText call;
			// otherwise keys from the previous label would carry over.
			parameters.Clear();
			parameters.Add("prestige", BigIntegerUtil.Abbreviate(prestige, 3, true));
			m_prestigeCount.text = LocalizationManager.instance.GetText("PrestigeCount", parameters).ToUpper();
		}

		if (m_prestigeBonus != null)
		{
			parameters.Clear();
			parameters.Add("bonus", BigIntegerUtil.Abbreviate(prestigeBonus, 3, true));
			m_prestigeBonus.text = LocalizationManager.instance.GetText("PrestigeBonus", parameters).ToUpper();
		}

		if (m_retireBonus != null)
		{
			parameters.Clear();
			
			if (canEnable)
			{
				parameters.Add("prestige", BigIntegerUtil.Abbreviate(prestigeInBank, 3, true));
				parameters.Add("bonus", BigIntegerUtil.Abbreviate(bankedPrestigeBonus, 3, true));
				parameters.Add("points", EndorsementManager.instance.potentialPoints.ToString());
				m_retireBonus.text = LocalizationManager.instance.GetText("RetireBonus", parameters);
			}
			else
			{
				// With nothing banked, the label shows progress toward the first prestige point.
				// Otherwise it shows how much more must be banked.
				if (prestigeInBank.IsZero)
				{
					BigInteger progressLeft = RetirementManager.instance.GetProgressToFirstPrestige();
					BigInteger required = RetirementManager.instance.GetPrestigeRedDotMinium();
					parameters.Add("progressLeft", BigIntegerUtil.Abbreviate(progressLeft, 3, true));
					parameters.Add("required", BigIntegerUtil.Abbreviate(required, 3, true));
					m_retireBonus.text = LocalizationManager.instance.GetText("PrestigeFirstFollower", parameters);
				}
				else
				{
					// Remaining amount. For example, a minimum of 10 with 4 banked gives 6; it is
					// positive here because canEnable is false only when the bank is below the
					// minimum.
					BigInteger required = RetirementManager.instance.GetPrestigeRedDotMinium() - prestigeInBank;
					parameters.Add("progress", BigIntegerUtil.Abbreviate(prestigeInBank, 3, true));
					parameters.Add("required", BigIntegerUtil.Abbreviate(required, 3, true));
					m_retireBonus.text = LocalizationManager.instance.GetText("PrestigeFirstRetirement", parameters);
				}
			}
		}

		if (m_retireButton != null)
		{
			m_retireButton.interactable = canEnable;
		}
	}

	/// <summary>
	/// Stacks the help dialog above this one, opened on the retirement topic.
	/// </summary>
	public void OnRetireInfo()
	{
		GameHelpDialog dialog = DialogManager.instance.StackDialog<GameHelpDialog>(true);
		dialog.Populate("retirement", false);
	}

    /// <summary>
    /// Sets the cloud-save button and label from the login state, the saving flag and the time
    /// since the last save.
    /// </summary>
    void RefreshCloudSaveButton()
    {
        if(PlayFabManager.instance.IsClientLoggedIn())
        {
            if(saving)
            {
                if(m_cloudSaveButton != null)
                {
                    m_cloudSaveButton.interactable = false;
                }

                if(m_cloudSaveText != null)
                {
                    m_cloudSaveText.text =  LocalizationManager.instance.GetText("CloudSaveButton_Saving");
                }
            }
            else
            {
                // The cooldown and the label use the same elapsed time. At 7.6 seconds the button
                // stays disabled (7.6 < 10), and the label formats (int)7.6 = 7 seconds.
                float secsSinceLastUpdate = SessionManager.instance.GetTimeSinceLastSave();
                if (m_cloudSaveButton != null)
                {
					const int COOLDOWN_IN_SECONDS = 10;
                    m_cloudSaveButton.interactable = (secsSinceLastUpdate >= COOLDOWN_IN_SECONDS);
                }

                if (m_cloudSaveText != null)
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>()
                    {
                        { "time", TimeUtil.FormatTime(((int)secsSinceLastUpdate), 2, true) }
                    };
                    m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_LastSave", parameters);
                }
            }
        }
        else
        {
            // Without a logged-in client, the button is disabled and the label shows the
            // not-logged-in text.
            if (m_cloudSaveButton != null)
            {
                m_cloudSaveButton.interactable = false;
            }
            if (m_cloudSaveText != null)
            {
                m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_NotLoggedIn");
            }
        }
    }

    /// <summary>
    /// Shows the saved game_time stat, only while the development-only stats button is visible.
    /// </summary>
    void RefreshGameStatsButton()
    {
        if (m_gameStatsButton != null && m_gameStatsButton.gameObject.activeInHierarchy)
        {
            BigInteger gameTimeSeconds = UserManager.instance.GetSavedStatGameValue("game_time");
            if (m_gameTimeText != null && gameTimeSeconds != null)
            {
                int gameSeconds = BigInteger.ToInt32(gameTimeSeconds);
                m_gameTimeText.text = "Game Time:\n" + TimeUtil.FormatTime(gameSeconds, 3, true);
            }
        }
    }

    /// <summary>
    /// Clicks during a save do nothing. A save needs PlayFabManager to be both initialized and
    /// logged in; otherwise an alert is shown.
    /// </summary>
    public void OnCloudSaveButtonClick()
    {
        if(!saving)
        {
            if (PlayFabManager.instance.initialized && PlayFabManager.instance.IsClientLoggedIn())
            {
                // The button and label change at once instead of waiting up to a second for the
                // next timed refresh.
                saving = true;

                if (m_cloudSaveButton != null)
                {
                    m_cloudSaveButton.interactable = false;
                }

                if (m_cloudSaveText != null)
                {
                    m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_Saving");
                }
                // OnUserSaved is the completion callback and the only place in this class that
                // clears saving.
                SessionManager.instance.SaveUserImmediately(OnUserSaved, false);
            }
            else
            {
                string messageKey = "CloudSave_NotLoggedIn";
                DialogHelper.DisplayAlert(messageKey);
            }
        }
    }

    void OnUserSaved()
    {
        saving = false;
    }

    /// <summary>
    /// Shows a confirm dialog whose two buttons retire in different ways; both report the banked
    /// prestige to AchievementManager first.
    /// </summary>
    public void OnRetireButtonClick()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>()
		{
			{ "prestige", BigIntegerUtil.Abbreviate(RetirementManager.instance.GetPrestigeInBank(), 3, true) }
		};
		string message = LocalizationManager.instance.GetPrefixedText("Retire", "ConfirmMessage_", parameters);

		DialogHelper.DisplayFancyConfirm
		(
			new ConfirmDialog.Options
			{
				messageText = message,
				acceptButtonCallback = () =>
				{
					// Accept path: claims the banked prestige through the BankedPrestige shop
					// item.
					AchievementManager.instance.NotifyRetirement(RetirementManager.instance.GetPrestigeInBank());

					// Retire and claim banked prestige immediately
					ShopManager.instance.PurchaseShopItem(ShopManager.instance.GetShopItemConfig("BankedPrestige"), null);
				},
				acceptButtonBackgroundSprite = SpriteManager.instance.GetSprite("ButtonOrange01"),
				acceptButtonText = LocalizationManager.instance.GetText("ConfirmButton_Claim"),
				cancelButtonCallback = () =>
				{
					// Cancel path, labelled by ConfirmButton_Reset: calls
					// DisableAllSelectableComponents, reads the bank for achievements before
					// RetirementManager.Retire runs, then plays the sound.
					DisableAllSelectableComponents(true, true);
					AchievementManager.instance.NotifyRetirement(RetirementManager.instance.GetPrestigeInBank());
					RetirementManager.instance.Retire();
					AudioManager.instance.Play("elected", false);
				},
				cancelButtonBackgroundSprite = SpriteManager.instance.GetSprite("ButtonGreen01"),
				cancelButtonText = LocalizationManager.instance.GetText("ConfirmButton_Reset"),
			},
			UncleSamState.Neutral_Idle);

        // Runs as soon as the confirm dialog is shown, not after either choice.
        FTUEManager.instance.TryTriggerRetirementFTUE();
    }

    /// <summary>
    /// The reset happens only on accept, with DisableAllSelectableComponents called before
    /// SessionManager.ResetUser.
    /// </summary>
    public void OnResetButtonClick()
	{
		DialogHelper.DisplayConfirm
		(
			new ConfirmDialog.Options
			{
				titleText = LocalizationManager.instance.GetText("ResetGame"),
				messageText = LocalizationManager.instance.GetText("ResetGameConfirmation"),
				acceptButtonCallback = () =>
				{
					DisableAllSelectableComponents(true, true);
					SessionManager.instance.ResetUser();
				}
			}
		);
	}

	/// <summary>
	/// The registration box appears only when TryTriggerKongregateFTUE returns false.
	/// </summary>
	public void OnKongregateButtonClick()
	{
		if (!FTUEManager.instance.TryTriggerKongregateFTUE())
		{
			KongregateManager.instance.ShowRegistrationBox();
		}
	}

	/// <summary>
	/// Signs out when connected and presents the login otherwise. On iPhone the button is hidden
	/// afterwards in both cases.
	/// </summary>
	public void OnGameCenterButtonClick()
	{
		bool isGameCenterAccountAuthorized = PlatformBindings.IsUserGCConnected();

		if (isGameCenterAccountAuthorized == true)
		{
			PlatformBindings.SignOutOfGameCenter();
		}
		else if (isGameCenterAccountAuthorized == false)
		{
			PlatformBindings.PresentGameCenterLogin();
		}

		if(PlatformUtil.isIPhone)
		{
			m_gameCenterButton.gameObject.SetActive(false);
		}
	}
}
