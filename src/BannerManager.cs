/*
 * Fetches a list of promotional banners at most once per 24-hour period, caches the list text and
 * its media files on the device, and shows a random entry as a full-screen image or video or as a
 * smaller clickable video. LoadBanner compares the current period with the one saved in
 * PlayerPrefs to choose between downloading and reading the cache, then reports through the stored
 * ready callback. Parsing fills two lists by entry type, and media files are saved through
 * pathForDocumentsFile. ShowFullBanner shows nothing until a load has succeeded. A click opens the
 * entry's store page and logs an analytics event, and OnClose hands control back through the
 * stored close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Analytics;
using UnityEngine.Video;
using Firebase.Analytics;
using UnityEngine.UI;

/// <summary>
/// The constructor ignores its Type argument, so applying this attribute adds no data.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
  public MonoPInvokeCallbackAttribute(Type type) {
  }
}

public class BannerManager : MonoBehaviourSingleton<BannerManager> {

    [SerializeField]
    private GameObject logo;
    [SerializeField]
    private GameObject logoGame;
    [SerializeField]
    private Image bannerImageFull;
    [SerializeField]
    private Image bannerImageBottom;
    [SerializeField]
    private GameObject bannerVideoFull;
    [SerializeField]
    private GameObject bannerVideoBottom;
    [SerializeField]
    private GameObject bannerVideoCustom;
    [SerializeField]
    private GameObject ButtonClose;
    [SerializeField]
    private GameObject AdsVideo;
    [SerializeField]
    private GameObject LoadingBar;

    /// <summary>
    /// Type 1 entries, shown full screen; both lists are cleared at the start of every LoadBanner.
    /// </summary>
    private List<BannerInfo> bannerList = new List<BannerInfo>();
    /// <summary>
    /// Type 2 entries, played in the smaller video slot by ShowVideoBanner.
    /// </summary>
    private List<BannerInfo> bannerListCustom = new List<BannerInfo>();

    /// <summary>
    /// Set only after a list has been parsed; while it is false ShowFullBanner just runs its
    /// callback.
    /// </summary>
    private bool ready;
    /// <summary>
    /// Gets false on any failure. Gets true after a download once every media request has answered,
    /// or from the cache when it holds at least one type 1 entry.
    /// </summary>
    private Action<bool> readyCB;
    private Action closeCB;
    /// <summary>
    /// Index into bannerListCustom of the video now playing, read by CustomVideoListener when it is
    /// clicked.
    /// </summary>
    private int currentSelectVidioCustomIndex;
    /// <summary>
    /// Once true, ShowVideoBanner does nothing for the rest of the session.
    /// </summary>
    private bool videoFailed;

    [SerializeField]
    private string url_AND = "https://banners.example/bannersetup/banner.txt";
    [SerializeField]
    private string url_IOS = "https://banners.example/bannersetup/banner.txt";

    /// <summary>
    /// Hours in one refresh period; LoadBanner and SaveBannerTime must divide by the same value for
    /// their periods to match.
    /// </summary>
    private int bannerRefreshTime = 24;


    private void Start() {
        // The manager and the shared video player are kept through scene loads, because the
        // loading scene replaces itself as soon as the banner closes.
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(AdsVideo);

        // Three characters after the first hyphen of the OS description are read as an API level;
        // below 21, video banners are off for this session.
        int apiLevel = int.Parse(SystemInfo.operatingSystem.Substring(SystemInfo.operatingSystem.IndexOf("-") + 1, 3));
        int maxApiLevel = 0;
        Debug.Log("apiLevel " + apiLevel + " " + maxApiLevel);
        if (apiLevel < 21)
        {
            videoFailed = true;
        }

        

    }

    public void ShowLogo(bool enable)
    {
        logo.SetActive(enable);
        logoGame.SetActive(enable);
        ButtonClose.SetActive(false);


        // Drops the close handler that ShowFullBanner adds, so a later show does not register it
        // twice.
        ButtonClose.GetComponent<Button>().onClick.RemoveListener(OnClose);
    }

    public void ShowLoadingBar(bool enable)
    {
        LoadingBar.SetActive(enable);
    }


    public void LoadBanner(Action<bool> callback)
    {
        // Clearing ready first stops ShowFullBanner from using half-rebuilt lists while this load
        // runs.
        ready = false;
        readyCB = callback;

        int currentBannerInfoTime = PlayerPrefs.GetInt("BannerInfo3", 0);

        // Whole periods since a fixed local epoch. With bannerRefreshTime 24 the divisor is 86400
        // seconds, so 200000 seconds gives period 2. A new period downloads the list again; the
        // same period reads the cached copy.
        TimeSpan time = DateTime.Now.ToLocalTime() - new DateTime(2019, 1, 1, 0, 0, 0, 0).ToLocalTime();
        int totalTime = (int)time.TotalSeconds;
        int sec = 3600 * bannerRefreshTime;

        int bannerInfoTime = totalTime / sec;

        bannerList.Clear();
        bannerListCustom.Clear();

        if (bannerInfoTime != currentBannerInfoTime)
        {
            StartCoroutine(GetBannerInfo());
        }
        else
        {
            StartCoroutine(GetBannerInfoLocal());
        }
    }

    IEnumerator GetBannerInfo()
    {
        UnityWebRequest www = UnityWebRequest.Get(url_AND);
        yield return www.SendWebRequest();

        // A network error leaves the saved period unchanged, so the next LoadBanner tries the
        // download again.
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
            www.Dispose();
            readyCB(false);
        }
        else
        {
            if (www.isDone)
            {
                string[] split = www.downloadHandler.text.Split('\n');
                int check = 0;
                // A list whose first line is not the number 1 counts as switched off. The cache is
                // replaced by a bare header and the period is saved, so until the next period the
                // local path finds no entries and reports false.
                if (!int.TryParse(split[0], out check))
                {
                    writeStringToFile("1\n", "bannerinfo3.txt");
                    SaveBannerTime();
                    www.Dispose();
                    readyCB(false);
                    yield break;
                }

                if (check != 1)
                {
                    writeStringToFile("1\n", "bannerinfo3.txt");
                    SaveBannerTime();
                    www.Dispose();
                    readyCB(false);
                    yield break;
                }
                else
                {
                    writeStringToFile(www.downloadHandler.text, "bannerinfo3.txt");
                }

                // The period is saved and success reported only after every media download has
                // answered. An empty type 1 list still reports true here, and ShowFullBanner then
                // closes at once.
                ParseData(split, result => {
                    SaveBannerTime();
                    ready = true;
                    www.Dispose();
                    readyCB(true);
                });
            }
        }

    }




    /// <summary>
    /// Reads the lines after the header as triples of type, media URL and product ID. It starts one
    /// download per URL and calls finish once the count of pending downloads is back to zero.
    /// </summary>
    private void ParseData(string[] getData, Action<int> finish)
    {

        int checkCount = 0;
        BannerInfo bannerinfo = null;
        int first = 1;
        try
        {
            for (int i = first; i < getData.Length; i++)
            {
                getData[i] = getData[i].Replace("\r", "");
                if (getData[i].Length > 0)
                {
                    // The slot in a triple comes from the line's position, so a blank line still
                    // uses up a slot.
                    if ((i - first) % 3 == 0)
                    {
                        bannerinfo = new BannerInfo();
                        // A type line that is not a number throws, and the catch ends parsing with
                        // a false report.
                        bannerinfo.bannerType = int.Parse(getData[i]);
                    }
                    else if ((i - first) % 3 == 1)
                    {
                        bannerinfo.url = getData[i];
                        checkCount++;
                        // Each download coroutine first yields on its web request, so no callback
                        // runs before this loop ends and checkCount holds the full count. Failed
                        // downloads count down too. Example: two URLs raise the count to 2, and
                        // finish runs after the second reply.
                        StartCoroutine(DownloadResFile(bannerinfo, (result) =>
                        {
                            checkCount--;
                            if (checkCount == 0)
                            {
                                finish?.Invoke(1);
                            }
                        }));
                    }
                    else if ((i - first) % 3 == 2)
                    {
                        bannerinfo.productID = getData[i];
                        // Types other than 1 and 2 still download their media but join neither
                        // list.
                        if (bannerinfo.bannerType == 1)
                        {
                            bannerList.Add(bannerinfo);
                        }
                        else if (bannerinfo.bannerType == 2)
                        {
                            bannerListCustom.Add(bannerinfo);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // Downloads already started must not report success after this failure.
            finish = null;
            readyCB(false);
        }

        // With no media line no download reports back, so the list is finished here.
        if (checkCount == 0)
        {
            finish?.Invoke(1);
        }
    }

    /// <summary>
    /// Rebuilds the lists from the cached text without network access. File names come from the
    /// URLs, so they match what DownloadResFile saved.
    /// </summary>
    IEnumerator GetBannerInfoLocal()
    {
        string textFromFile = readStringFromFile("bannerinfo3.txt");
        if (textFromFile == null)
        {
            readyCB(false);
            yield break;
        }

        string[] checkSplit = textFromFile.Split('\n');
        int check = 0;
        if (!int.TryParse(checkSplit[0], out check))
        {
            readyCB(false);
            yield break;
        }

        if (check != 1)
        {
            readyCB(false);
            yield break;
        }

        if (!ParseDataLocal(checkSplit))
        {
            yield break;
        }
        ready = true;

        // Only full-screen entries count as success; a cache holding only type 2 entries fills
        // bannerListCustom but reports false.
        if (bannerList.Count > 0)
        {
            readyCB(true);
        }
        else
        {
            readyCB(false);
        }

    }

    /// <summary>
    /// Same triple layout as ParseData, without downloads. On failure it has already reported false
    /// through readyCB, so the caller must not report again.
    /// </summary>
    private bool ParseDataLocal(string[] getData)
    {
        BannerInfo bannerinfo = null;
        int first = 1;
        try
        {
            for (int i = first; i < getData.Length; i++)
            {
                getData[i] = getData[i].Replace("\r", "");
                if (getData[i].Length > 0)
                {
                    if ((i - first) % 3 == 0)
                    {
                        bannerinfo = new BannerInfo();
                        bannerinfo.bannerType = int.Parse(getData[i]);
                    }
                    else if ((i - first) % 3 == 1)
                    {
                        bannerinfo.url = getData[i];
                        string fileName = bannerinfo.url.Substring(bannerinfo.url.LastIndexOf("/") + 1);
                        bannerinfo.fileName = fileName;
                    }
                    else if ((i - first) % 3 == 2)
                    {
                        bannerinfo.productID = getData[i];
                        if (bannerinfo.bannerType == 1)
                        {
                            bannerList.Add(bannerinfo);
                        }
                        else if (bannerinfo.bannerType == 2)
                        {
                            bannerListCustom.Add(bannerinfo);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            readyCB(false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Saves the response body under the URL's last segment, replacing any earlier copy. Calls
    /// finish(1) when saved and finish(0) on a network or HTTP error or when no path can be built.
    /// </summary>
    IEnumerator DownloadResFile(BannerInfo info, Action<int> finish)
    {
        UnityWebRequest www = UnityWebRequest.Get(info.url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            finish(0);
        }
        else
        {
            // The last path segment is the local name, so two URLs that end the same way share one
            // file.
            string name = info.url.Substring(info.url.LastIndexOf("/") + 1);

            string path = pathForDocumentsFile(name);

            if (path == null)
            {
                // An empty name matches none of the extensions ShowFullBanner checks.
                info.fileName = "";
                finish(0);
            }
            else
            {
                File.WriteAllBytes(path, www.downloadHandler.data);
                info.fileName = name;
                finish(1);
            }
        }
        www.Dispose();
    }


    /// <summary>
    /// Shows one random type 1 entry as an image or a video, chosen by the extension in its file
    /// name. When nothing can be shown, the close callback runs right away so the caller can
    /// continue.
    /// </summary>
    public void ShowFullBanner(Action closeCallback)
    {

        if (!ready)
        {
            closeCallback?.Invoke();
            return;
        }

        // Kept for OnClose, which runs it when the close button or the banner itself is clicked.
        closeCB = closeCallback;
        if (bannerList.Count == 0)
        {
            closeCallback?.Invoke();
            return;
        }

        logoGame.SetActive(false);
        LoadingBar.SetActive(false);
        ButtonClose.SetActive(true);
        // Added once per show; OnClose and ShowLogo remove it again.
        ButtonClose.GetComponent<Button>().onClick.AddListener(OnClose);

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // The integer Range excludes its upper bound, so the index is valid for the non-empty list
        // checked above.
        int selectIndex = UnityEngine.Random.Range(0, bannerList.Count);
        try
        {
            // Contains is used rather than a suffix test, so any name holding the extension text
            // matches.
            if (bannerList[selectIndex].fileName.Contains(".jpg") || bannerList[selectIndex].fileName.Contains(".png"))
            {
                bannerImageFull.gameObject.SetActive(true);

                bannerVideoFull.SetActive(false);

                string path = pathForDocumentsFile(bannerList[selectIndex].fileName);
                if (path == null)
                {
                    closeCallback?.Invoke();
                    return;
                }
                byte[] bytes = File.ReadAllBytes(path);
                // LoadImage resizes the 1x1 placeholder to the decoded image, and that size then
                // sets the sprite's rectangle.
                Texture2D texture2D = new Texture2D(1, 1);
                texture2D.LoadImage(bytes);

                Rect rect = new Rect(0, 0, texture2D.width, texture2D.height);
                bannerImageFull.sprite = Sprite.Create(texture2D, rect, new Vector2(0.5f, 0.5f), 100);

                // Clearing earlier handlers keeps one click from opening several pages after
                // repeated shows.
                bannerImageFull.GetComponent<Button>().onClick.RemoveAllListeners();
                bannerImageFull.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", bannerList[selectIndex].productID));
                    SendUnityEvent(bannerList[selectIndex].productID, bannerList[selectIndex].url);
                    OnClose();
                });

                ShowLoadingBar(false);
            }
            else if (bannerList[selectIndex].fileName.Contains(".mp4") || bannerList[selectIndex].fileName.Contains(".avi"))
            {

                bannerImageFull.gameObject.SetActive(false);
                bannerVideoFull.SetActive(true);

                // One video player serves both the full-screen and the custom video slots.
                AdsVideo.GetComponent<VideoPlayer>().source = VideoSource.Url;
                string path = pathForDocumentsFile(bannerList[selectIndex].fileName);
                if (path == null)
                {
                    closeCallback?.Invoke();
                    return;
                }
                AdsVideo.GetComponent<VideoPlayer>().url = path;
                AdsVideo.GetComponent<VideoPlayer>().Play();


                bannerVideoFull.GetComponent<Button>().onClick.RemoveAllListeners();
                bannerVideoFull.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", bannerList[selectIndex].productID));
                    SendUnityEvent(bannerList[selectIndex].productID, bannerList[selectIndex].url);
                    OnClose();
                });

                ShowLoadingBar(false);
            }
        }
        catch (Exception e)
        {
            // Any failure while loading or showing the media is logged as an analytics event and
            // ends the banner through the callback.
            FirebaseAnalytics.LogEvent("ShowFullBanner  Error", e.Message, 0);
            closeCallback?.Invoke();
        }
    }

    public void writeStringToFile(string str, string filename)
    {
        string path = pathForDocumentsFile(filename);
        if (path != null)
        {
            // FileMode.Create truncates an existing file, so each write replaces the whole
            // content.
            FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(file);
            sw.Write(str);
            sw.Close();
            file.Close();
        }
    }

    /// <summary>
    /// Returns null when no path can be built or the file is absent; GetBannerInfoLocal treats that
    /// as no cache.
    /// </summary>
    public string readStringFromFile(string filename)
    {
        string path = pathForDocumentsFile(filename);

        if (path != null && File.Exists(path))
        {
            FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(file);
            string str = sr.ReadToEnd();
            sr.Close();
            file.Close();

            return str;
        }

        return null;
    }

    /// <summary>
    /// Drops the last folder of the platform's data path. On iOS it then adds Documents; on Android
    /// it uses the parent folder directly; elsewhere it uses the parent of the app data folder.
    /// Example: on Android a persistent path of /a/b/files and x.txt give /a/b/x.txt. Any exception
    /// yields null, which every caller checks.
    /// </summary>
    public string pathForDocumentsFile(string filename)
    {
        string path = null;
        //iOS
        try
        {

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path = Application.persistentDataPath;
                path = path.Substring(0, path.LastIndexOf('/')); //Out of Data Folder in MobileDevice[ write enable]
                path = Path.Combine(Path.Combine(path, "Documents"), filename);
            }
            //Android    
            else if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath;
                path = path.Substring(0, path.LastIndexOf('/')); //Out of Data Folder in MobileDevice[ write enable]
                path = Path.Combine(path, filename);
            }
            else
            {
                string appPath = Application.dataPath;
                appPath = appPath.Substring(0, appPath.LastIndexOf('/')); //In parent-folder Data.
                path = Path.Combine(appPath, filename);
            }
        }
        catch (Exception)
        {
            path = null;
        }
        return path;
    }

    /// <summary>
    /// Stores the current period, computed as in LoadBanner, so the next load within the same
    /// period reads the cache.
    /// </summary>
    private void SaveBannerTime()
    {
        TimeSpan time = DateTime.Now.ToLocalTime() - new DateTime(2019, 1, 1, 0, 0, 0, 0).ToLocalTime();
        int totalTime = (int)time.TotalSeconds;
        int sec = 3600 * bannerRefreshTime;
        totalTime = totalTime / sec;

        PlayerPrefs.SetInt("BannerInfo3", totalTime);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Callers pass the product ID as url and the media URL as img, so the event's parameters hold
    /// those values.
    /// </summary>
    private void SendUnityEvent(string url, string img)
    {
        string eventName = "clickBanner";
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("url", url);
        param.Add("img", img);
        Analytics.CustomEvent(eventName, param);
    }

    /// <summary>
    /// The close callback runs before the banner is hidden.
    /// </summary>
    private void OnClose()
    {
        closeCB?.Invoke();

        bannerImageFull.gameObject.SetActive(false);
        bannerVideoFull.SetActive(false);
        ButtonClose.SetActive(false);
        ButtonClose.GetComponent<Button>().onClick.RemoveListener(OnClose);

    }



    /// <summary>
    /// Shows or hides a random type 2 video in the smaller slot. It does nothing when there are no
    /// such entries or video banners are off.
    /// </summary>
    public void ShowVideoBanner(bool enable)
    {
        if (bannerListCustom.Count == 0)
            return;

        if (videoFailed)
            return;

        if (enable)
        {
            try
            {
                bannerVideoCustom.SetActive(true);

                int selectIndex = UnityEngine.Random.Range(0, bannerListCustom.Count);

                AdsVideo.GetComponent<VideoPlayer>().source = VideoSource.Url;
                string path = pathForDocumentsFile(bannerListCustom[selectIndex].fileName);
                if (path == null)
                {
                    return;
                }
                AdsVideo.GetComponent<VideoPlayer>().url = path;
                AdsVideo.GetComponent<VideoPlayer>().Play();

                currentSelectVidioCustomIndex = selectIndex;
                // Removing before adding keeps exactly one click handler, however often the video
                // is shown.
                bannerVideoCustom.GetComponent<Button>().onClick.RemoveListener(CustomVideoListener);
                bannerVideoCustom.GetComponent<Button>().onClick.AddListener(CustomVideoListener);
            }
            catch (Exception)
            {
                bannerVideoCustom.SetActive(false);
                videoFailed = true;
            }
        }
        else
        {
            bannerVideoCustom.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the store page and logs a click for the video now playing, and leaves the video on
    /// screen.
    /// </summary>
    private void CustomVideoListener()
    {
        Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", bannerListCustom[currentSelectVidioCustomIndex].productID));
        SendUnityEvent(bannerListCustom[currentSelectVidioCustomIndex].productID, bannerListCustom[currentSelectVidioCustomIndex].url);
    }

    /// <summary>
    /// One list entry: bannerType picks the list, and fileName is the local media name set by the
    /// download or taken from the URL.
    /// </summary>
    private class BannerInfo
    {
        public int bannerType;
        public string url;
        public string fileName;
        public string productID;
    }

}
