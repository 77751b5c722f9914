/*
 * Reports app start-up, level results and cross-promotion clicks to an analytics server through
 * form POSTs, and applies the start-up reply to the game. Awake registers the static instance, and
 * Start sends the start-up request, whose reply is parsed into version, cross-promotion and reward
 * settings that are pushed into CrossPromotion. Each request is built the same way, with game
 * type, bundle id and device id fields, and is run through the ServerCall coroutine. The device id
 * is read from Android settings on first use and then cached. CPdata holds one promoted package,
 * decides whether it may be shown or rewarded, and remembers reward clicks in PlayerPrefs.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsHandler: MonoBehaviour
{
    /// <summary>
    /// Base address for all endpoints. It is read on every access, so the environment variable wins
    /// whenever it is set; otherwise a built-in default is used.
    /// </summary>
    public static string baseUrl { get { return Environment.GetEnvironmentVariable("ANALYTICS_URL") ?? "https://analytics.example/bbls/"; } }
    public static AnalyticsHandler instance;

    /// <summary>
    /// Cached device id. The value "1" marks it as not yet fetched, and GetAndroidId checks for
    /// that value.
    /// </summary>
    private string AndroidId;
    /// <summary>
    /// Set by AnalyzeStartupData when the server announces a newer build that has been out for more
    /// than twelve hours.
    /// </summary>
    public bool NewVersionAvailable;

    void Awake()
    {
        instance = this;
        AndroidId = "1";
        NewVersionAvailable = false;
    }

    void Start()
    {
        SendStartUp();
    }

    private void SendStartUp()
    {
        // INSTL stays "1" until a start-up reply has been received once, because only the reply
        // callback sets ddinst to 1. A failed request therefore leaves it at "1" for the next
        // launch.
        string instc = PlayerPrefs.GetInt("ddinst") >= 1?"0":"1";
        string gameName = ProjectSelector.instance.ProductName;
        string BundleIdentificator = ProjectSelector.BundleId();
        string AId = GetAndroidId();
        string strVer = ProjectSelector.instance.VersionCode.ToString();

        // Runs only on a successful response; ServerCall skips it when the request reports an
        // error.
        Action<string> StartUpReply = (data) =>
        {
            PlayerPrefs.SetInt("ddinst", 1);
            AnalyzeStartupData(data);
        };

        string subLink = "on_start.php";
        string link = baseUrl + subLink;
        

        WWWForm SendData = new WWWForm();
        SendData.AddField("GID", (int)ProjectSelector.instance.CurrentGameType);
        SendData.AddField("NAME", gameName.Replace(" ","_"));
        SendData.AddField("PID", BundleIdentificator);
        SendData.AddField("AID", AId);
        SendData.AddField("INSTL", instc);
        SendData.AddField("VER", strVer);

        // A WWW built with a form body issues a POST. The request starts here, and ServerCall
        // waits on it.
        WWW www = new WWW(link, SendData);

        StartCoroutine(ServerCall(www, StartUpReply));
    }

    /// <summary>
    /// The reply is a list of records separated by '^'. Each record is a tag and a payload split by
    /// '|': V carries version info, CP a JSON array of promoted packages, and R a JSON array of
    /// reward switches.
    /// </summary>
    private void AnalyzeStartupData(string data)
    {
        try {
            string[] lines = data.Split('^');
            for (int i = 0; i < lines.Length; i++)
            {
                string[] mainValues = lines[i].Split('|');
                if (mainValues[0] == "V")
                {
                    // The payload is four dash-separated integers: server version, version start
                    // time, current server time (both in seconds) and a count that must be
                    // positive. Example: client 11, server 12, start 1000 and now 50000 give 49000
                    // seconds, which is above 43200, so the flag is set.
                    string[] versionData = mainValues[1].Split('-');
                    int serverVersion = int.Parse(versionData[0]);
                    int versionStartInSeconds = int.Parse(versionData[1]);
                    int nowInSeconds = int.Parse(versionData[2]);
                    int usersUntilServerUsers = int.Parse(versionData[3]);
                    if (ProjectSelector.instance.VersionCode < serverVersion)
                    {
                        if (usersUntilServerUsers > 0)
                        {
                            int secondsSinceVersionStart = nowInSeconds - versionStartInSeconds;
                            if (secondsSinceVersionStart > 12 * 60 * 60) // 12 Hours after server version satrtet
                            {
                                NewVersionAvailable = true;
                            }
                        }
                    }
                }
                if (mainValues[0] == "CP")
                {
                    // Each array item needs PID, PRIORITY and CPPRIORITY, and every item is
                    // appended to the CrossPromotion list.
                    JSONArray PakageJsonArray = JSONNode.Parse(mainValues[1]).AsArray;
                    for (int u = 0; u < PakageJsonArray.Count; u++)
                    {
                        CPdata cpd = new CPdata();
                        cpd.package = PakageJsonArray[u]["PID"];
                        cpd.installpriority = int.Parse(PakageJsonArray[u]["PRIORITY"]);
                        cpd.cppriority = int.Parse(PakageJsonArray[u]["CPPRIORITY"]);
                        CrossPromotion.instance.CPdatas.Add(cpd);
                    }
                }
                if (mainValues[0] == "R")
                {
                    JSONArray RvalueJsonArray = JSONNode.Parse(mainValues[1]).AsArray;
                    // The rating switch is matched against this game's own id, which is GameAcount
                    // plus 11. The entry with ID 2 controls the install reward for every game.
                    int SelfIdForRating = ProjectSelector.instance.GameAcount + 11;
                    for (int u = 0; u < RvalueJsonArray.Count; u++)
                    {
                        if (int.Parse(RvalueJsonArray[u]["ID"]) == SelfIdForRating)
                            CrossPromotion.instance.RwrdRatingEnabled = int.Parse(RvalueJsonArray[u]["VALUE"])==1;

                        if (int.Parse(RvalueJsonArray[u]["ID"]) == 2)
                            CrossPromotion.instance.RwrdInstallEnabled = int.Parse(RvalueJsonArray[u]["VALUE"]) == 1;
                    }
                }
            }
        }
        catch
        {
            // Any malformed record or number aborts the rest of the parse. Settings already
            // applied from earlier records stay in effect.
            Debug.LogError("ERROR : 5644");
        }
    }

    /// <summary>
    /// Fire-and-forget report of a finished level; the reply is ignored because ServerCall gets no
    /// callbacks.
    /// </summary>
    public void SendLevelOver(int levelIdInt, bool didWin)
    {
        string WIN = didWin?"1":"0";
        string levelId = levelIdInt.ToString();
        string gameName = ProjectSelector.instance.ProductName;
        string BundleIdentificator = ProjectSelector.BundleId();
        string AId = GetAndroidId();

        string subLink = "level_over.php";
        string link = baseUrl + subLink;

        WWWForm SendData = new WWWForm();
        SendData.AddField("GID", (int)ProjectSelector.instance.CurrentGameType);
        SendData.AddField("NAME", gameName);
        SendData.AddField("PID", BundleIdentificator);
        SendData.AddField("AID", AId);
        SendData.AddField("LVL", levelId);
        SendData.AddField("WIN", WIN);

        WWW www = new WWW(link, SendData);

        StartCoroutine(ServerCall(www));
    }

    /// <summary>
    /// Reports a click on a promoted package. The clicked package id is sent as PID in place of
    /// this app's bundle id.
    /// </summary>
    public void ClickedCP(string id)
    {
        string AId = GetAndroidId();

        string subLink = "on_click_ad.php";
        string link = baseUrl + subLink;

        WWWForm SendData = new WWWForm();
        SendData.AddField("GID", (int)ProjectSelector.instance.CurrentGameType);
        SendData.AddField("PID", id);
        SendData.AddField("AID", AId);

        WWW www = new WWW(link, SendData);

        StartCoroutine(ServerCall(www));
    }
    

    public IEnumerator ServerCall(WWW www, Action<string> callBack = null, Action callBackError = null)
    {
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            if (callBackError != null)
            {
                callBackError();
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack(www.text);
            }
        }
    }

    /// <summary>
    /// Uses Unity's Android bridge to read Settings.Secure android_id through the current
    /// activity's content resolver. The result is cached in AndroidId, so later calls skip the
    /// bridge.
    /// </summary>
    private string GetAndroidId()
    {
        if (AndroidId != "1")
            return AndroidId;

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
        AndroidId = settingsSecure.CallStatic<string>("getString", contentResolver, "android_id");
        return AndroidId;
    }

}

/// <summary>
/// One promoted package from the CP reply. A negative priority excludes the package from that
/// particular use.
/// </summary>
[System.Serializable]
public class CPdata
{
    public string package;
    public int installpriority;
    public int cppriority;

    public CPdata() { }

    /// <summary>
    /// Never promotes the running app itself.
    /// </summary>
    public bool CanUseForCP()
    {
        if (package == ProjectSelector.BundleId())
            return false;
        return cppriority >= 0;
    }

    /// <summary>
    /// A package stays eligible for the reward install until it has been clicked once, as recorded
    /// by OnClickedRewardInstall.
    /// </summary>
    public bool CanUseForRewardInstall()
    {
        if (package == ProjectSelector.BundleId())
            return false;

        if (DidClickRewardInstall())
            return false;

        return installpriority >= 0 ;
    }

    private bool DidClickRewardInstall()
    {
        return PlayerPrefs.GetInt("rwrdinst" + package) == 1;
    }

    /// <summary>
    /// Persists the click before reporting it, so the package drops out of CanUseForRewardInstall
    /// even if the report fails.
    /// </summary>
    public void OnClickedRewardInstall()
    {
        PlayerPrefs.SetInt("rwrdinst" + package, 1);
        AnalyticsHandler.instance.ClickedCP(package);
    }
}
