/*
 * Maps gameplay milestones to mobile platform achievements. The Notify methods receive levels,
 * counts or prestige from game code and pick an achievement name when a threshold matches. They
 * pass that name to UnlockPlatformAchievement, which resolves it to a per-platform id through the
 * "platform" config. It reports the id once and records it in PlayerPrefs, so later calls skip it.
 * Outside Android and iPhone nothing is reported.
 */
using UnityEngine;
using System.Collections.Generic;
using Alvedex;
using System;

public class AchievementManager : MonoBehaviourSingleton<AchievementManager>
{
    /// <summary>
    /// Investment ids checked for the liberalism achievement; every one must be owned at least
    /// once.
    /// </summary>
    private static string[] liberalLobbies = {"investment_liberal_1",
        "investment_liberal_2",
        "investment_liberal_3",
        "investment_liberal_4",
        "investment_liberal_5",
        "investment_liberal_6"
    };
    /// <summary>
    /// Conservative counterpart, checked the same way for conservativism.
    /// </summary>
    private static string[] convservativeLobbies = {"investment_conservative_1",
        "investment_conservative_2",
        "investment_conservative_3",
        "investment_conservative_4",
        "investment_conservative_5",
        "investment_conservative_6"
    };

    private void Awake()
    {
        // Keeps the manager alive across scene loads, so notifications from any scene reach it.
        DontDestroyOnLoad(gameObject);
    }

    public PlatformConfig GetConfig()
    {
        return MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<PlatformConfig>("config", "platform");
    }

    /// <summary>
    /// Scans config entries in order and returns the id of the first entry whose name matches and
    /// that has a key for the running platform's RuntimePlatform name, such as "Android" or
    /// "IPhonePlayer". Returns null when no entry does.
    /// </summary>
    public string GetAchievementId(string achievementName)
    {
        string id = null;
        List<PlatformAchievement> achievements = GetConfig().achievements;
        foreach (PlatformAchievement ach in achievements)
        {
            if (ach.name.Equals(achievementName))
            {
                if (ach.achievementIds.ContainsKey(Application.platform.ToString()))
                {
                    id = ach.achievementIds[Application.platform.ToString()];
                    break;
                }
            }
        }
        return id;
    }

    /// <summary>
    /// Levels are compared exactly, so only calls reporting 1, 20 or 50 unlock anything.
    /// </summary>
    public void NotifyCandidateLevelChanged(int level)
    {
        if (level == 1)//Entered the race
        {
            UnlockPlatformAchievement("road_to_white_house");
        }
        if (level == 20)//Gets the majority of the population to vote for them
        {
            UnlockPlatformAchievement("electable");
        }
        if (level == 50)//Reaches the presidency
        {
            UnlockPlatformAchievement("potus");
        }
    }

    public void NotifyUpgradePurchased(int count)
    {
        if (count == 75)//Buys 75 upgrades
        {
            UnlockPlatformAchievement("master_upgrader");
        }
    }

    public void NotifyInvestmentPurchased(int count)
    {
        if (!PlatformUtil.isAndroid && !PlatformUtil.isIPhone)
        {
            return;
        }

        //Buys 10000 lobbies
        if (count == 10000)
        {
            UnlockPlatformAchievement("master_lobbyist");
        }

        // Both flags default to 0; the lobby check runs while either is still 0.
        int libLobbyAchievementCompleted = PlayerPrefs.GetInt("liberal", 0);
        int conLobbyAchievementCompleted = PlayerPrefs.GetInt("conservative", 0);
        if (libLobbyAchievementCompleted == 0 || conLobbyAchievementCompleted == 0)
        {
            bool unlock = false;
            string unlockAchName = null;

            string[] lobbies = null;
            // A candidate with any other or missing alignment leaves lobbies null, so no alignment
            // achievement is checked.
            CandidateModel candidate = MonoBehaviourSingleton<UserManager>.instance.GetUser().selectedCandidate;
            if (candidate != null && candidate.alignment != null && candidate.alignment.Equals("liberal"))//Liberal Candidate
            {
                lobbies = liberalLobbies;
                unlockAchName = "liberalism";
            }
            else if (candidate != null && candidate.alignment != null && candidate.alignment.Equals("conservative"))//Convservative Candidate
            {
                lobbies = convservativeLobbies;
                unlockAchName = "conservativism";
            }

            if (lobbies != null)
            {
                // unlock ends true only if every lobby has an amount of 1 or more; the first lobby
                // at 0 resets it and stops the loop. For example, owning the first two liberal
                // lobbies but not the third leaves unlock false.
                foreach (string s in lobbies)
                {
                    int invAmount = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(s);
                    if (invAmount >= 1)
                    {
                        unlock = true;
                    }
                    else
                    {
                        unlock = false;
                        break;
                    }
                }
            }

            if (unlock)
            {
                UnlockPlatformAchievement(unlockAchName);
            }
        }
        // Runs on every mobile investment purchase; the PlayerPrefs record in
        // UnlockPlatformAchievement keeps it from being reported twice.
        UnlockPlatformAchievement("pick_a_side");
    }

    public void NotifyRetirement(BigInteger prestige)
    {
        if (prestige >= 5000000)//Has retired and got prestige
        {
            UnlockPlatformAchievement("social_media_star");
        }
    }

    public void UnlockPlatformAchievement(string achievementName)
    {
        if (!PlatformUtil.isAndroid && !PlatformUtil.isIPhone)
        {
            return;
        }

        string achId = GetAchievementId(achievementName);
        if (!String.IsNullOrEmpty(achId))
        {
            // The PlayerPrefs key is the platform achievement id, and 1 marks it as reported.
            // Saving right away keeps the mark if the app closes.
            int completed = PlayerPrefs.GetInt(achId, 0);
            if (completed == 0)
            {
                PlatformBindings.UnlockGameCenterAchievement(achId);
                PlayerPrefs.SetInt(achId, 1);
                PlayerPrefs.Save();
                Debug.Log("Unlocking " + achievementName + " with id " + achId);
            }
        }
    }
}
