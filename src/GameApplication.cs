using ICSharpCode.SharpZipLib.Zip;
using Game.Resource;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Json;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

#region 应用程式入口
//应用程式入口
public class GameApplication : MonoBehaviour
{
    public IHotFixMain HotFix { get; set; }
    public static GameApplication Instance { get; set; }
    public GameModel.Net.SocketClient MainSocketClient { get; set; }
    public GameModel.Net.SocketClient SceneSocketClient { get; set; }
    public int ClientVersion = 0;

    [SerializeField]
    public string GameModelVersion
    {
        get
        {
            return HotFix.GameModelVersion;
        }
    }

    public Action<object, object> OnSendMessage;
    public Action<object, object> OnReceiveMessage;

    public string platform = "BelveTia";

    public HotFixType hotFixType = HotFixType.Reflector;

    public ResourceLoadMode resourceLoadMode = ResourceLoadMode.Start;

    public int PublishVersion = 0;

    public int showPublishVersion = 0;
    public int MinClientVersion = 0;
    public bool ShowGraphicsDeviceInfo = true;

    public Action OnMainSocketConnected;

    public Action OnMainSocketDisconnected;

    public Action OnSceneSocketConnected;
    public Action<int, string> OnSceneSocketConnectError;

    public Action OnSceneSocketDisconnected;

    public Canvas startUIRoot;
    public GameObject startErrorRoot;
    public Button quitButton;
    public Button retryButton;
    public Text startErrorText;
    public Text retryButtonText;
    public Action retryAction;
    CheckUpdate checkUpdate;
    public JsonObject BaseConfig;
    public JsonObject RemoteConfig;
    public bool UsePDB;
    public bool ShowErrorMessage;
    public bool LogViewReporter;
    byte _ClientVersionSource;
    public Image startMask;
    public Action OnUpdate;
    public Action OnLateUpdate;
    public Action DrawGizmos;
    public Action DrawGUI;
    int thisByteCommandsCount;
    public Action<bool> OnGamePause;
    public Action<string, Action, Action, string> OnShowMessageBox;

    public void TryConnect(string ip, int port)
    {
        GameUtility.Debugger.LogWarning(() => { return "tryConnect " + ip + ":" + port; });
        if (MainSocketClient != null)
        {
            if (MainSocketClient.IsConnecting)
            {
                return;
            }
            MainSocketClient.Close();
            MainSocketClient = null;
        }
        MainSocketClient = new GameModel.Net.SocketClient(ip, port);
        try
        {
            MainSocketClient.ConnectedCallback = MainSocketConnected;
            MainSocketClient.DisconnectedCallback = MainSocketDisconnected;
            MainSocketClient.TryConnect();
        }
        catch (Exception e)
        {
            GameUtility.Debugger.LogError(() => { return e.Message + e.StackTrace; });
        }
    }
    void MainSocketDisconnected()
    {
        MainSocketClient.ConnectedCallback = null;
        MainSocketClient.DisconnectedCallback = null;
        if (OnMainSocketDisconnected != null)
        {
            OnMainSocketDisconnected();
        }
    }
    void MainSocketConnected()
    {
        GameUtility.Debugger.Log(() => { return "MainSocketConnected"; }, GameUtility.DebugLevel.Debug);
        if (OnMainSocketConnected != null)
        {
            GameUtility.Debugger.Log(() => { return "MainSocketBeginOnConnected"; }, GameUtility.DebugLevel.Debug);
            OnMainSocketConnected();
        }
    }

    public int DeviceType { get; set; }
    public string DeviceModel { get; set; }

    public string DeviceID { get; set; }
    public string DeviceName { get; set; }
    public string HDID { get; set; }
    public JsonArray MacAddresses { get; set; }

    public void Retry()
    {
        if (retryAction != null)
        {
            retryAction();
        }
    }

    public void ShowQuit(string msg, Action okAction = null, Action cancelAction = null, string actionName = "取消")
    {
        startUIRoot.gameObject.SetActive(true);

        startErrorRoot.gameObject.SetActive(true);
        startErrorRoot.transform.SetAsLastSibling();

        quitButton.gameObject.SetActive(true);
        retryButton.gameObject.SetActive(true);
        retryButtonText.text = actionName;

        if (cancelAction != null)
        {
            retryButton.onClick.RemoveAllListeners();
            retryButton.onClick.AddListener(() => { cancelAction(); });
        }
        else
        {
            retryButton.onClick.RemoveAllListeners();
            retryButton.onClick.AddListener(Retry);
        }

        if (okAction != null)
        {
            quitButton.onClick.RemoveAllListeners();
            quitButton.onClick.AddListener(() => { okAction(); });
        }
        else
        {
            quitButton.onClick.RemoveAllListeners();
            quitButton.onClick.AddListener(QuitGame);
        }

        if (startErrorText != null)
        {
            startErrorText.text = msg;
        }
    }

    async Task GetDeviceInfo()
    {
#if (UNITY_EDITOR_WIN || UNITY_STANDALONE_WIN || UNITY_IPHONE || UNITY_EDITOR_MAC) && !UNITY_WEBGL
        DeviceType = (int)SystemInfo.deviceType;
        DeviceID = SystemInfo.deviceUniqueIdentifier;
        DeviceName = SystemInfo.deviceName;
        DeviceModel = SystemInfo.deviceModel;
        MacAddresses = new JsonArray();
        var adapters = NetworkInterface.GetAllNetworkInterfaces();
        foreach (var adapter in adapters)
        {
            var addr = adapter.GetPhysicalAddress().ToString();
            if (!string.IsNullOrEmpty(addr))
            {
                var jo = new JsonObject();
                jo["Description"] = adapter.Description;
                jo["NetworkInterfaceType"] = adapter.NetworkInterfaceType.ToString();
                jo["Address"] = addr;
                MacAddresses.Add(jo);
            }
        }

        var info = new StringBuilder();

        info.Append("Type:").Append(DeviceType).Append(" Model:").Append(DeviceModel).Append(" Name:").Append(DeviceName).Append(" :ID").Append(DeviceID);
        LoggerProvider.Temp.Write(info.ToString());

        if (ShowGraphicsDeviceInfo)
        {
            gameObject.AddComponent<ShowDeviceInfo>();
        }
#endif
        var p = await RunProcessAsync("wmic diskdrive get serialnumber");
        var sn = p?.StandardOutput.ReadToEnd() ?? string.Empty;
        p?.Dispose();
        HDID = sn.Replace("SerialNumber", string.Empty).Replace('\n', ' ').Replace('\r', ' ').Trim();
        GameUtility.Debugger.LogWarning(() => "HDID:" + HDID);
    }

    private string RunCmd(string command)
    {
#if (UNITY_EDITOR_WIN || UNITY_STANDALONE_WIN || UNITY_IPHONE || UNITY_EDITOR_MAC) && !UNITY_WEBGL
        try
        {
            var p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.Arguments = "/c " + command;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.StandardOutputEncoding = Encoding.ASCII;
            p.StartInfo.StandardErrorEncoding = Encoding.ASCII;
            p.Start();
            var sr = p.StandardOutput.ReadToEnd();
            p.Close();
            return sr;
        }
        catch (Exception f)
        {
            return "error " + f.Message;
        }
#else
        return "";
#endif
    }

    public static async Task<Process> RunProcessAsync(string command)
    {
#if (UNITY_EDITOR_WIN || UNITY_STANDALONE_WIN || UNITY_IPHONE || UNITY_EDITOR_MAC) && !UNITY_WEBGL
        var process = new Process();
        process.StartInfo.FileName = "cmd.exe";
        process.StartInfo.Arguments = "/c " + command;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardInput = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.StandardOutputEncoding = System.Text.Encoding.ASCII;
        process.StartInfo.StandardErrorEncoding = System.Text.Encoding.ASCII;
        process.Start();
        GameUtility.Debugger.LogWarning(() => "RunProcessAsync Before fc:" + Time.frameCount, GameUtility.DebugLevel.Verbose);
        await process;
        GameUtility.Debugger.LogWarning(() => "RunProcessAsync After fc:" + Time.frameCount, GameUtility.DebugLevel.Verbose);
        return process;
#else
        return null;
#endif
    }

    void SetApplicationParams()
    {
        // 后台加载线程的优先级设成较高
        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
        // 屏幕休眠时间设置
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // 应用在后台是否继续
        Application.runInBackground = true;
        // 监听日志回调
        Application.logMessageReceived += LogCallback;
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Application.targetFrameRate = 0;
        }
        else
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.targetFrameRate = 45;
        }
        else
        if (SystemInfo.systemMemorySize > 10000)
        {
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
    }


    //开启线程执行耗时操作
    public void StartThread(Action doaction)
    {
        Thread thread = new Thread(new ThreadStart(doaction));
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>
    /// 直接跳转到浏览器打开指定链接
    /// </summary>
    /// <param name="url"></param>
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void UnZipDir(string zipFileName, string extractLocation, bool overWrite)
    {
        string ExtractLocation = extractLocation;//解压到的目录
        if (!ExtractLocation.EndsWith("/"))
        {
            ExtractLocation += "/";
        }

        string basePath = Path.GetFullPath(ExtractLocation);

        ZipInputStream s = new ZipInputStream(new MemoryStream(FileHelp.Read(zipFileName)));

        ZipEntry theEntry;
        while ((theEntry = s.GetNextEntry()) != null)
        {
            string directoryName = string.Empty;
            string pathToZip = string.Empty;
            string fileName = string.Empty;
            pathToZip = theEntry.Name;
            if (pathToZip != string.Empty)
                directoryName = Path.GetDirectoryName(pathToZip) + "/";

            fileName = Path.GetFileName(pathToZip);

            if (!IsInsideFolder(basePath, ExtractLocation + directoryName))
            {
                continue;
            }

            System.IO.Directory.CreateDirectory(ExtractLocation + directoryName);
            if (fileName != String.Empty)
            {
                if (!IsInsideFolder(basePath, ExtractLocation + directoryName + fileName))
                {
                    continue;
                }
                if ((File.Exists(ExtractLocation + directoryName + fileName) && overWrite) || (!File.Exists(ExtractLocation + directoryName + fileName)))
                {
                    using (FileStream streamWriter = File.Create(ExtractLocation + directoryName + fileName))
                    {
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);

                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }

                    }
                }
            }
        }
        s.Close();
    }

    private static bool IsInsideFolder(string basePath, string path)
    {
        string fullPath = Path.GetFullPath(path);
        string baseWithSeparator = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullWithSeparator = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return fullWithSeparator.StartsWith(baseWithSeparator, StringComparison.Ordinal);
    }

    void Awake()
    {
        try
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            GameModel.Net.SocketClient.OnShowError = m => { ShowMessageBox(m, null, null, "确定"); };
            if (quitButton != null)
            {
                quitButton.onClick.AddListener(QuitGame);
            }
            if (retryButton != null)
            {
                retryButton.onClick.AddListener(Retry);
            }

            LogConstant.Initialize();
            InitializeConfig();
            if (LogViewReporter)
            {
                InitLogViewReporter();
            }
            SetApplicationParams();


            CheckDownloadClientConfig();

            GameUtility.Debugger.Log(()=> 
                  "BundleRoot:" + ResourceConstant.AssetBundleRoot + " CacheRoot:" + ResourceConstant.AssetBundleCacheRoot,
                GameUtility.DebugLevel.Debug);

            HideSplash();

            gameObject.AddComponent<SetScreenMode>();

            Analysis.ReportShow();

            GetDeviceInfo().WrapErrors();
        }
        catch (Exception e)
        {
            GameUtility.Debugger.LogError(() => { return e.Message + e.StackTrace; });
            ShowQuit(e.Message, null, null, "取消");
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    void InitLogViewReporter()
    {
        var obj = new GameObject();
        obj.name = "LogViewReporter";
        obj.GetOrAddComponent<LogViewReporter>();
    }
    void HideSplash()
    {
        if (Application.platform.Equals(RuntimePlatform.Android))
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    currentActivity.Call("HideSplash");
                }
            }
        }
    }

    public static void QuitGame()
    {
        GameUtility.Debugger.Log(() => {
            return "TryQuitGame";
        });
        Application.Quit();
    }

    void GameReady()
    {
        GameUtility.Debugger.Log(() => {
            return "ResourceLoadMode " + resourceLoadMode + " " + PublishVersion + " " + ClientVersion;
        });
        if (resourceLoadMode == ResourceLoadMode.OnDemand)
        {
            var resourceLoader = CreateResourceLoader<ResourceMap>();
            resourceLoader.OnInitializeSuccess = InitializeHotfix;
            var loading = Instantiate(Resources.Load<GameObject>("ResourceMapLoading"));
            loading.transform.SetParent(startUIRoot.transform, false);
            ResourceMap.OnDownloadFail = (spec) =>
            {
                ShowQuit("加载资源出错！" + spec.Name, null, null, "取消");
            };
        }
        else
        {
            GameUtility.Debugger.Log(() => { return "AddCheckUpdate"; }, GameUtility.DebugLevel.Verbose);
            var resourceLoader = CreateResourceLoader<ResourceLoader>();
            if (resourceLoadMode == ResourceLoadMode.Start && PublishVersion >= ClientVersion)
            {
                checkUpdate = startUIRoot.gameObject.AddComponent<CheckUpdate>();
            }
            else
            {
                GameUtility.Debugger.Log(() => { return "InitializeHotfix"; }, GameUtility.DebugLevel.Verbose);
                InitializeHotfix();
            }
        }
        RegisterForNotifications();
    }

    void RegisterForNotifications()
    {
    }

    T CreateResourceLoader<T>() where T : ResourceLoaderBase
    {
        var resourceLoader = gameObject.AddComponent<T>();
        ResourceManager.Loader = resourceLoader;
        return resourceLoader;
    }

    void DeleteDictAndFiles(DirectoryInfo directory, bool isRoot = true)
    {
        FileInfo[] files = directory.GetFiles();
        foreach (FileInfo file in files)//删除该目录下的所有文件
        {
            file.Delete();
        }
        DirectoryInfo[] subdirectories = directory.GetDirectories();
        foreach (DirectoryInfo subdirectory in subdirectories)
        {
            DeleteDictAndFiles(subdirectory, false);
        }
        files = directory.GetFiles();
        subdirectories = directory.GetDirectories();
        if (isRoot)
            GameUtility.Debugger.Log(() => { return "DeleteDictAndFiles Over. left file:" + files.Length + " direct:" + subdirectories.Length; });
    }

    public void LogCallback(string condition, string stackTrace, LogType type)
    {
    }

    bool isDownloadClientConfig = true;

    public bool IsDownloadClientConfig
    {
        get { return isDownloadClientConfig; }
        set { isDownloadClientConfig = value; }
    }

    void InitializeConfig()
    {
        var configContent = FileHelp.ReadString("ClientConfig.txt");
        if (!string.IsNullOrEmpty(configContent))
        {
            BaseConfig = DeserializeConfig(configContent);
        }
        CheckDebugConfig();
    }

    JsonObject DeserializeConfig(string cs)
    {
        var jc = GameModel.Json.JsonSerializer.Deserialize(cs) as JsonObject;

        if (jc.ContainsKey("WebRoot"))
        {
            ResourceConstant.WebRoot = jc["WebRoot"].ToString();
        }
        if (jc.ContainsKey("CacheAsset"))
        {
            ResourceConstant.CacheAsset = (bool)jc["CacheAsset"];
        }
        if (jc.ContainsKey("HotFixType"))
        {
            hotFixType = (HotFixType)(int)jc["HotFixType"];
        }
        if (jc.ContainsKey("ResourceLoadMode"))
        {
            resourceLoadMode = (ResourceLoadMode)(int)jc["ResourceLoadMode"];
        }
        if (jc.ContainsKey("ClientVersion"))
        {
            ClientVersion = (int)jc["ClientVersion"];
            _ClientVersionSource = 1;
        }
        if (jc.ContainsKey("ConfigURL"))
        {
            var confs = jc["ConfigURL"] as JsonArray;
            if (configURLs.Length < confs.Count)
            {
                configURLs = new string[confs.Count];
            }
            for (int i = 0; i < confs.Count; i++)
            {
                configURLs[i] = confs[i].ToString();
            }
        }
        if (jc.ContainsKey("Platform"))
        {
            platform = jc["Platform"].ToString();
        }
        if (jc.ContainsKey("DownloadClientConfig"))
        {
            IsDownloadClientConfig = (bool)jc["DownloadClientConfig"];
        }
        if (jc.ContainsKey("UsePDB"))
        {
            UsePDB = (bool)jc["UsePDB"];
        }
        if (jc.ContainsKey("ShowErrorMessage"))
        {
            ShowErrorMessage = (bool)jc["ShowErrorMessage"];
        }
        if (jc.ContainsKey("DebugLevel"))
        {
            GameUtility.Debugger.debugLevel = (int)jc["DebugLevel"];
        }
        if (jc.ContainsKey("ShowGraphicsDeviceInfo"))
        {
            ShowGraphicsDeviceInfo = (bool)jc["ShowGraphicsDeviceInfo"];
        }
        if (jc.ContainsKey("IOSSuffix"))
        {
            ResourceConstant.IOSSuffix = jc["IOSSuffix"].ToString();
        }
        if (jc.ContainsKey("DecrypeKey"))
        {
            ResourceConstant.CryptoKey = jc["DecrypeKey"].ToString();
        }
        if (jc.ContainsKey("LogViewReporter"))
        {
            LogViewReporter = (bool)jc["LogViewReporter"];
        }

        return jc;
    }

    void CheckDebugConfig()
    {
        var configContent = FileHelp.ReadString("DebugConfig.txt");
        if (!string.IsNullOrEmpty(configContent))
        {
            var jc = DeserializeConfig(configContent);
            foreach (var pair in jc)
            {
                BaseConfig[pair.Key] = pair.Value;
            }
        }
    }

    void CheckDownloadClientConfig()
    {
        var checkedPublishVersion = PlayerPrefs.GetInt("CheckedPublishVersion");
        GameUtility.Debugger.LogWarning(() => string.Format("check version: checkedPublishVersion {0}, ClientVersion: {1}", checkedPublishVersion, ClientVersion));
        if (IsDownloadClientConfig)
        {
            DownloadClientConfig((m) =>
            {
                if (CheckGameVersion(m))
                {
                    GameReady();
                }
            });
        } else {
            PublishVersion = ClientVersion;
            GameReady();
        }
    }

    void DownloadClientConfig(Action<string> onDownloadSuccess)
    {
        if (configURLIndex >= configURLs.Length)
        {
            ShowQuit("网络异常，是否重试?", CheckDownloadClientConfig, null, "取消");
            configURLIndex = 0;
            return;
        }
        var finalURL = configURLs[configURLIndex] + "?platform=" + platform;
        HttpUtility.Request(finalURL, (r) =>
           {
               try
               {
                   var res = r.downloadHandler.text;
                   GameUtility.Debugger.Log(() => "CheckDownloadClientConfig success " + finalURL + "=>" + r.responseCode + " " + res, GameUtility.DebugLevel.Debug);
                   onDownloadSuccess(res);
               }
               catch (Exception ex)
               {
                   ShowQuit(finalURL + "解析数据出错,P:" + platform + " r:" + r.downloadHandler.text + " e:" + ex.Message, CheckDownloadClientConfig, null, "取消");
               }
           }, (r) =>
           {
               GameUtility.Debugger.LogError(() => "CheckDownloadClientConfig fail" + finalURL + "=>" + r.responseCode + r.error);
               configURLIndex++;
               DownloadClientConfig(onDownloadSuccess);
           }, 3, 15);
    }

    bool CheckGameVersion(string msg)
    {
        RemoteConfig = GameModel.Json.JsonSerializer.Deserialize(msg)["data"] as JsonObject;
        ResourceConstant.WebRoot = RemoteConfig["WebRoot"].ToString();
        if (RemoteConfig.ContainsKey("PublishVersion"))
        {
            PublishVersion = (int)RemoteConfig["PublishVersion"];
        }
        if (RemoteConfig.ContainsKey("MinClientVersion"))
        {
            MinClientVersion = (int)RemoteConfig["MinClientVersion"];
        }
        if (RemoteConfig.ContainsKey("ShowPublishVersion"))
        {
            showPublishVersion = (int)RemoteConfig["ShowPublishVersion"];
        }
        if (ClientVersion < MinClientVersion)
        {
            var newVersionURL = "https://game-portal.example/misc/download";
            var msg2show = $"当前客户端版本({_ClientVersionSource}-{ClientVersion})过低,请重新下载!";
            if (RemoteConfig.ContainsKey("NewVersionURL"))
            {
                newVersionURL = (string)RemoteConfig["NewVersionURL"];
            }
            if (RemoteConfig.ContainsKey("NewVersionMessage"))
            {
                msg2show = (string)RemoteConfig["NewVersionMessage"];
            }
            if (string.IsNullOrEmpty(newVersionURL))
            {
                ShowQuit(msg2show, null, null, "取消");
            }
            else
            {
                ShowQuit(msg2show, () => { Application.OpenURL(newVersionURL); }, null, "立即更新");
            }
            return false;
        }
        return true;
    }

    public void HideLoadingMask()
    {
        if (startMask != null)
        {
            Destroy(startMask.gameObject);
        }
        if (checkUpdate != null)
        {
            checkUpdate.HideUpdateMask();
        }
        if (startErrorRoot != null && startErrorRoot.activeSelf)
        {
            startErrorRoot.SetActive(false);
        }
    }

    public void InitializeHotfix()
    {
        LoggerProvider.Temp.Write("Start InitializeHotfix ");
        CreateHotFix();
    }

    private void CreateHotFix()
    {
        LoggerProvider.Temp.Write("try add HotFix " + hotFixType);
        try
        {

            if (hotFixType == HotFixType.ILRunTime
                || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                HotFix = gameObject.AddComponent<HotFixILRunTime>();
                LoggerProvider.Temp.Write("add HotFixILRunTime");
            }
            else
            {
                HotFix = gameObject.AddComponent<HotFixReflector>();
                LoggerProvider.Temp.Write("add HotFixReflector");
            }
            GameModel.Net.SocketClient.GetProtoObject = HotFix.GetProtoObject;
        }
        catch (Exception ee)
        {
            GameUtility.Debugger.LogError(() => { return ee.Message + ee.StackTrace; });
        }
    }

    List<Action> delayActions = new List<Action>();

    public void AddDelayAction(Action a)
    {
        delayActions.Add(a);
    }

    void Update()
    {
        CheckMessageBox();
        if(MainSocketClient != null)
            MainSocketClient.CheckSend();
        if (SceneSocketClient != null)
            SceneSocketClient.CheckSend();
        if (OnUpdate != null)
        {
            OnUpdate();
        }
    }


    void FixedUpdate()
    {
        CheckByteCommands();
    }

    void CheckByteCommands()
    {
        if (HotFix != null)
        {
            thisByteCommandsCount = 1;
            if (MainSocketClient != null && MainSocketClient.ByteCommands.Count > 0)
            {
                if (MainSocketClient.ByteCommands.Count >= 8)
                {
                    thisByteCommandsCount = MainSocketClient.ByteCommands.Count;
                }
                for (int i = 0; i < thisByteCommandsCount; i++)
                {
                    var message = MainSocketClient.DequeueCommand();
                    HotFix.InvokeScriptMethod(message);
                }
            }
            thisByteCommandsCount = 1;
            if (SceneSocketClient != null && SceneSocketClient.ByteCommands.Count > 0)
            {
                thisByteCommandsCount = SceneSocketClient.ByteCommands.Count;
                for (int i = 0; i < thisByteCommandsCount; i++)
                {
                    var message = SceneSocketClient.DequeueCommand();
                    HotFix.InvokeScriptMethod(message);
                }
            }
        }
    }

    void LateUpdate()
    {
        if (delayActions.Count > 0)
        {
            for (var i = 0; i < delayActions.Count; i++)
            {
                try
                {
                    delayActions[i]();
                }
                catch (Exception e)
                {
                    GameUtility.Debugger.LogError(() => { return e.Message + e.InnerException?.Message; });
                }
            }
            delayActions.Clear();
        }
        if (OnLateUpdate != null)
        {
            OnLateUpdate();
        }
    }

    void OnDrawGizmos()
    {
        if (DrawGizmos == null) { return; }
        DrawGizmos();
    }

    public void DrawGizmosText(Vector3 position, string text)
    {
    }

    void OnDestroy()
    {
        if(MainSocketClient != null)
        {
            MainSocketClient.Close();
            MainSocketClient = null;
        }
        if(SceneSocketClient != null)
        {
            SceneSocketClient.Close();
            SceneSocketClient = null;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (OnGamePause != null)
        {
            OnGamePause(paused);
        }
    }

    DateTime focusOutTime = DateTime.Now;

    void OnApplicationFocus(bool focus)
    {
        if (IsDownloadClientConfig)
        {
            if (focus)
            {
                DateTime focusInTime = DateTime.Now;
                GameUtility.Debugger.Log(() => "focus: " + focus + "  focusInTime: " + focusInTime + " focusOutTime: " + focusOutTime + "  focusInTime - focusOutTime: " + (focusInTime - focusOutTime));
                if ((focusInTime - focusOutTime).TotalHours > 3)
                {
                    CheckReconnect();
                }
            }
            else
            {
                focusOutTime = DateTime.Now;
                GameUtility.Debugger.Log(() => "focusOutTime: " + focusOutTime);
            }
        }
    }

    void CheckReconnect()
    {
        GameUtility.Debugger.Log(() => "MainSocketClient is null? " + (MainSocketClient == null));
        if (MainSocketClient != null)
        {
            GameUtility.Debugger.Log(() => "MainSocketClient.IsConnected: " + MainSocketClient.IsConnected);
        }
        if (MainSocketClient != null && !MainSocketClient.IsConnected)
        {
            DownloadClientConfig((m) =>
            {
                CheckGameVersion(m);
            });
        }
    }

    void OnApplicationQuit()
    {
        GameUtility.Debugger.Log(() => "GameApplication OnApplicationQuit", GameUtility.DebugLevel.Debug);
        if (MainSocketClient != null)
        {
            MainSocketClient.Close();
            MainSocketClient = null;
        }
        if (SceneSocketClient != null)
        {
            SceneSocketClient.Close();
            SceneSocketClient = null;
        }
        LoggerProvider.CloseAll();
    }

    string message;
    Action ok;
    Action cancel;
    string okText;

    bool needShow = false;

    /// <summary>
    /// 展示弹窗
    /// </summary>
    public void ShowMessageBox(string msg, Action onOk = null, Action onCancel = null, string okMsg = "确定")
    {
        message = msg;
        ok = onOk;
        cancel = onCancel;
        needShow = true;
        okText = okMsg;
    }

    public void CheckMessageBox()
    {
        if (needShow)
        {
            needShow = false;
            if (OnShowMessageBox != null)
            {
                OnShowMessageBox(message, ok, cancel, okText);
            }
        }
    }

    public void UnloadUnusedAssets(Action callback)
    {
        StartCoroutine(DoMemoryCleanupCoroutine(callback));
    }

    protected IEnumerator DoMemoryCleanupCoroutine(Action callback)
    {
        yield return Resources.UnloadUnusedAssets();
        yield return null;
        yield return null;
        if (callback != null)
            callback();
    }

    public void ConnectSceneService(string ip, int port)
    {
        GameUtility.Debugger.LogWarning(() => "tryConnect " + ip + ":" + port + " " + DateTime.Now.TimeOfDay, GameUtility.DebugLevel.Debug);
        if (SceneSocketClient != null)
        {
            SceneSocketClient.Close();
            SceneSocketClient = null;
        }
        SceneSocketClient = new GameModel.Net.SocketClient(ip, port);
        try
        {
            SceneSocketClient.ConnectedCallback = SceneSocketConnected;
            SceneSocketClient.ConnectErrorCallback = SceneSocketConnectError;
            SceneSocketClient.DisconnectedCallback = SceneSocketDisconnected;
            SceneSocketClient.TryConnect();
        }
        catch (Exception e)
        {
            GameUtility.Debugger.LogError(() => { return e.Message + e.StackTrace; });
        }
    }

    void SceneSocketConnected()
    {
        GameUtility.Debugger.Log(() => "SceneSocketConnected", GameUtility.DebugLevel.Error);
        if (OnSceneSocketConnected != null)
        {
            GameUtility.Debugger.Log(() => "BeginOnSceneSocketConnected", GameUtility.DebugLevel.Error);
            OnSceneSocketConnected();
        }
    }

    void SceneSocketConnectError(SocketError error)
    {
        GameUtility.Debugger.LogError(() => "SceneSocketConnectError", GameUtility.DebugLevel.Error);
        if (OnSceneSocketConnectError != null)
        {
            GameUtility.Debugger.LogError(() => "BeginSceneSocketConnectError", GameUtility.DebugLevel.Error);
            OnSceneSocketConnectError((int)error, error.ToString());
        }
    }

    void SceneSocketDisconnected()
    {
        var client = SceneSocketClient;
        client.ConnectedCallback = null;
        client.DisconnectedCallback = null;
        if (OnSceneSocketDisconnected != null)
        {
            OnSceneSocketDisconnected();
        }
    }

    public void StartReadCoroutine(byte[] bytes, int index, int count, int timesPerFrame, Action<ProtoReader, int> readAction, Action<int> onReadTimes, Action onReadOver)
    {
        StartCoroutine(Read(bytes, index, count, timesPerFrame, readAction, onReadTimes, onReadOver));
    }

    IEnumerator Read(byte[] bytes, int index, int count, int timesPerFrame, Action<ProtoReader, int> readAction, Action<int> onReadTimes, Action onReadOver)
    {
        using (MemoryStream ms = new MemoryStream(bytes, index, count))
        {
            ProtoReader reader = new ProtoReader(ms);
            int times = 0;
            int field;
            while ((field = reader.ReadFieldHeader()) != 0)
            {
                readAction(reader, field);
                times++;
                if (times % timesPerFrame == 0)
                {
                    onReadTimes(times);
                    yield return new WaitForSeconds(0.01f);
                }
            }
            reader.Dispose();
            if (onReadOver != null)
            {
                onReadOver();
            }
        }
    }

    static int configURLIndex = 0;

    public static string[] configURLs = new string[]
    {
#if DEBUG
          "http://game-portal.example/api/getclientconfig"//测试服务器
        , "http://203.0.113.10:1180/api/getclientconfig"
#else
        "https://www.game-portal.example/api/getclientconfig"//正式服务器
        , "http://203.0.113.10:1180/api/getclientconfig"
#endif
    };

    public static string textFromChatActivity;
    public Action<string> GetSpeak;

    public void GetTextFromEditText(string str)
    {
        textFromChatActivity = str;
        if (GetSpeak != null)
        {
            GetSpeak(textFromChatActivity);
        }
    }

    public Vector2 ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam)
    {
        Vector2 localPoint = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint);
        return localPoint;
    }

    public string NotificationToken = string.Empty;

    public bool IsTokenSent { get; set; }
    void CheckNotificationToken()
    {
    }

    #region Gesture
    public static Camera GestureCamera { get; set; }
    #endregion
}
#endregion
