/*
 * Tracks how much Prestige the player would get on retiring, and carries out the retirement reset.
 * ComputeBankedPrestige derives the bank from the "resource_Points" and "resource_Prestige" saved
 * stats and the current Prestige resource, using gain settings that Initialize loads from
 * GameConfig. Update reruns it about once per second after initialization while GameManager is
 * ready. ApplyBankedPrestige and RetireInternal both pass the bank to
 * ResourceManager.ModifyResource and then zero it. Retire guards RetireInternal with the retiring
 * flag, which is cleared only once the user save succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using Alvedex;

/// <summary>
/// RetirementManager class.
/// </summary>
public class RetirementManager : MonoBehaviourSingleton<RetirementManager>
{
    private const string STAT_POINTS_GAINED = "resource_Points";
    private const string STAT_PRESTIGE_GAINED = "resource_Prestige";
    private const float UPDATE_INTERVAL = 1f;

    public bool initialized
    {
        get;
        private set;
    }

    public bool retiring
    {
        get;
        private set;
    }

    public BigInteger prestigeInBank
    {
        get;
        private set;
    }

    /// <summary>
    /// These defaults stay in use when GameConfig is missing at Initialize. A zero gain rate zeroes
    /// the points term of the bank formula.
    /// </summary>
    private BigInteger m_prestigeRedDotMinimum = new BigInteger( 0 );
    private BigInteger m_prestigeRedDotMultiplier = new BigInteger( 1 );
    private BigInteger m_prestigeGainRate = new BigInteger( 0 );
    private BigInteger m_cachedPrestigeCount = new BigInteger( 0 );
    /// <summary>
    /// The caches start at the values for a Prestige count of 0: 2*0+1 = 1, and its square is 1.
    /// </summary>
    private BigInteger m_cachedTwicePrestigePlusOne = new BigInteger( 1 );
    private BigInteger m_cachedTwicePrestigePlusOneSq = new BigInteger( 1 );

    /// <summary>
    /// UPDATE_INTERVAL is in seconds, since it is compared with accumulated Time.deltaTime.
    /// Starting the timer full makes the first eligible frame compute at once.
    /// </summary>
    private float m_intervalTimer = UPDATE_INTERVAL;

    public RetirementManager()
    {
        this.prestigeInBank = new BigInteger();
    }

    private void Update()
    {
        if( initialized && GameManager.IsReady() )
        {
            m_intervalTimer += UnityEngine.Time.deltaTime;
            if( m_intervalTimer >= UPDATE_INTERVAL )
            {
                ComputeBankedPrestige();
                m_intervalTimer = 0f;
            }
        }
    }

    public void SetDirty()
    {

    }

    /// <summary>
    /// Gain settings are loaded before the first ComputeBankedPrestige so the bank uses configured
    /// values. A second call only logs a warning.
    /// </summary>
    public IEnumerator Initialize()
    {
        if( !initialized )
        {
            GameConfig gameConfig = GameManager.GetConfig();
            if( gameConfig != null )
            {
                m_prestigeRedDotMinimum = gameConfig.prestigeRedDotMinimum;
                m_prestigeRedDotMultiplier = gameConfig.prestigeRedDotMultiplier;
                m_prestigeGainRate = gameConfig.prestigeGainRate;
            }
            else
            {
                UnityEngine.Debug.LogWarning( "Game config is not set." );
            }

            ComputeBankedPrestige();

            initialized = true;
            SetDirty();
            yield return null;
        }
        else
        {
            UnityEngine.Debug.LogWarning( GetType().Name + " is alread initialized." );
        }
    }

    public BigInteger GetPrestigeInBank()
    {
        return prestigeInBank.Clone();
    }

    /// <summary>
    /// Returns the gain rate minus points gained since the last retirement. It reaches zero or goes
    /// negative once that many points are earned.
    /// </summary>
    public BigInteger GetProgressToFirstPrestige()
    {
        BigInteger gamePointsGainedSinceRetirement = UserManager.instance.GetSavedStatGameValue( STAT_POINTS_GAINED );
        return m_prestigeGainRate - gamePointsGainedSinceRetirement;
    }

    public BigInteger GetPrestigeRedDotMinium()
    {
        return m_prestigeRedDotMinimum;
    }

    public bool ShowRetireRedDot()
    {
        // If you don't have any Prestige, see if the amount left is over the minimum to show the red dot
        BigInteger currentPrestigeCount = ResourceManager.instance.GetResource( "Prestige" );
        if( currentPrestigeCount.IsZero )
        {
            return prestigeInBank >= m_prestigeRedDotMinimum;
        }

        // Check how much is left compared to what you currently have
        BigInteger prestigeMultiplier = prestigeInBank / currentPrestigeCount;
        return prestigeMultiplier >= m_prestigeRedDotMultiplier;
    }

    /// <summary>
    /// Finds the largest Prestige total reachable from points earned since retirement, then
    /// subtracts Prestige already gained. With c held, P points and rate r, maxPrestige =
    /// (sqrt((2c+1)^2 + 8P/r) - (2c+1)) / 2. With c = 0, r = 100 and P = 300: 8P/r = 24, sqrt(1 +
    /// 24) = 5, and (5 - 1)/2 = 2. With c = 2, the same points give sqrt(25 + 24) = 7 and (7 - 5)/2
    /// = 1, so holding more Prestige yields less from the same points.
    /// </summary>
    private void ComputeBankedPrestige()
    {
        // Prestige bank accounting.  This queries against the resource manager values.

        BigInteger prestigeCount = ResourceManager.instance.GetResource( "Prestige" );
        // 2c+1 and its square are recomputed only when the Prestige resource differs from the
        // cached count.
        if( m_cachedPrestigeCount != prestigeCount )
        {
            m_cachedTwicePrestigePlusOne = 2 * prestigeCount + 1;
            m_cachedTwicePrestigePlusOneSq = MathBigInteger.Pow( m_cachedTwicePrestigePlusOne, 2 );
            m_cachedPrestigeCount = prestigeCount.Clone();
        }

        BigInteger gamePointsGainedSinceRetirement = UserManager.instance.GetSavedStatGameValue( STAT_POINTS_GAINED );

        BigInteger bx = null;
        if( !gamePointsGainedSinceRetirement.IsZero && !m_prestigeGainRate.IsZero )
        {
            // If there are zero points or the rate is zero, bx stays zero. The root then equals
            // 2c+1, and maxPrestige is 0.
            bx = 8 * gamePointsGainedSinceRetirement / m_prestigeGainRate;
        }
        else
        {
            bx = new BigInteger( 0 );
        }

        BigInteger root = MathBigInteger.Sqrt( m_cachedTwicePrestigePlusOneSq + bx );
        BigInteger maxPrestige = (root - m_cachedTwicePrestigePlusOne) / 2;

        // Get the prestige gained since retirement
        BigInteger prestigeGainedSinceRetirement = UserManager.instance.GetSavedStatGameValue( STAT_PRESTIGE_GAINED );

        // prestigeInBank = maximum prestige - prestige gained since retirement
        prestigeInBank = prestigeGainedSinceRetirement.IsZero ? maxPrestige : maxPrestige - prestigeGainedSinceRetirement;

        // Sanity check
        if( prestigeInBank.IsNegative )
        {
            prestigeInBank = new BigInteger();
        }

        SetDirty();
    }

    /// <summary>
    /// Recomputes first so the amount added reflects current stats rather than the last
    /// once-per-second value. ModifyResource also raises "resource_Prestige" by this amount, which
    /// is the stat ComputeBankedPrestige subtracts.
    /// </summary>
    public void ApplyBankedPrestige()
    {
        ComputeBankedPrestige();

        ResourceManager.instance.ModifyResource( "Prestige", prestigeInBank, null );
        prestigeInBank = new BigInteger( 0 );

        // Refresh endorsement information
        if( EndorsementManager.instance.IsFeatureEnabled() )
        {
            EndorsementManager.instance.ComputeTotalPoints();
            EndorsementManager.instance.ComputePotentialPoints();
        }
    }

    /// <summary>
    /// A second call during a retirement only logs a warning. The flag stays set until
    /// OnSaveUserSuccess runs.
    /// </summary>
    public void Retire()
    {
        if( !retiring )
        {
            retiring = true;
            StartCoroutine( RetireInternal() );
            SetDirty();
        }
        else
        {
            UnityEngine.Debug.LogWarning( "Retirement already in progress" );
        }
    }

    /// <summary>
    /// All user changes happen only if a user exists, and they follow GameManager.PreRestart. The
    /// immediate save comes last, and its success callback starts the soft restart.
    /// </summary>
    private IEnumerator RetireInternal()
    {
        // Update the common properties before retirement.
        KongregateCommonPropsHelper.RefreshCommonPropsInPlayerPrefs();

        // Ask GameManager to do some things before we retire.
        yield return GameManager.instance.StartCoroutine( GameManager.instance.PreRestart() );

        UserModel user = UserManager.instance.GetUser();
        if( user != null )
        {
            // Track the prestige event before we modify anything
            PlayPrestigeAnalyticsEvent prestigeEvent = new PlayPrestigeAnalyticsEvent()
            {
                type = "prestige",
                prestigeCurrencyChange = prestigeInBank.ToString()
            };
            AnalyticsHelper.TrackEvent( prestigeEvent );

            EndorsementManager.instance.OnRetire();

            // Save a "retire" stat.
            UserManager.instance.ModifySavedStat( "retire", 1 );

            // Apply the banked prestige
            ResourceManager.instance.ModifyResource( "Prestige", prestigeInBank, null );
            prestigeInBank = new BigInteger( 0 );

            // Reset points
            List<string> resourceTypes = new List<string>( user.resources.Keys );
            // Keys are copied into a list first because assigning to user.resources while
            // enumerating its own Keys would invalidate the enumerator. Only "Points" is zeroed;
            // Prestige and other resources keep their values.
            foreach( string resourceType in resourceTypes )
            {
                if( resourceType == "Points" )
                {
                    user.resources[resourceType] = new BigInteger( 0 );
                }
            }

            // Restore default resources.
            // Get the default user (or create a new one).
            UserModel newUser = SessionManager.instance.GetDefaultUser();
            // Default amounts are added to existing totals rather than replacing them. Keys the
            // user lacks are created with the default value.
            if( newUser != null && newUser.resources != null )
            {
                foreach( KeyValuePair<string, BigInteger> resource in newUser.resources )
                {
                    if( user.resources.ContainsKey( resource.Key ) )
                    {
                        user.resources[resource.Key] += resource.Value;
                    }
                    else
                    {
                        user.resources[resource.Key] = resource.Value;
                    }
                }
            }

            // Reset game stats.
            if( user.savedStats != null )
            {
                foreach( SavedStatModel statModel in user.savedStats.Values )
                {
                    statModel.ResetGameStats();
                }
            }

            // Reset settings.
            if( user.gameSettings != null )
            {
                // Only the saved setting is reset here. ResourceManager's in-memory buyIndex and
                // buyAmount are left as they are.
                user.gameSettings.buyAmountIndex = 0;
            }

            // Reset other stuff.
            user.spells.Clear();
            user.investments.Clear();
            user.upgrades.Clear();
            user.traits.Clear();
            user.exchanges.Clear();
            user.selectedCandidate = new CandidateModel();

            // Save it
            SessionManager.instance.SaveUserImmediately( OnSaveUserSuccess, true );

            // Unlock the retire achievement
            AchievementManager.instance.UnlockPlatformAchievement( "retiree" );
        }
    }

    /// <summary>
    /// Runs only after the save succeeds. Clearing retiring here is what allows Retire to run
    /// again.
    /// </summary>
    private void OnSaveUserSuccess()
    {
        GameManager.instance.StartCoroutine( GameManager.instance.SoftRestart( false ) );
        retiring = false;
        SetDirty();
    }
}
