/*
 * Wraps the PlayFab client API in a Unity singleton that runs each server request as a coroutine
 * with retries. Each request kind has a pending flag, an attempt counter, a last error and a
 * result, all public properties; its coroutine sets the flag, clears the value it will wait on,
 * sends the call, then yields each frame until the result callback fills that value or the error
 * callback fills the error. Failed attempts repeat while the error code is listed as retryable in
 * the config and attempts remain, waiting between tries as the config says. PreInitialize must
 * load config and environment before Initialize sets the title id, and Reset returns the session
 * state to its start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric.Crashlytics;
using Alvedex;
using PlayFab;
using PlayFab.UUnit;
using PlayFab.ClientModels;
using Newtonsoft.Json;

public class PlayFabManager : MonoBehaviourSingleton<PlayFabManager>
{
    /// <summary>
    /// Records which login path the session last used; a successful LinkKongregate also switches it
    /// to Kongregate.
    /// </summary>
    public enum AuthContext
    {
        None,
        CustomId,
        Kongregate,
    }

    /// <summary>
    /// Loaded by PreInitialize; supplies the attempt limit, retry waits and retryable codes. When
    /// null, no request is retried and retry waits are 0 s.
    /// </summary>
    public PlayFabConfig config
    { 
        get; 
        private set; 
    }

    /// <summary>
    /// Read by Initialize for titleId and enableInEditor.
    /// </summary>
    public SimpleJSON.JSONNode environment 
    { 
        get; 
        private set; 
    }

    public bool initialized 
    { 
        get; 
        private set; 
    }

    public string titleId 
    { 
        get; 
        private set; 
    }

    public bool enableInEditor 
    { 
        get; 
        private set; 
    }

    public AuthContext authContext 
    { 
        get; 
        private set; 
    }

    public string customId 
    {
        get;
        private set;
    }

    public string playFabId 
    { 
        get; 
        private set; 
    }

    public bool newlyCreated 
    {
        get;
        private set;
    }

    /// <summary>
    /// The pending flags keep each request kind to one coroutine at a time; a second call while one
    /// is pending sends no request.
    /// </summary>
    public bool isLoginRequestPending
    { 
        get; 
        private set; 
    }

    /// <summary>
    /// Counts attempts within the current login coroutine, starting at 1 for the first send; the
    /// retry wait is looked up from it.
    /// </summary>
    public int loginAttempt 
    { 
        get; 
        private set; 
    }

    /// <summary>
    /// After the coroutine ends this holds the final attempt's error, or null when the final
    /// attempt succeeded.
    /// </summary>
    public PlayFabError loginError 
    { 
        get; 
        private set; 
    }

    public bool isLinkRequestPending 
    { 
        get; 
        private set; 
    }

    public int linkAttempt 
    { 
        get; 
        private set; 
    }

    public PlayFabError linkError 
    { 
        get; 
        private set; 
    }

    public bool isUnlinkRequestPending 
    { 
        get; 
        private set; 
    }

    public int unlinkAttempt 
    { 
        get; 
        private set; 
    }

    public PlayFabError unlinkError 
    { 
        get; 
        private set; 
    }

    public bool isGetTitleDataRequestPending 
    { 
        get; 
        private set; 
    }

    public int getTitleDataAttempt 
    { 
        get; 
        private set; 
    }

    public PlayFabError getTitleDataError 
    { 
        get; 
        private set; 
    }

    /// <summary>
    /// Null while a GetTitleData call waits; becoming non-null is what ends that wait.
    /// </summary>
    public Dictionary<string, string> titleData 
    { 
        get; 
        private set; 
    }

    public bool isGetCloudScriptUrlRequestPending 
    { 
        get; 
        private set; 
    }

    public int getCloudScriptUrlAttempt 
    { 
        get; 
        private set; 
    }

    public PlayFabError getCloudScriptUrlError 
    { 
        get; 
        private set; 
    }

    public string cloudScriptUrl 
    { 
        get; 
        private set; 
    }

    public bool isGetServerTimeRequestPending
    { 
        get; 
        private set; 
    }

    public int getServerTimeAttempt 
    { 
        get; 
        private set; 
    }

    public PlayFabError getServerTimeError 
    { 
        get; 
        private set; 
    }

    /// <summary>
    /// Zero means no server time yet, which is why GetServerTime waits on it leaving zero.
    /// </summary>
    public int serverTime 
    { 
        get; 
        private set; 
    }

    public bool isGetUserDataRequestPending 
    { 
        get; 
        private set; 
    }

    public int getUserDataAttempt 
    { 
        get; 
        private set; 
    }

    public PlayFabError getUserDataError 
    { 
        get; 
        private set; 
    }

    public Dictionary<string, UserDataRecord> userData
    {
        get;
        private set;
    }

    public bool isUpdateUserDataRequestPending 
    {
        get;
        private set;
    }

    public int updateUserDataAttempt 
    {
        get;
        private set;
    }

    public PlayFabError updateUserDataError
    {
        get;
        private set;
    }

    /// <summary>
    /// Last user-data version reported by the server; UpdateUserData waits for it to change to
    /// detect its own success.
    /// </summary>
    public uint dataVersion
    {
        get;
        private set;
    }   

    public void SetDirty()
    {
    }

    /// <summary>
    /// Writes the error to the Unity console as a warning and also sends it to LogManager as an
    /// Error log tagged with the API name and the current stack trace.
    /// </summary>
    private void LogError(PlayFabError error, string apiName)
    {
        Debug.LogWarning("PlayFabError Code:" + (int)error.Error + " Name:" + error.Error + " Message:" + error.ErrorMessage + " HttpCode:" + error.HttpCode + " HttpStatus:" + error.HttpStatus);
        MonoBehaviourSingleton<LogManager>.instance.SendLog("PlayFabError", System.Environment.StackTrace, LogType.Error, new Dictionary<string, string> { { "API", apiName }, { "ErrorCode", ((int)error.Error).ToString() }, { "ErrorName", error.Error.ToString() }, { "ErrorMessage", error.ErrorMessage }, { "HttpCode", error.HttpCode.ToString() }, { "HttpStatus", error.HttpStatus } });
    }

    /// <summary>
    /// Loads the PlayFab config and the environment node that Initialize indexes directly, so this
    /// must have run first.
    /// </summary>
    public IEnumerator PreInitialize()
    {
        config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<PlayFabConfig>("config", "playfab");
        if (config == null)
        {
            StopAllCoroutines();
            yield return null;
        }

        environment = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("playfab");
        if (environment == null)
        {
            Debug.LogError("Failed to load playfab environment config.");
            StopAllCoroutines();
            yield return null;
        }

        SetDirty();
        yield return null;
    }

    /// <summary>
    /// Runs its body once until Reset clears initialized; later calls only log a warning.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            titleId = (string)environment["titleId"];
            // The SDK setting is global, so every later client call goes to this title.
            PlayFabSettings.TitleId = titleId;

            enableInEditor = environment["enableInEditor"].AsBool;

            initialized = true;
            SetDirty();
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// Stops every running request coroutine first so no wait loop resumes against the cleared
    /// state. Config, environment and titleId are kept, so Initialize can run again without
    /// PreInitialize.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();

        initialized = false;

        authContext = AuthContext.None;
        customId = null;
        playFabId = null;
        newlyCreated = false;

        isLoginRequestPending = false;
        loginAttempt = 0;
        loginError = null;

        isLinkRequestPending = false;
        linkAttempt = 0;
        linkError = null;

        isUnlinkRequestPending = false;
        unlinkAttempt = 0;
        unlinkError = null;

        isGetTitleDataRequestPending = false;
        getTitleDataAttempt = 0;
        getTitleDataError = null;
        titleData = null;

        isGetCloudScriptUrlRequestPending = false;
        getCloudScriptUrlAttempt = 0;
        getCloudScriptUrlError = null;
        cloudScriptUrl = null;

        isGetServerTimeRequestPending = false;
        getServerTimeAttempt = 0;
        getServerTimeError = null;
        serverTime = 0;

        isGetUserDataRequestPending = false;
        getUserDataAttempt = 0;
        getUserDataError = null;
        userData = null;
        isUpdateUserDataRequestPending = false;
        updateUserDataAttempt = 0;
        updateUserDataError = null;
        dataVersion = 0;

        SetDirty();
    }

    /// <summary>
    /// Zero without config, so every failed request ends after its first attempt.
    /// </summary>
    private int GetMaxAttempts()
	{
        return config != null ? config.maxAttempts : 0;
	}

    /// <summary>
    /// Attempt 2 is the first retry, so it maps to the first entry, and attempts past the list's
    /// end reuse its last entry.
    /// </summary>
    private float GetRetryAttemptWaitPeriod(int attempt)
	{
        float retryAttemptWaitPeriod = 0.0f;
        if (config != null && config.retryAttemptWaitPeriods != null)
		{
            // Example: with waits [1, 2, 5], attempt 2 waits 1 s, attempt 3 waits 2 s, and attempt
            // 4 and later wait 5 s.
            int arrayIndex = Mathf.Clamp(attempt - 2, 0, config.retryAttemptWaitPeriods.Count - 1);
            retryAttemptWaitPeriod = config.retryAttemptWaitPeriods[arrayIndex];
		}
        return retryAttemptWaitPeriod;
	}

    /// <summary>
    /// An error is retried only when its code appears in the configured list; with no config or
    /// list nothing is retried.
    /// </summary>
    private bool IsErrorRetryable(PlayFabError error)
	{
        bool retryableError = false;
		if (config != null && config.retryableErrorCodes != null)
		{
            retryableError = config.retryableErrorCodes.Contains(error.Error);
		}
        return retryableError;
	}

    /// <summary>
    /// Before Initialize this returns false without asking the SDK.
    /// </summary>
    public bool IsClientLoggedIn()
	{
        bool isLogged = false;
        if (initialized)
		{
            isLogged = PlayFabClientAPI.IsClientLoggedIn();
		}
        return isLogged;
	}

    /// <summary>
    /// Log in with the custom id and retry retryable errors. playFabId is cleared first, so the
    /// wait loop ends on this call's result.
    /// </summary>
    public IEnumerator LoginWithCustomId(string customId, bool createAccount = true)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("LoginWithCustomId " + customId);
        }

        if (initialized)
        {
            if (!isLoginRequestPending)
            {
                // Set before the first yield, so a second caller in the same frame already sees
                // the request as pending.
                isLoginRequestPending = true;

                authContext = AuthContext.CustomId;
                this.customId = customId;
                playFabId = null;

                SetDirty();

                loginAttempt = 0;
                // Each pass sends one request and waits for its answer. Example: with maxAttempts
                // 3 a retryable failure allows attempts 1, 2 and 3, with waits before 2 and 3;
                // after attempt 3 the loop ends with the error kept.
                do
                {
                    loginAttempt++;

                    // Cleared before the send so the wait below ends on this attempt's answer, not
                    // the previous one's error.
                    loginError = null;
                    SetDirty();

                    // Only retries wait; the first attempt goes out at once.
                    if (loginAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(loginAttempt));
                    }

                    LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
                    request.TitleId = titleId;
                    request.CustomId = customId;
                    request.CreateAccount = createAccount;

                    // OnLoginResult sets playFabId and OnLoginError sets loginError; either one
                    // ends the wait below.
                    PlayFabClientAPI.LoginWithCustomID(request, OnLoginResult, OnLoginError);

                    while (string.IsNullOrEmpty(playFabId) && loginError == null)
                    {
                        yield return null;
                    }
                }
                while (loginError != null && loginAttempt < GetMaxAttempts() && IsErrorRetryable(loginError));

                // Cleared whatever the outcome; callers read loginError and playFabId to learn the
                // result.
                isLoginRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Login request is already pending.");
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Same attempt loop as LoginWithCustomId, using the Kongregate id and auth ticket; the held
    /// customId is left unchanged.
    /// </summary>
    public IEnumerator LoginWithKongregate(string kongregateId, string authTicket, bool createAccount = true)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("LoginWithKongregate " + kongregateId);
        }

        if (initialized)
        {
            if (!isLoginRequestPending)
            {
                isLoginRequestPending = true;

                authContext = AuthContext.Kongregate;
                // Cleared so the wait loop ends on this call's result rather than an earlier
                // login.
                playFabId = null;

                loginAttempt = 0;
                do
                {
                    loginAttempt++;

                    loginError = null;
                    SetDirty();

                    if (loginAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(loginAttempt));
                    }

                    // Set as a Crashlytics key before each attempt, so crash reports carry the id
                    // even when the login fails.
                    Crashlytics.SetKeyValue("kongregateId", kongregateId);

                    LoginWithKongregateRequest request = new LoginWithKongregateRequest();
                    request.TitleId = titleId;
                    request.KongregateId = kongregateId;
                    request.AuthTicket = authTicket;
                    request.CreateAccount = createAccount;

                    PlayFabClientAPI.LoginWithKongregate(request, OnLoginResult, OnLoginError);

                    while (string.IsNullOrEmpty(playFabId) && loginError == null)
                    {
                        yield return null;
                    }
                }
                while (loginError != null && loginAttempt < GetMaxAttempts() && IsErrorRetryable(loginError));

                isLoginRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Login request is already pending.");
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Shared by both login paths; setting playFabId is what ends their wait loops. The id also
    /// goes to Crashlytics as the user identifier and as a key.
    /// </summary>
    void OnLoginResult(LoginResult result)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("LoggedIn " + result.PlayFabId);
        }

        playFabId = result.PlayFabId;
        newlyCreated = result.NewlyCreated;

        Crashlytics.SetUserIdentifier(playFabId);

        Crashlytics.SetKeyValue("playFabId", playFabId);

        SetDirty();
    }

    /// <summary>
    /// Shared by both login paths; the stored error ends the current wait and is then checked for
    /// retry.
    /// </summary>
    void OnLoginError(PlayFabError error)
    {
        LogError(error, "Login");

        loginError = error;
        SetDirty();
    }

    /// <summary>
    /// Each attempt waits for its own answer, so success is reported only once the link call has
    /// answered, even when the player is already in the Kongregate context.
    /// </summary>
    public IEnumerator LinkKongregate(string kongregateId, string authTicket, UnityEngine.Events.UnityAction successCallback = null, UnityEngine.Events.UnityAction<PlayFabError> errorCallback = null)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("LinkKongregate " + kongregateId);
        }

        if (initialized)
        {
            if (!isLinkRequestPending)
            {
                isLinkRequestPending = true;

                linkAttempt = 0;
                do
                {
                    linkAttempt++;

                    linkError = null;
                    SetDirty();

                    if (linkAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(linkAttempt));
                    }

                    LinkKongregateAccountRequest request = new LinkKongregateAccountRequest();
                    request.KongregateId = kongregateId;
                    request.AuthTicket = authTicket;
                    
                    // Success stores no value to wait on, so this per-attempt local, set in the
                    // lambda before the result is forwarded, ends the wait instead.
                    bool linked = false;
                    PlayFabClientAPI.LinkKongregate(request, (LinkKongregateAccountResult result) => { linked = true; OnLinkKongregateResult(result); }, OnLinkError);
                    
                    while (!linked && linkError == null)
                    {
                        yield return null;
                    }
                }
                while(linkError != null && linkAttempt < GetMaxAttempts() && IsErrorRetryable(linkError));

                isLinkRequestPending = false;
                SetDirty();

                // The callbacks run once, after all attempts: success when the final attempt left
                // no error, otherwise errorCallback with that last error.
                if (linkError == null)
				{
                    if (successCallback != null)
					{
                        successCallback.Invoke();
					}
				}
				else
				{
					if (errorCallback != null)
					{
                        errorCallback.Invoke(linkError);
					}
				}
			}
			else
			{
                Debug.LogError("Link request is already pending.");
                StopAllCoroutines();
                yield return null;
			}
		}
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    /// <summary>
    /// Marks the session as Kongregate once the link call succeeds.
    /// </summary>
    void OnLinkKongregateResult(LinkKongregateAccountResult result)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("Linked");
        }

        authContext = AuthContext.Kongregate;
        SetDirty();
    }

    void OnLinkError(PlayFabError error)
    {
        LogError(error, "Link");

        linkError = error;
        SetDirty();
    }

    /// <summary>
    /// Each attempt waits for its own answer, also when no custom id is held.
    /// </summary>
    public IEnumerator UnlinkCustomId(string customId = null)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("UnlinkCustomId " + customId);
        }

        if (initialized)
        {
            if (!isUnlinkRequestPending)
            {
                isUnlinkRequestPending = true;

                unlinkAttempt = 0;
                do
                {
                    unlinkAttempt++;

                    unlinkError = null;
                    SetDirty();

                    if (unlinkAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(unlinkAttempt));
                    }

                    UnlinkCustomIDRequest request = new UnlinkCustomIDRequest();
                    // Filled from the parameter, which hides the customId property, so a call with
                    // no argument sends null rather than the held id.
                    request.CustomId = customId;

                    // The held customId may already be null, so it cannot signal success; this
                    // local flag, set in the lambda, does instead.
                    bool unlinked = false;
                    PlayFabClientAPI.UnlinkCustomID(request, (UnlinkCustomIDResult result) => { unlinked = true; OnUnlinkCustomIdResult(result); }, OnUnlinkError);

                    while (!unlinked && unlinkError == null)
                    {
                        yield return null;
                    }
                }
                while (unlinkError != null && unlinkAttempt < GetMaxAttempts() && IsErrorRetryable(unlinkError));

                isUnlinkRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Unlink request is already pending.");
                StopAllCoroutines();
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnUnlinkCustomIdResult(UnlinkCustomIDResult result)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("Unlinked");
        }

        // Clears the held id whatever id the request named.
        customId = null;
        SetDirty();
    }

    void OnUnlinkError(PlayFabError error)
    {
        LogError(error, "Unlink");

        unlinkError = error;
        SetDirty();
    }

    /// <summary>
    /// Unlike the other requests, this does not check initialized. titleData is cleared first, so
    /// the wait is for this call's result.
    /// </summary>
    public IEnumerator GetTitleData()
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("GetTitleData");
        }

        if (!isGetTitleDataRequestPending)
        {
            isGetTitleDataRequestPending = true;
            titleData = null;

            getTitleDataAttempt = 0;
            do
            {
                getTitleDataAttempt++;

                getTitleDataError = null;
                SetDirty();

                if (getTitleDataAttempt > 1)
                {
                    yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getTitleDataAttempt));
                }

                GetTitleDataRequest request = new GetTitleDataRequest();
                PlayFabClientAPI.GetTitleData(request, OnGetTitleDataResult, OnGetTitleDataError);
                
                // Only null means not yet answered, so an empty dictionary still ends the wait.
                while (titleData == null && getTitleDataError == null)
                {
                    yield return null;
                }
            }
            while (getTitleDataError != null && getTitleDataAttempt < GetMaxAttempts() && IsErrorRetryable(getTitleDataError));

            isGetTitleDataRequestPending = false;
            SetDirty();
        }
        else
        {
            Debug.LogError("Get title data request is already pending.");
            StopAllCoroutines();
            yield return null;
        }
    }

    void OnGetTitleDataResult(GetTitleDataResult result)
    {
        titleData = result.Data;
        SetDirty();
    }

    void OnGetTitleDataError(PlayFabError error)
    {
        LogError(error, "GetTitleData");

        getTitleDataError = error;
        SetDirty();
    }

    /// <summary>
    /// Same retry loop as the other requests, waiting until cloudScriptUrl holds a non-empty string
    /// or an error arrives.
    /// </summary>
    public IEnumerator GetCloudScriptUrl()
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("GetCloudScriptUrl");
        }

        if (initialized)
        {
            if (!isGetCloudScriptUrlRequestPending)
            {
                isGetCloudScriptUrlRequestPending = true;
                // Cleared so the wait below is for this call's answer.
                cloudScriptUrl = null;

                getCloudScriptUrlAttempt = 0;
                do
                {
                    getCloudScriptUrlAttempt++;

                    getCloudScriptUrlError = null;
                    SetDirty();

                    if (getCloudScriptUrlAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getCloudScriptUrlAttempt));
                    }

                    GetCloudScriptUrlRequest request = new GetCloudScriptUrlRequest();
                    PlayFabClientAPI.GetCloudScriptUrl(request, OnGetCloudScriptUrlResult, OnGetCloudScriptUrlError);

                    while (string.IsNullOrEmpty(cloudScriptUrl) && getCloudScriptUrlError == null)
                    {
                        yield return null;
                    }
                }
                while (getCloudScriptUrlError != null && getCloudScriptUrlAttempt < GetMaxAttempts() && IsErrorRetryable(getCloudScriptUrlError));

                isGetCloudScriptUrlRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Get cloud script url request is already pending.");
                StopAllCoroutines();
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnGetCloudScriptUrlResult(GetCloudScriptUrlResult result)
    {
        cloudScriptUrl = result.Url;
        SetDirty();
    }

    void OnGetCloudScriptUrlError(PlayFabError error)
    {
        LogError(error, "GetCloudScriptUrl");

        getCloudScriptUrlError = error;
        SetDirty();
    }

    /// <summary>
    /// Sends one cloud script action with no retry and no pending flag, so calls may overlap;
    /// results arrive only through the callbacks, with the decoded payload handed to
    /// successCallback.
    /// </summary>
    public void RunCloudScript(string actionId, Dictionary<string, object> parameters, UnityEngine.Events.UnityAction<Dictionary<string, object>> successCallback = null, UnityEngine.Events.UnityAction<PlayFabError> errorCallback = null)
    {
        RunCloudScriptRequest request = new RunCloudScriptRequest();
        request.ActionId = actionId;
        request.Params = parameters;
        PlayFabClientAPI.RunCloudScript(request, (RunCloudScriptResult result) => OnRunCloudScriptResult(result, successCallback, errorCallback), (PlayFabError error) => OnRunCloudScriptError(error, errorCallback));
    }

    /// <summary>
    /// The encoded results are expected to be a JSON object; the assertion and the deserializer run
    /// before the success callback, so a missing or malformed payload goes to the error callback.
    /// </summary>
    void OnRunCloudScriptResult(RunCloudScriptResult result, UnityEngine.Events.UnityAction<Dictionary<string, object>> successCallback, UnityEngine.Events.UnityAction<PlayFabError> errorCallback)
    {
        Dictionary<string, object> deserializedResultsEncoded;
        try
        {
            UUnitAssert.NotNull(result.ResultsEncoded, null);

            deserializedResultsEncoded = JsonConvert.DeserializeObject<Dictionary<string, object>>(result.ResultsEncoded);
        }
        catch (Exception e)
        {
            // Any decoding failure is reported as ServiceUnavailable with the exception message
            // and is logged through OnRunCloudScriptError like a server error.
            OnRunCloudScriptError(new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = e.Message }, errorCallback);
            return;
        }
        if (successCallback != null)
		{
            successCallback(deserializedResultsEncoded);
		}
    }

    /// <summary>
    /// Logs every cloud script failure, decoding failures included, before passing it to the
    /// caller.
    /// </summary>
    void OnRunCloudScriptError(PlayFabError error, UnityEngine.Events.UnityAction<PlayFabError> errorCallback)
    {
        LogError(error, "RunCloudScript");

        if (errorCallback != null)
        {
            errorCallback(error);
        }
    }

    /// <summary>
    /// Zero is the "not yet received" marker, so it is cleared before the first request. A response
    /// with no usable serverTime ends the attempt as an error.
    /// </summary>
    public IEnumerator GetServerTime()
    {
        if (initialized)
        {
            if (!isGetServerTimeRequestPending)
            {
                isGetServerTimeRequestPending = true;

                serverTime = 0;
                SetDirty();

                getServerTimeAttempt = 0;
                do
                {
                    getServerTimeAttempt++;

                    getServerTimeError = null;
                    SetDirty();

                    if (getServerTimeAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getServerTimeAttempt));
                    }

                    // Goes through RunCloudScript, so the decoded dictionary reaches
                    // OnGetServerTimeResult and failures reach OnGetServerTimeError.
                    RunCloudScript("getServerTime", null, OnGetServerTimeResult, OnGetServerTimeError);

                    while (serverTime == 0 && getServerTimeError == null)
                    {
                        yield return null;
                    }
                }
                while (getServerTimeError != null && getServerTimeAttempt < GetMaxAttempts() && IsErrorRetryable(getServerTimeError));

                isGetServerTimeRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Get server time request is already pending.");
                StopAllCoroutines();
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnGetServerTimeResult(Dictionary<string, object> result)
    {
        if (result != null)
        {
            object timeObject = null;
            // A null result, a missing key or a value of 0 all leave serverTime at 0, which the
            // check below turns into an error.
            if (result.TryGetValue("serverTime", out timeObject))
            {
                // Convert.ToInt32 accepts the boxed long or double Json.NET produces; a value
                // outside the int range leaves serverTime at 0.
                try
                {
                    serverTime = Convert.ToInt32(timeObject);
                }
                catch (OverflowException)
                {
                }
            }
        }
        // The error made here ends the wait loop; it is retried only if ServiceUnavailable is
        // among the retryable codes.
        if (serverTime == 0)
        {
            getServerTimeError = new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = "The result holds no server time." };
        }
        SetDirty();
    }

    void OnGetServerTimeError(PlayFabError error)
    {
        LogError(error, "GetServerTime");

        getServerTimeError = error;
        SetDirty();
    }

    /// <summary>
    /// Fetches the player's user data records with the same retry loop; userData is cleared first
    /// so the wait ends on this call's answer.
    /// </summary>
    public IEnumerator GetUserData()
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("GetUserData");
        }

        if (initialized)
        {
            if (!isGetUserDataRequestPending)
            {
                isGetUserDataRequestPending = true;
                userData = null;

                getUserDataAttempt = 0;
                do
                {
                    getUserDataAttempt++;

                    getUserDataError = null;
                    SetDirty();

                    if (getUserDataAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(getUserDataAttempt));
                    }

                    GetUserDataRequest request = new GetUserDataRequest();
                    PlayFabClientAPI.GetUserData(request, OnGetUserDataResult, OnGetUserDataError);

                    while (userData == null && getUserDataError == null)
                    {
                        yield return null;
                    }
                }
                while (getUserDataError != null && getUserDataAttempt < GetMaxAttempts() && IsErrorRetryable(getUserDataError));

                isGetUserDataRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Get user data request is already pending.");
                StopAllCoroutines();
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnGetUserDataResult(GetUserDataResult result)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("Loaded from cloud. " + result.DataVersion);
        }

        userData = result.Data;
        // Storing the version here gives UpdateUserData the baseline it compares against.
        dataVersion = result.DataVersion;

        SetDirty();
    }

    void OnGetUserDataError(PlayFabError error)
    {
        LogError(error, "GetUserData");

        getUserDataError = error;
        SetDirty();
    }

    /// <summary>
    /// Sends the given key/value pairs as user data with the same retry loop. Success is seen only
    /// as dataVersion changing, because the class stores nothing else from the update result.
    /// </summary>
    public IEnumerator UpdateUserData(Dictionary<string, string> data)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("UpdateUserData");
        }

        if (initialized)
        {
            if (!isUpdateUserDataRequestPending)
            {
                isUpdateUserDataRequestPending = true;

                // Example: with dataVersion 7 captured here, the wait ends when a result reports
                // any other version, such as 8.
                uint currentDataVersion = dataVersion;
                updateUserDataAttempt = 0;
                do
                {
                    updateUserDataAttempt++;

                    updateUserDataError = null;
                    SetDirty();

                    if (updateUserDataAttempt > 1)
                    {
                        yield return new WaitForSeconds(GetRetryAttemptWaitPeriod(updateUserDataAttempt));
                    }

                    UpdateUserDataRequest request = new UpdateUserDataRequest();
                    request.Data = data;
                    PlayFabClientAPI.UpdateUserData(request, OnUpdateUserDataResult, OnUpdateUserDataError);

                    while (dataVersion == currentDataVersion && updateUserDataError == null)
                    {
                        yield return null;
                    }
                }
                while (updateUserDataError != null && updateUserDataAttempt < GetMaxAttempts() && IsErrorRetryable(updateUserDataError));

                isUpdateUserDataRequestPending = false;
                SetDirty();
            }
            else
            {
                Debug.LogError("Update user data request is already pending.");
                StopAllCoroutines();
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }
    }

    void OnUpdateUserDataResult(UpdateUserDataResult result)
    {
        if (!PlatformUtil.isEditor)
        {
            Debug.Log("Saved to cloud. " + result.DataVersion);
        }

        dataVersion = result.DataVersion;
        SetDirty();
    }

    void OnUpdateUserDataError(PlayFabError error)
    {
        LogError(error, "UpdateUserData");

        updateUserDataError = error;
        SetDirty();
    }

    /// <summary>
    /// Builds a Google Play receipt check from the parameter entries rm, pd and vc and sends it
    /// once with no retry. PurchasePrice is the int value of rm cast to uint, and both callbacks
    /// take no arguments, so callers learn only success or failure.
    /// </summary>
    public void ValidateGooglePlayPurchase(Dictionary<string, object> parameters, UnityEngine.Events.UnityAction successCallback, UnityEngine.Events.UnityAction errorCallback)
    {
        ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
        request.CurrencyCode = "RM";
        request.PurchasePrice = (uint)System.Convert.ToInt32(parameters["rm"]);
        request.ReceiptJson = parameters["pd"].ToString();
        request.Signature = parameters["vc"].ToString();
        PlayFabClientAPI.ValidateGooglePlayPurchase(request, (ValidateGooglePlayPurchaseResult result) =>
        {
            if (successCallback != null)
            {
                successCallback();
            }
        }, (PlayFabError error) =>
        {
            // Failures are logged here before errorCallback runs, as for the other requests.
            LogError(error, "ValidateGooglePlayPurchase");
            if (errorCallback != null)
            {
                errorCallback();
            }
        });
    }
}
