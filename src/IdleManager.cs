using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

// Handles logic for the game's idle loop.
public class IdleManager : MonoBehaviourSingleton<IdleManager>
{
#region Properties

	// Whether the manager has initialized.
	public bool initialized { get; private set; }

	// Whether idle processing is paused.
	public bool paused { get; private set; }
	
	// ------------------------------------------------------
	// Offline Bonus Settings
	// ------------------------------------------------------

	// Maximum duration eligible for the offline bonus, in seconds.
	private const int MAX_OFFLINE_BONUS_DURATION = 604800; // 1 week

	// How long does the player need to be offline for us to show them a popup
	// Any less than this much downtime and we will just silently give them the offline bonus
	public int offlineDialogCooldown { get; private set; }

#endregion

#region Delegates/Events

	// Called when points are acquired via the stafferBonus stat.
	public delegate void OnStaffersClick(BigInteger pointsDelta);

#endregion

#region Member Variables

	// Called when points are acquired via the stafferBonus stat.
	public event OnStaffersClick onStaffersClickCallbacks;

	// The investment type name suffixes used when performing idle bonus calculations.
	private static List<string> IDLE_INVESTMENT_STAT_SUFFIXES = new List<string>() { "_from_investments" };

	// The staffer bonus type name suffixes used when performing idle bonus calculations.
	private static List<string> IDLE_STAFFER_STAT_SUFFIXES = new List<string>() { "_from_staffers" };

	// Realtime since startup at which idle processing last ran.
	public float lastIdleProcessTime { get; private set; }

	// Whether idle processing should occur after the next update cycle.
	public bool processOfflineNextUpdate { get; private set; }

#endregion

#region Coroutines

	// Initializes variables.
	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			GameConfig gameConfig = GameManager.GetConfig();
			if (gameConfig != null)
			{
				offlineDialogCooldown = gameConfig.offlineDialogCooldown;
			}
			else
			{
				Debug.LogWarning("Game config is not set.");
			}

			processOfflineNextUpdate = true;
			lastIdleProcessTime = Time.realtimeSinceStartup;

			initialized = true;

			yield return null;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}

	// Completely resets the manager to the initial stage.
	public IEnumerator Reset()
	{
		initialized = false;
		paused = false;

		processOfflineNextUpdate = false;
		lastIdleProcessTime = 0.0f;

		yield return StartCoroutine(Initialize());
	}

#endregion

#region Public Functions

	// Called every frame.
	void Update()
	{
		if (initialized && !paused && GameManager.IsReady())
		{
			if (processOfflineNextUpdate)
			{
				// Don't actually do the offline bonus until they've completened FTUE
				// Otherwise they will have retained points that they can spend during FTUE
				if (!FTUEManager.instance.isBasicFTUEFinished)
				{
					// Until the basic FTUE is finished, offline time is thrown away by moving
					// "lastIdle" forward to now, so nothing builds up to be paid out during the
					// tutorial.
					int serverTime = TimeManager.instance.serverTime;
					UserManager.instance.SetTimer("lastIdle", serverTime);
				}
				else
				{
					// The offline payout is saved straight away, so an app kill soon after resume
					// cannot pay the same offline period again.
					ProcessOffline();
					SessionManager.instance.SaveUserImmediately();
				}
				
				// Whichever branch ran, the flag is cleared and the realtime clock is reset, so
				// the next frame starts normal idle ticks from this moment.
				processOfflineNextUpdate = false;
				lastIdleProcessTime = Time.realtimeSinceStartup;
			}
			else
			{
				// Investments are paid per frame from realtime since startup, but staffers are
				// paid only in whole server seconds since "lastIdle", so staffer income comes in
				// one-second steps.
				ProcessIdle();
			}
		}
	}

	// Processes idle calculations.
	private void ProcessIdle()
	{
		// Calculate how much time has elapsed since the last calculation.
		float elapsedRealtimeSeconds = Time.realtimeSinceStartup - lastIdleProcessTime;

		// Grab the money made from investments.
		List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();
		// A negative or zero elapsed time, which happens just after Reset sets the time to 0 and
		// Initialize sets it again, pays nothing from investments.
		if ((investmentNames != null) && (elapsedRealtimeSeconds > 0.0f))
		{
			foreach (string investmentName in investmentNames)
			{
				string statName = StatUtil.GetInvestmentBonusStatName(investmentName);

				InvestmentBonusStat stat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentBonusStat;
				if (stat != null)
				{
					stat.ApplyInvestmentBonus(elapsedRealtimeSeconds, IDLE_INVESTMENT_STAT_SUFFIXES);
				}
			}
		}

		// The realtime mark is moved even when no investment names were returned, so that time is
		// never paid out later.
		lastIdleProcessTime = Time.realtimeSinceStartup;

		// Get the current timestamp.
		int serverTimestamp = TimeManager.instance.serverTime;
		// A server time of 0 or less means the clock is not synced; staffer pay and game_time both
		// wait until it is, and the "lastIdle" gap then covers the whole wait.
		if (serverTimestamp > 0)
		{
			// Note: We don't know what the last time was in the real time since startup frame of reference, so we
			// need to use saved time values instead.

			// Get the lastIdle time.
			int lastIdle = UserManager.instance.GetTimer("lastIdle", serverTimestamp);

			// Calculate the time difference between now and last idle time.
			int chunkDuration = serverTimestamp - lastIdle;
			// A gap under one second changes nothing, and "lastIdle" is left alone so the
			// part-second carries over into the next frame.
			if (chunkDuration > 0)
			{
				// Grab the money made from staffers.
				StafferBonusStat stat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;
				if (stat != null)
				{
					BigInteger pointsDelta = stat.ApplyStafferBonus(chunkDuration, IDLE_STAFFER_STAT_SUFFIXES);
					
					// Hook to trigger Numbers on Staffers Hiring
					if (onStaffersClickCallbacks != null)
					{
						// The callback gets only the staffer delta, not investment income, so
						// anything it shows is staffer earnings alone.
						onStaffersClickCallbacks(pointsDelta);
					}
				}

				// Save the timestamp .
				UserManager.instance.SetTimer("lastIdle", serverTimestamp);
				// game_time goes up by the full staffer gap, which is the same seconds that were
				// just paid out.
				UserManager.instance.ModifySavedStat("game_time", chunkDuration);
			}
		}
	}

	// Processes offline calculations.
	private void ProcessOffline()
	{
		// Get the current time from the server's POV
		int serverTimestamp = TimeManager.instance.serverTime;

		// Time must be reliably synced with the server to calculate the offline bonus
		if (serverTimestamp > 0)
		{
			// Get the lastIdle time (it's in seconds from current unix time)
			int lastIdle = UserManager.instance.GetTimer("lastIdle", serverTimestamp);

			// Calculate the time difference in seconds between now and last idle time.
			// We use client and server time straight up since the user could be gone for quite awhile
			// e.g. if he plays his phone over a flight
			int duration = serverTimestamp - lastIdle;
			// With a duration of zero or less (a clock moved back) nothing is paid, yet "lastIdle"
			// and game_time below are still updated using that same duration.
			if (duration > 0)
			{
				BigInteger totalPointsDelta = new BigInteger();

				// Cap the playtime bonus so that they can't exploit their training for too large of a bonus
				int chunkDuration = Mathf.Min(duration, MAX_OFFLINE_BONUS_DURATION);

				// Determine if the player has been under the influence of ads
				if (!AdManager.instance.IsBonusActive())
				{
					// If so, we use a 2x multiplier for the portion of the offline bonus that the player was under the influence of Ads
					int adBonusExpirationTimestamp = AdManager.instance.GetBonusExpirationTime();
					// The doubled part runs from "lastIdle" to the bonus expiry, capped by the
					// already-capped chunk. For example, a 10,000 s absence with expiry 3,000 s
					// after lastIdle pays 3,000 s with ad effects and 7,000 s without.
					if (adBonusExpirationTimestamp > 0 && adBonusExpirationTimestamp > lastIdle)
					{
						//If someone died from ads more than MAX_OFFLINE_BONUS_DURATION, the ad freindly chunk would overwrite the MAX time
						int adChunkDuration = adBonusExpirationTimestamp - lastIdle;
						adChunkDuration = Mathf.Min(adChunkDuration, chunkDuration);
						
						// Ad effects are on only for the ads chunk; RemoveEffects must run before
						// the default chunk, or that chunk would be boosted too.
						AdManager.instance.ApplyEffects(true);
						totalPointsDelta += ProcessOfflineChunk("Offline - Ads", adChunkDuration);
						AdManager.instance.RemoveEffects();

						//Subtract the amount already granted from the total
						chunkDuration -= adChunkDuration;
					}
				}

				// If there's any time outside of the range given to them by Ads, then grant that as well
				if (chunkDuration > 0)
				{
					//Give the rest of the proccesing as its own chunk to make the debug clearer
					totalPointsDelta += ProcessOfflineChunk("Offline - Default", chunkDuration);
				}

				//If we got some points && the duration was long enough, Open the Dialog about it
				if (!totalPointsDelta.IsZero && duration >= offlineDialogCooldown)
				{
					//Never show an in-session toast, session just started so...that would be odd
					Dictionary<string, string> localizationParams = new Dictionary<string, string>();
					localizationParams.Add("duration", TimeUtil.FormatTime(duration));
					localizationParams.Add("points", BigIntegerUtil.Abbreviate(totalPointsDelta));
					string text = LocalizationManager.instance.GetText("welcome_back", localizationParams);

					//Create dialog
					var dialog = DialogManager.instance.StackDialog<AnnouncementDialog>();
					// This dialog is stacked; it does not replace whatever dialog is already open.
					dialog.Populate(UncleSamState.CTA_Idle, text, false, false, null, true);
				}
			}
		
			// Save that they've today's offline period had been processed
			UserManager.instance.SetTimer("lastIdle", serverTimestamp);
			// The uncapped duration goes into game_time, so time over the one-week payout cap
			// still counts as played.
			UserManager.instance.ModifySavedStat("game_time", duration);
		}
	}

	// Processes offline calculations for a single chunk of time.
	private BigInteger ProcessOfflineChunk(string chunkId, int chunkDuration)
	{
		BigInteger totalPointsDelta = new BigInteger();

		if (chunkDuration > 0)
		{
			// Grab the money made from investments.
			List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();
			if (investmentNames != null)
			{
				foreach (string investmentName in investmentNames)
				{
					string statName = StatUtil.GetInvestmentBonusStatName(investmentName);

					InvestmentBonusStat stat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentBonusStat;
					if (stat != null)
					{
						BigInteger pointsDelta = stat.ApplyInvestmentBonus(chunkDuration, IDLE_INVESTMENT_STAT_SUFFIXES);
						if (pointsDelta != null)
						{
							totalPointsDelta += pointsDelta;
						}
					}
				}
			}

			// Grab the money made from staffers.
			StafferBonusStat stafferStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;
			if (stafferStat != null)
			{
				BigInteger pointsDelta = stafferStat.ApplyStafferBonus(chunkDuration, IDLE_STAFFER_STAT_SUFFIXES);
				if (pointsDelta != null)
				{
					totalPointsDelta += pointsDelta;
				}
			}
		}

		return totalPointsDelta;
	}

	// Returns the amount of points that would be earned for a time warp of the specified duration.
	public BigInteger CalculateTimeWarpPoints(int timeWarpDuration)
	{
		BigInteger totalPointsDelta = new BigInteger();

		if (timeWarpDuration > 0)
		{
			// Grab the money made from investments.
			List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();
			if (investmentNames != null)
			{
				foreach (string investmentName in investmentNames)
				{
					string investmentBonusStatName = StatUtil.GetInvestmentBonusStatName(investmentName);

					InvestmentBonusStat stat = GameplayStatManager.instance.GetGameplayStat(investmentBonusStatName) as InvestmentBonusStat;
					if (stat != null)
					{
						BigInteger pointsDelta = stat.CalculateInvestmentBonus(timeWarpDuration);
						if (pointsDelta != null)
						{
							totalPointsDelta += pointsDelta;
						}
					}
				}
			}

			// Grab the money made from staffers.
			StafferBonusStat stafferStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;
			if (stafferStat != null)
			{
				BigInteger pointsDelta = stafferStat.CalculateStafferBonus(timeWarpDuration);
				if (pointsDelta != null)
				{
					totalPointsDelta += pointsDelta;
				}
			}
		}

		return totalPointsDelta;
	}

	// Awards offline time to the player.
	public void ProcessTimeWarp(int timeWarpDuration)
	{
		if (timeWarpDuration > 0)
		{
			BigInteger totalPointsDelta = new BigInteger();

			// Grab the money made from investments.
			List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();
			if (investmentNames != null)
			{
				foreach (string investmentName in investmentNames)
				{
					string investmentBonusStatName = StatUtil.GetInvestmentBonusStatName(investmentName);

					InvestmentBonusStat stat = GameplayStatManager.instance.GetGameplayStat(investmentBonusStatName) as InvestmentBonusStat;
					if (stat != null)
					{
						BigInteger pointsDelta = stat.ApplyInvestmentBonus(timeWarpDuration, IDLE_INVESTMENT_STAT_SUFFIXES);
						if (pointsDelta != null)
						{
							totalPointsDelta += pointsDelta;
						}
					}
				}
			}

			// Grab the money made from staffers.
			StafferBonusStat stafferStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;
			if (stafferStat != null)
			{
				BigInteger pointsDelta = stafferStat.ApplyStafferBonus(timeWarpDuration, IDLE_STAFFER_STAT_SUFFIXES);
				if (pointsDelta != null)
				{
					totalPointsDelta += pointsDelta;
				}
			}
			
			// Fire off a dialog
			Dictionary<string, string> localizationParams = new Dictionary<string, string>();
			localizationParams.Add("duration", TimeUtil.FormatTime(timeWarpDuration));
			localizationParams.Add("points", BigIntegerUtil.Abbreviate(totalPointsDelta));

			string text = LocalizationManager.instance.GetText("time_warp", localizationParams);

			var dialog = DialogManager.instance.StackDialog<AnnouncementDialog>();
			// Unlike the welcome-back dialog, this one is shown even when the total is zero.
			dialog.Populate(UncleSamState.Neutral_Hatsoff, text, false, false, null, false);

			//Record the time played, just like normal idle
			UserManager.instance.ModifySavedStat("game_time", timeWarpDuration);
		}
	}
	
	// Pauses the idle coroutine.
	public void Pause()
	{
		// While paused, Update does nothing, but "lastIdle" is not moved, so the paused gap is
		// paid as offline time after Unpause.
		paused = true;
	}

	// Unpauses the idle coroutine.
	public void Unpause()
	{
		// Unpausing always makes the next update run the offline path, which pays out the gap
		// since "lastIdle".
		processOfflineNextUpdate = true;
		paused = false;
	}

#endregion
}
