/*
 * Decides whether the player may be asked for a rating and, if so, opens the suggest dialog with
 * the loaded rating config. Awake keeps the object across scene loads and loads the config.
 * RequestRatingFlow then relies on CanTriggerRatingsFlow, which combines flags and counters stored
 * in PlayerPrefs with the server time and the config's prerequisites.
 */
namespace Alvedex
{
    using UnityEngine;

    public class RatingsManager : MonoBehaviourSingleton<RatingsManager>
    {
        public bool initialized
        {
            get;
            private set;
        }

        /// <summary>
        /// Null until Initialize runs, or when the config lookup finds nothing; RequestRatingFlow
        /// checks it before CanTriggerRatingsFlow reads its fields.
        /// </summary>
        private RatingConfig m_ratingConfig;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Initialize();
        }

        public void Initialize()
        {
            m_ratingConfig = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<RatingConfig>("config", "ratings");

            initialized = true;
        }

        /// <summary>
        /// Silently does nothing without an origin or a loaded config. The origin is passed to the
        /// dialog.
        /// </summary>
        public void RequestRatingFlow(string origin)
        {
            if (origin == null)
                return;

            if (m_ratingConfig == null)
                return;

            if (CanTriggerRatingsFlow())
            {
            	RatingsSuggestDialog ratingDialog = MonoBehaviourSingleton<DialogManager>.instance.DisplayDialog<RatingsSuggestDialog>();
                if (ratingDialog != null)
                {
                    ratingDialog.Populate(origin, m_ratingConfig);
                }
            }
        }

        public bool CanTriggerRatingsFlow()
        {
            // Checks run in order and each later one is skipped once one fails, so the
            // prerequisite check runs only when every stored-value check passes.
            bool canTriggerFlow = true;

            int hasRatedPositive = PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_HAS_RATED_POSITIVE, 0);
            if (hasRatedPositive > 0)
            {
                canTriggerFlow = false;
            }

            int impressionCount = PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_IMPRESSION_COUNT, 0);
            // Example: with frequencyCap 3, a stored impression count of 3 blocks the flow and 2
            // lets it continue.
            if (canTriggerFlow && impressionCount >= m_ratingConfig.frequencyCap)
            {
                canTriggerFlow = false;
            }

            if (canTriggerFlow)
            {
                int currentTimestamp = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
                int lastSeenTimestamp = PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_LASTSEEN_TIMESTAMP, 0);
                // Example: last seen at 1000, server time 1500 and cooldown 500 give a delta of
                // 500, which still blocks; at 1501 it passes. A missing timestamp reads as 0, so
                // the delta is the whole server time.
                int timestampDelta = currentTimestamp - lastSeenTimestamp;

                if (timestampDelta <= m_ratingConfig.cooldown)
                {
                    canTriggerFlow = false;
                }
            }

            if (canTriggerFlow)
			{
                canTriggerFlow = PrerequisiteHelper.CheckPrerequisites(m_ratingConfig.prereqs);
			}

            return canTriggerFlow;
        }
    }
}
