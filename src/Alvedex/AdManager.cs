using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
	/// <summary>
	/// Rewarded-video ads. Each ad watched adds AD_BONUS_DURATION seconds to a bonus window kept in
	/// server time; while it runs investments pay 2x (3x with a MultiplyAdInvestmentBonusEffect).
	/// At most MAX_STACKABLE_ADS ads' worth of bonus time can be banked.
	/// </summary>
	public class AdManager : MonoBehaviourSingleton<AdManager>
	{
		private const string TIMER_BONUS_EXPIRATION = "adBonusExpiration";
		private const int AD_BONUS_DURATION = 4 * 60 * 60;
		private const int MAX_STACKABLE_ADS = 3;
		private const string BONUS_EFFECT_TYPE = "GameplayStatMultiplierEffect";
		private const string BONUS_EFFECT_ID = "AdBonus";

		public bool initialized { get; private set; }

		public bool playingAd { get; private set; }

		private BaseEffect m_effect = null;

		public IEnumerator PreInitialize()
		{
			yield return null;
		}

		public IEnumerator Initialize()
		{
			if (!initialized)
			{
				initialized = true;
				ApplyEffects(false);
			}
			else
			{
				Debug.LogWarning(GetType().Name + " is already initialized.");
			}

			yield return null;
		}

		public IEnumerator Reset()
		{
			// The gameplay stats were rebuilt, so the bonus is applied again from scratch.
			RemoveEffects();
			initialized = false;
			yield return StartCoroutine(Initialize());
		}

		private void Update()
		{
			// The bonus effects follow the window: on while it runs, off once it has expired.
			if (initialized && GameManager.IsReady())
			{
				if (IsBonusActive())
				{
					ApplyEffects(false);
				}
				else
				{
					RemoveEffects();
				}
			}
		}

		/// <summary>
		/// Server time (Unix s) at which the bonus ends; 0 if no ad was ever watched.
		/// </summary>
		public int GetBonusExpirationTime()
		{
			return MonoBehaviourSingleton<UserManager>.instance.GetTimer(TIMER_BONUS_EXPIRATION, 0);
		}

		public int GetBonusTimeRemaining()
		{
			int expiration = GetBonusExpirationTime();
			return expiration > 0 ? TimeHelper.GetTimeRemainingUntilEvent(expiration) : 0;
		}

		public bool IsBonusActive()
		{
			return GetBonusTimeRemaining() > 0;
		}

		/// <summary>
		/// Ads that still fit in the bonus window; each started ad period still running counts as used.
		/// </summary>
		public int NumRemainingStackableAds()
		{
			int remaining = Math.Max(GetBonusTimeRemaining(), 0);
			int usedAds = (remaining + AD_BONUS_DURATION - 1) / AD_BONUS_DURATION;
			return Math.Max(MAX_STACKABLE_ADS - usedAds, 0);
		}

		public bool IsVideoAdAvailable()
		{
			return !playingAd && RewardedVideoAd.IsAvailable();
		}

		/// <summary>
		/// Shows a rewarded video; watched to the end, it extends the bonus by AD_BONUS_DURATION.
		/// onDone gets whether the bonus was granted.
		/// </summary>
		public void PlayVideoAd(Action<bool> onDone)
		{
			if (!IsVideoAdAvailable() || NumRemainingStackableAds() <= 0)
			{
				if (onDone != null)
				{
					onDone(false);
				}
				return;
			}

			playingAd = true;
			RewardedVideoAd.Show((bool completed) =>
			{
				playingAd = false;
				if (completed)
				{
					int start = Math.Max(GetBonusExpirationTime(), MonoBehaviourSingleton<TimeManager>.instance.serverTime);
					MonoBehaviourSingleton<UserManager>.instance.SetTimer(TIMER_BONUS_EXPIRATION, start + AD_BONUS_DURATION);
					ApplyEffects(false);
					MonoBehaviourSingleton<SessionManager>.instance.SaveUser();
				}

				if (onDone != null)
				{
					onDone(completed);
				}
			});
		}

		/// <summary>
		/// Turns the bonus effects on while the bonus runs, or regardless of it when force is set
		/// (IdleManager pays the offline time that was covered by an expired bonus this way).
		/// </summary>
		public void ApplyEffects(bool force)
		{
			if (m_effect == null && (force || IsBonusActive()))
			{
				m_effect = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffect(BONUS_EFFECT_TYPE, GetBonusEffectOptions(), BONUS_EFFECT_ID);
			}
		}

		public void RemoveEffects()
		{
			if (m_effect != null)
			{
				MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(m_effect);
				m_effect = null;
			}
		}

		/// <summary>
		/// Re-applies running bonus effects, e.g. after an item changed the multiplier.
		/// </summary>
		public void RefreshEffects()
		{
			if (m_effect != null)
			{
				RemoveEffects();
				ApplyEffects(true);
			}
		}

		private Dictionary<string, object> GetBonusEffectOptions()
		{
			var multiplyEffects = MonoBehaviourSingleton<EffectManager>.instance.GetEffectsByType("MultiplyAdInvestmentBonusEffect");
			// Every investment's payout grows by 100% (x2), or 200% (x3).
			int percent = (multiplyEffects != null && multiplyEffects.Count > 0) ? 200 : 100;
			return new Dictionary<string, object> { { "investment", "all" }, { "investmentStat", "bonus" }, { "percent", percent } };
		}
	}
}
