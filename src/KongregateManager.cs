/*
 * Wraps the Kongregate SDK: it loads settings, starts the API, records who is logged in, and
 * passes SDK callbacks to the rest of the game. PreInitialize must run first, because it loads the
 * config and the "kongregate" environment node that Initialize reads. Initialize copies
 * environment values into KongregateAPI.Settings, starts the SDK, and registers this object's name
 * for callbacks. On devices it then waits frame by frame until the SDK is ready or Update flags a
 * timeout. SDK events arrive through OnEvent, and the login bonus helpers work with ItemManager
 * and the user's "createdAt" timer to grant the bonus item and decide when to show the red dot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Kongregate.Api;

public class KongregateManager : MonoBehaviourSingleton<KongregateManager>
{
    /// <summary>
    /// Used unless the environment gives a positive "timeoutPeriod".
    /// </summary>
    protected const float DEFAULT_TIMEOUT_PERIOD = 10.0f; // in seconds

    // events and delegates
    public event System.Action GameAuthChangedListeners;
    public event System.Action PanelClosedListeners;
    public event System.Action PanelOpeningListeners;

    // properties
    public KongregateConfig config { get; private set; }
    public JSONNode environment { get; private set; }
    public bool initializing { get; private set; }
    public bool initialized { get; private set; }
    public float timeoutPeriod { get; private set; }
    public bool timedOut { get; private set; }

    // config fields
    public string apiDomain { get; private set; }
    public string apiKey { get; private set; }
    public long gameId { get; private set; }
    public int swrveAppId { get; private set; }
    public string swrveApiKey { get; private set; }

    // kongregate fields
    public bool isGuest { get; private set; }
    public long userId { get; private set; }
    public string authToken { get; private set; }
    public string username { get; private set; }
    /// <summary>
    /// Zero means no wait has started. Update only checks for a timeout after Initialize sets this
    /// on a device.
    /// </summary>
    public float timeOutStartTime { get; private set; }

    public KongregateManager()
    {
        timeoutPeriod = DEFAULT_TIMEOUT_PERIOD;
    }

    /// <summary>
    /// Example: with a start time of 12.0 and a 10-second period, timedOut becomes true on the
    /// first frame after realtime passes 22.0. Realtime is not affected by Time.timeScale.
    /// </summary>
    private void Update()
    {
        if (initializing && timeOutStartTime > 0 && !timedOut)
        {
            if (Time.realtimeSinceStartup > timeOutStartTime + timeoutPeriod)
            {
                timedOut = true;
            }
        }
    }

    public void SetDirty()
    {
    }

    /// <summary>
    /// Returns false until Initialize has finished, and after that reports whether the SDK itself
    /// is ready.
    /// </summary>
    public bool IsReady()
    {
        bool ready = false;

        if (initialized)
        {
            return KongregateAPI.GetAPI().IsReady();
        }

        return ready;
    }

    public IEnumerator PreInitialize()
    {
        config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<KongregateConfig>("config", "kongregate");

        if (config == null)
        {
            StopAllCoroutines();
            yield return null;
        }

        // environment
        environment = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("kongregate");
        if (environment == null)
        {
            Debug.LogError("Failed to load kongregate environment config.");
            StopAllCoroutines();
            yield return null;
        }

        SetDirty();

        yield return null;
    }

    public IEnumerator Initialize()
    {
        // Checking both flags stops a second call from starting the SDK again while the first is
        // still waiting.
        if (!initializing && !initialized)
        {
            initializing = true;

            // read config
            float configTimeoutPeriod = environment["timeoutPeriod"].AsFloat;
            // Zero or negative values keep the default period.
            if (configTimeoutPeriod > 0.0f)
            {
                timeoutPeriod = configTimeoutPeriod;
            }
            apiDomain = environment["apiDomain"];
            apiKey = environment["apiKey"];

            // The web build reads its game ID and Swrve keys from "webGameId" and the "WebPlayer"
            // node. Native builds use "gameID". Convert throws on text that is not numeric.
            if (Alvedex.PlatformUtil.isWeb)
            {
                KongregateAPI.Settings.WebEnabled = true;
                gameId = Convert.ToInt64((string)environment["webGameId"]);
                swrveAppId = Convert.ToInt32((string)environment["WebPlayer"]["swrveAppID"]);
                swrveApiKey = environment["WebPlayer"]["swrveApiKey"];
            }
            else
            {
                KongregateAPI.Settings.WebEnabled = false;
                gameId = Convert.ToInt64((string)environment["gameID"]);

                // platform specific settings
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // The node is keyed by the platform enum's name, for example "Android" or
                    // "IPhonePlayer". On other native platforms the Swrve fields keep whatever
                    // values they already had.
                    JSONNode kongregatePlatformConfig = environment[Application.platform.ToString()];
                    swrveAppId = Convert.ToInt32((string)kongregatePlatformConfig["swrveAppID"]);
                    swrveApiKey = kongregatePlatformConfig["swrveApiKey"];
                }

                // adjust
                var adjustConfig = environment["adjust"];
                // Adjust settings are applied only on native builds and only when the environment
                // has an "adjust" node.
                if (adjustConfig != null)
                {
                    KongregateAPI.Settings.AdjustAppToken = adjustConfig["appToken"];
                    KongregateAPI.Settings.AdjustEnvironment = adjustConfig["environment"];
                    KongregateAPI.Settings.AdjustEventTokenMap = new Dictionary<string, object>
                    {
                        {"install", (string)adjustConfig["installEventToken"]},
                        {"sale", (string)adjustConfig["saleEventToken"]},
                        {"session", (string)adjustConfig["sessionEventToken"]},
                    };
                }
            }
            KongregateAPI.Settings.Debug = environment["debug"].AsBool;
            KongregateAPI.Settings.SwrveAppId = swrveAppId;
            KongregateAPI.Settings.SwrveApiKey = swrveApiKey;
            KongregateAPI.Settings.ApiDomain = apiDomain;

            if (Alvedex.PlatformUtil.isAndroid)
            {
                KongregateAPI.Settings.SwrveConfig = new Dictionary<string, object>
                {
                    {"swrve.pushEnabled", true},
                    {"swrve.senderId", "YOUR_PUSH_SENDER_ID"}
                };
            }
            else if (Alvedex.PlatformUtil.isIPhone)
            {
                KongregateAPI.Settings.SwrveConfig = new Dictionary<string, object>
                {
                    {"swrve.pushEnabled", true},
                    {"swrve.autoCollectDeviceToken", false}
                };
            }

            KongregateAPI.Settings.PanelOrientationOverride = "portraitSensor";

            if (!Alvedex.PlatformUtil.isEditor)
            {
                Debug.Log("gameId: " + gameId);
            }
            // Must come after every Settings assignment above, because the settings are read when
            // the API starts.
            KongregateAPI kongregate = KongregateAPI.Initialize(gameId, apiKey);
            // set native buttons
            kongregate.Mobile.ButtonSetNativeRendering(false);
            // set event listener
            kongregate.SetEventListener(MonoBehaviourSingleton<KongregateManager>.instance.name, "OnEvent");
            // set swrve analytics common props callback
            kongregate.Analytics.SetCommonPropsCallback(Alvedex.KongregateCommonPropsHelper.GetCommonProps);

            // set swrve button listener
            kongregate.Analytics.SetSwrveButtonListener(MonoBehaviourSingleton<KongregateManager>.instance.name, "OnSwrveAction");
            SetDirty();

            // authenticate
            if (Application.isEditor)
            {
                // use test account in editor
                var testUserConfig = environment["testUser"];
                if (testUserConfig != null && testUserConfig["enabled"].AsBool)
                {
                    isGuest = false;
                    userId = testUserConfig["userId"].AsInt;
                    authToken = testUserConfig["authToken"];
                    username = testUserConfig["username"];
                }
                else
                {
                    isGuest = true;
                }
            }
            else
            {
                timeOutStartTime = Time.realtimeSinceStartup;
                // Yields one frame at a time, and Update sets timedOut when the period runs out.
                while (!kongregate.IsReady() && !timedOut)
                {
                    yield return null;
                }
                if (!timedOut)
                {
                    isGuest = kongregate.Services.IsGuest();
                    userId = kongregate.Services.GetUserId();
                    authToken = kongregate.Services.GetGameAuthToken();
                    username = kongregate.Services.GetUsername();
                }
                else
                {
                    // On timeout the user is unknown, so the player counts as a guest, and
                    // initialization still completes.
                    isGuest = true;
                    Debug.LogError("Kongregate API connection timed out after waiting for " + timeoutPeriod.ToString() + " seconds.");
                }
            }
            
            // initialized is set before the login bonus attempt, because TryGrantLoginBonusItem
            // refuses to run until it is true.
            initialized = true;
            initializing = false;
            SetDirty();

            // Auth changes during initialization were ignored, so the user read above may be owed
            // the bonus.
            TryGrantLoginBonusItem();
        }
        yield return null;
    }

    /// <summary>
    /// Also stops a pending Initialize coroutine. Config, environment and timeoutPeriod are kept,
    /// so Initialize can run again without PreInitialize.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        initialized = false;
        initializing = false;
        timedOut = false;
        isGuest = false;
        userId = 0;
        authToken = null;
        username = null;
        timeOutStartTime = 0.0f;
        SetDirty();
    }

    /// <summary>
    /// Pause and Resume are forwarded to the SDK only after initialization.
    /// </summary>
    public void Pause()
    {
        if (initialized)
        {
            KongregateAPI.GetAPI().OnPause();
        }
    }

    public void Resume()
    {
        if (initialized)
        {
            KongregateAPI.GetAPI().OnResume();
        }
    }

    /// <summary>
    /// Routes SDK event names to handlers. The Swrve-resources event and any unlisted names are
    /// ignored.
    /// </summary>
    private void OnEvent(string eventName)
    {
        Debug.Log("OnEvent " + eventName);
        switch (eventName)
        {
            case "KONG_API_EVENT_READY":
            {
                OnReady();
                break;
            }

            case "KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED":
            {
                OnGameAuthChanged();
                break;
            }

            case "KONG_API_EVENT_SWRVE_RESOURCES_UPDATED":
            {
                break;
            }

            case "KONG_API_EVENT_CLOSED_KONGREGATE":
            {
                if (PanelClosedListeners != null)
                {
                    PanelClosedListeners();
                }
                break;
            }

            case "KONG_API_EVENT_OPENING_KONGREGATE":
            {
                if (PanelOpeningListeners != null)
                {
                    PanelOpeningListeners();
                }
                break;
            }

            case "KONG_API_EVENT_SERVICE_UNAVAILABLE":
            {
                OnServiceUnavailable();
                break;
            }

            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Only web builds pass the ready event on, to the Kreds manager.
    /// </summary>
    private void OnReady()
    {
        // on kongregate API loaded (web)
        if (Alvedex.PlatformUtil.isWeb)
        {
            MonoBehaviourSingleton<KongregateKredsManager>.instance.OnKongregateAPILoaded();
        }
    }

    private void OnGameAuthChanged()
    {
        // Auth changes before Initialize finishes are ignored. Initialize reads the user itself
        // once the SDK is ready, and tries the bonus grant.
        if (initialized)
        {
            // Reads the user again so the fields match the new auth token before the bonus check
            // and the listeners run.
            var kongregate = KongregateAPI.GetAPI();
            isGuest = kongregate.Services.IsGuest();
            userId = kongregate.Services.GetUserId();
            authToken = kongregate.Services.GetGameAuthToken();
            username = kongregate.Services.GetUsername();
            SetDirty();

            // Try grant login bonus item
            TryGrantLoginBonusItem();

            // Raised last, so listeners see the updated user fields and any bonus item already
            // granted.
            if (GameAuthChangedListeners != null)
            {
                GameAuthChangedListeners();
            }
        }
    }

    private void OnServiceUnavailable()
    {
        Debug.LogError("KONG_API_EVENT_SERVICE_UNAVAILABLE");
    }

    private void OnSwrveAction(string action)
    {
        Debug.Log("OnSwrveAction: " + action);
        Dictionary<string, object> js = null;
        // A payload that fails to parse is ignored, which leaves js null and takes the else
        // branch.
        try
        {
            js = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(action);
        }
        catch { }

        if (js != null && js.ContainsKey("action"))
        {
            string act = js["action"] as string;
            switch (act)
            {
                default:
                    break;
            }
        }
        else
        {
            // invalid swrve button callback
        }
    }

    public void ShowRegistrationBox()
    {
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Mobile.OpenKongregateWindow();
    }

    public void GameUserUpdate(Dictionary<string, object> props)
    {
        var kongregate = KongregateAPI.GetAPI();
        if (kongregate != null)
        {
            kongregate.Analytics.GameUserUpdate(props);
        }
    }

    /// <summary>
    /// Sends a single property to GameUserUpdate with the value converted to text. A null or empty
    /// name, or a null value, sends nothing.
    /// </summary>
    public void SetUserProp(string propName, object propValue)
    {
        if (!string.IsNullOrEmpty(propName) && propValue != null)
        {
            Dictionary<string, object> props = new Dictionary<string, object>
            {
                { propName, propValue.ToString() }
            };
            GameUserUpdate(props);
        }
    }

    // login bonus helpers
    public string GetLoginBonusItemName()
    {
        // Returns null before initialization, which makes HasLoginBonusItem false and stops
        // TryGrantLoginBonusItem from adding anything.
        string itemName = null;

        if (initialized)
        {
            itemName = config.loginBonusItemName;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }

        return itemName;
    }

    public bool HasLoginBonusItem()
    {
        bool hasItem = false;

        string itemName = GetLoginBonusItemName();
        if (!string.IsNullOrEmpty(itemName))
        {
            hasItem = MonoBehaviourSingleton<ItemManager>.instance.HasItem(itemName);
        }

        return hasItem;
    }

    public bool TryGrantLoginBonusItem()
    {
        bool granted = false;

        // Both managers must be initialized, and guests never get the bonus. Holding the item
        // already blocks a second grant. ItemManager.Initialize, this Initialize and auth changes
        // call this, so whichever comes last makes the grant.
        if (initialized &&
            MonoBehaviourSingleton<ItemManager>.instance.initialized &&
            !isGuest &&
            !HasLoginBonusItem())
        {
            string itemName = MonoBehaviourSingleton<KongregateManager>.instance.GetLoginBonusItemName();
            if (!string.IsNullOrEmpty(itemName))
            {
                MonoBehaviourSingleton<ItemManager>.instance.AddItem(itemName);

                // save user if the game is running
                if (GameManager.IsReady())
                {
                    MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately(null, false);
                }
                granted = true;
            }
        }

        return granted;
    }

    /// <summary>
    /// Shows the red dot only while the game is running, the bonus item is not held, and the
    /// Kongregate FTUE is unfinished.
    /// </summary>
    public bool ShouldShowLoginBonusRedDot()
    {
        bool shouldShow = false;

        if (GameManager.IsReady() && !HasLoginBonusItem() && !MonoBehaviourSingleton<FTUEManager>.instance.isKongregateFTUEFinished)
        {
            int threshold = config.loginBonusRedDotPostCreatedAtPeriod;

            // A threshold of zero or less turns the dot off. Example: with a threshold of 3600 and
            // an account created 5000 seconds ago, the dot shows. At 1200 seconds it does not.
            if (threshold > 0)
            {
                int seconds = Alvedex.TimeHelper.GetTimeElapsedSinceEvent(MonoBehaviourSingleton<UserManager>.instance.GetTimer("createdAt", 0));
                if (seconds >= threshold)
                {
                    shouldShow = true;
                }
            }
        }

        return shouldShow;
    }
} // class KongregateManager
