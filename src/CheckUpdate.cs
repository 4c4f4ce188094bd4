/*
 * Brings locally cached asset bundles up to date with a remote server before the game's hotfix
 * initialization runs. Start fetches the remote list checksum. If it differs from the saved one,
 * the zipped remote list is downloaded, decompressed and saved; otherwise the saved copy is
 * reused. CheckFiles then compares every server entry by MD5 against the client's base list and
 * hotfix list, and queues the mismatches. Update picks up the status flag on the main thread and
 * either finishes at once or shows the size prompt, after which the download button drains the
 * queue one file at a time and each saved file is appended to HotFixList.txt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using GameModel.Utility;
using Debugger = GameUtility.Debugger;


/// <summary>
/// Immutable record of one list line: file name, MD5 text and length in bytes, with length 0 when
/// it is absent.
/// </summary>
public class FileSpec
{

    private readonly string name;
    private readonly string md5;//MD5值
    private readonly int length;//文件长度


    /// <summary>
    /// Parses "name,md5[,length]": "a/b.ab, abc, 2048" gives the trimmed name and MD5 and a length
    /// of 2048. A missing or non-numeric third field leaves the length at 0, extra fields are
    /// ignored, and a line with no comma throws IndexOutOfRangeException at args[1].
    /// </summary>
    public FileSpec(string fileInfo)
    {
        var args = fileInfo.Split(',');
        this.name = args[0].Trim();
        this.md5 = args[1].Trim();
        if (args.Length > 2)
        {
            var length = 0;
            if (int.TryParse(args[2], out length))
                this.length = length;
        }
    }

    /// <summary>
    /// Takes the fields untrimmed. int.Parse throws on a non-numeric length, so
    /// FillFileSpecCollection passes "0" when the field is absent.
    /// </summary>
    public FileSpec(string name, string md5, string length)
    {
        this.name = name;
        this.md5 = md5;
        this.length = int.Parse(length);

    }

    public string Name
    {
        get { return name; }
    }

    public string MD5
    {
        get { return md5; }
    }

    public int Length
    {
        get { return length; }
    }
}
    /// <summary>
    /// 检查版本信息
    /// </summary>
    public class CheckUpdate : MonoBehaviour
    {
        /// <summary>
        /// 远程资源文件列表的MD5
        /// </summary>
        string remoteResourceListMD5 = string.Empty;

        /// <summary>
        /// 下载背景
        /// </summary>
        public GameObject downloadRoot;
        /// <summary>
        /// 版本更新遮罩UI，会遮挡住所有的点击
        /// </summary>
        public GameObject updateMask;
        /// <summary>
        /// 下载进度条
        /// </summary>
        public Slider downloadProgress;
        /// <summary>
        /// 进度文本
        /// </summary>
        public Text progressText;

        /// <summary>
        /// 版本提示面板
        /// </summary>
        public GameObject versionTipsRoot;

        /// <summary>
        /// 提示面板及进度条根节点
        /// </summary>
        private GameObject contentRoot;

        /// <summary>
        /// 当前出现的文件与下载状态信息
        /// </summary>
        public Text dowloadStatusInfo;

        /// <summary>
        /// 下载按钮和取消按钮根节点
        /// </summary>
        public GameObject buttonsRoot;

        /// <summary>
        /// 要下载的文件信息
        /// </summary>
        public Text downloadListInfo;

        /// <summary>
        /// 开始下载按钮
        /// </summary>
        private Button downloadButton;
        /// <summary>
        /// 取消下载按钮
        /// </summary>
        private Button cancelButton;

        /// <summary>
        /// 点停
        /// </summary>
        private string dots = ".";
        /// <summary>
        /// 下一个点出现等待时间
        /// </summary>
        private float nextDotTime = 0;
        /// <summary>
        /// 点数计数
        /// </summary>
        private int dotCount = 0;

        public Text clientVersionText;

        public Text serverVersionText;

        public Text cacheText;

        string ResourceListTextOnServer;

        /// <summary>
        /// Both maps are keyed by file name. fileSpecClient is filled from ResourceList.txt and
        /// then HotFixList.txt, so hotfix entries replace base entries of the same name.
        /// </summary>
        private readonly Dictionary<string, FileSpec> fileSpecServer = new Dictionary<string, FileSpec>();
        private readonly Dictionary<string, FileSpec> fileSpecClient = new Dictionary<string, FileSpec>();

        /// <summary>
        /// CheckFiles sets CheckFilesMD5Ok, and Update consumes it exactly once by moving to
        /// StartUpdate. The default PrepareCheck keeps Update from acting.
        /// </summary>
        private enum CheckStatus
        {
            PrepareCheck,
            CheckFilesMD5Ok,
            StartUpdate
        }

        private CheckStatus checkStatus;


        /// <summary>
        /// Filled by CheckFiles and drained by CheckDownloadAssets. thisFile is the entry being
        /// fetched, and thisRequest is non-null only while its request runs, which is what turns on
        /// the progress display in Update.
        /// </summary>
        private readonly Queue<FileSpec> files = new Queue<FileSpec>();

        /// <summary>
        /// Overwritten by CheckFiles before Update ever reads it.
        /// </summary>
        private int totalCount = 1;
        private long totalLength;
        private long downLoadLength;
        private FileSpec thisFile;
        private UnityWebRequest thisRequest;


        /// <summary>
        /// Awake does not await this method, so the UI fields stay unassigned until both
        /// instantiations finish; OnProgress and ShowNeedUpdateFiles test them for null before use.
        /// </summary>
        private async void InitializeHotFixUI()
        {
            Debugger.Log(() => "InitializeHotFixUI");
            updateMask = await ResourceManager.Instantiate("ui/updateMask", "UpdateMask", UnloadLevel.InGame, false);
            // Passing false keeps the prefab's local layout relative to this object instead of its
            // world position.
            updateMask.transform.SetParent(transform, false);
            Debugger.Log(() => "LoadLoadingImageOver");

            downloadRoot = await ResourceManager.Instantiate("ui/downloadRoot", "DownloadRoot", UnloadLevel.InGame, false);
            downloadRoot.transform.SetParent(transform, false);

            contentRoot = downloadRoot.FindChildByName("contentRoot");
            downloadProgress = contentRoot.FindChildByName("downloadProgress").GetComponent<Slider>();
            progressText = downloadProgress.gameObject.FindChildByName("progressText").GetComponent<Text>();
            clientVersionText = contentRoot.FindChildByName("ClientVersionText").GetComponent<Text>();
            serverVersionText = contentRoot.FindChildByName("ServerVersionText").GetComponent<Text>();
            clientVersionText.text = "当前版本:" + GameApplication.Instance.ClientVersion;

            // Shows showPublishVersion when it is nonzero, and otherwise falls back to
            // ClientVersion + 1.
            if (GameApplication.Instance.showPublishVersion != 0)
            {
                serverVersionText.text = "升级版本:" + GameApplication.Instance.showPublishVersion;
            }
            else
                serverVersionText.text = "升级版本:" + (GameApplication.Instance.ClientVersion + 1);
            cacheText = contentRoot.FindChildByName("CacheText").GetComponent<Text>();
            buttonsRoot = downloadRoot.FindChildByName("buttonsRoot");
            downloadListInfo = buttonsRoot.FindChildByName("downloadListInfo").GetComponent<Text>();
            downloadButton = buttonsRoot.FindChildByName("downloadButton").GetComponent<Button>();
            // Download starts draining the queue through BeginDownload, and cancel quits the game.
            downloadButton.onClick.AddListener(BeginDownload);
            cancelButton = buttonsRoot.FindChildByName("cancelButton").GetComponent<Button>();
            cancelButton.onClick.AddListener(CnacelDownload);
            versionTipsRoot = downloadRoot.FindChildByName("versionTipsRoot");
            dowloadStatusInfo = versionTipsRoot.FindChildByName("dowloadStatusInfo").GetComponent<Text>();
        }

        void Awake()
        {
            InitializeHotFixUI();
        }

        void Start()
        {
            //1.获取服务器端remoteResourceListMD5.txt 
            //2.匹配ResourceListMD5.txt和remoteResourceListMD5.txt是否一致,一致就说明可以直接使用remoteResourceListMD5.txt所标记的资源文件
            //3.不一致就必须下载remoteResourceListMD5.txt的资源文件列表，然后更新客户端RemoteResourceList.txt
            //4.用RemoteResourceList.txt与本地资源文件进行比较，不一致的文件，进行下载
            //5.计算所有下载文件的大小总和进度条提示
            string clientResourceListMD5 = FileHelp.ReadString("ResourceListMD5.txt");
            // ReadString's result is compared as an exact string, so any difference from the
            // server text, whitespace included, counts as a mismatch.
            Debugger.Log(() => "clientResourceListMD5: " + clientResourceListMD5);
            string resourceListMD5TextURL = Path.Combine(ResourceConstant.RemoteAssetBundleUrl, "ResourceListMD5.txt");

            //remoteResourceListMD5为服务器上的MD5 请求服务器资源列表 如果和本地的资源一致就检查是否需要更新资源，否则会下载远程资源列表
            HttpUtility.Request(resourceListMD5TextURL, request =>
            {
                remoteResourceListMD5 = request.downloadHandler.text;
                // A changed checksum means the remote list itself changed and must be fetched
                // again; an equal one lets the copy saved by an earlier run be used.
                if (clientResourceListMD5 != remoteResourceListMD5)
                {
                    TryDownloadRemoteResourceList(request, remoteResourceListMD5);
                }
                else
                {
                    // Both branches end in CheckFiles, with ResourceListTextOnServer filled first
                    // because FillFileSpecServer reads it.
                    ResourceListTextOnServer = FileHelp.ReadString("RemoteResourceList.txt");
                    StartCoroutine(CheckFiles());
                }

            },
            (request) =>
                GameApplication.Instance.ShowQuit(
                "[" + resourceListMD5TextURL + "]网络连接出错[" + request.responseCode + " " + (request.error ?? string.Empty) + "],点击退出游戏!"), 10, 3);
        }

        /// <summary>
        /// Fetches the zipped remote list, decompresses it and saves it locally before checking
        /// files. Any exception while decompressing or saving is caught and shown as a quit dialog.
        /// </summary>
        private void TryDownloadRemoteResourceList(UnityWebRequest request, string rlmd5)
        {
            string resourceListZipURL = Path.Combine(ResourceConstant.RemoteAssetBundleUrl, "RemoteResourceList.zip");
            HttpUtility.Request(resourceListZipURL, r =>
            {
                try
                {
                    var data = r.downloadHandler.data;
                    Debugger.Log(() => "1=>" + data.Length);
                    var bytes = data.DeCompress(0, data.Length);
                    Debugger.Log(() => "3=>" + bytes.Length);
                    FileHelp.SaveByte("RemoteResourceList.txt", bytes, 0, bytes.Length);
                    // The checksum is saved only after the list is written. A failure earlier
                    // keeps the old checksum, so the next Start still sees a mismatch and fetches
                    // the list again.
                    FileHelp.SaveString("ResourceListMD5.txt", rlmd5);
                    // Uses the decompressed bytes directly instead of reading back the file just
                    // saved.
                    ResourceListTextOnServer = Encoding.UTF8.GetString(bytes);
                    StartCoroutine(CheckFiles());
                }
                catch (Exception e)
                {
                    Debugger.LogError(() => "TryDownloadRemoteResourceList error " + e.Message + e.StackTrace);
                    GameApplication.Instance.ShowQuit("[" + resourceListZipURL + "]资源列表出错[" + e.Message + "],点击退出游戏!");
                }

            },
            r => GameApplication.Instance.ShowQuit(
            "[" + resourceListZipURL + "]网络连接出错[" + r.responseCode + " " + (r.error ?? string.Empty) + "],点击退出游戏!"), 10, 3);
        }



        /// <summary>
        /// Hides the prompt buttons and shows the progress bar. StartUpdateFiles ignores repeated
        /// calls, so extra clicks do not start a second download chain.
        /// </summary>
        public void BeginDownload()
        {
            buttonsRoot.SetActive(false);
            contentRoot.SetActive(true);
            downloadProgress.gameObject.SetActive(true);
            StartUpdateFiles();
        }

        public void CnacelDownload()
        {
            GameApplication.QuitGame();
        }

        public void HideUpdateMask()
        {
            if (updateMask != null)
            {
                updateMask.SetActive(false);
            }
        }



        /// <summary>
        /// The parameters shadow the fields of the same name. For example, 3 files totalling
        /// 5,242,880 bytes give 5242880 / 1024 / 1024 = "5.00" MB.
        /// </summary>
        private void ShowNeedUpdateFiles(int totalCount, long totalLength)
        {
            var str = "有" + totalCount + "个 " + (totalLength / 1024.0 / 1024.0).ToString("0.00") + "MB文件需要更新";
            LoggerProvider.Temp.Write(str);
            if (buttonsRoot != null)
            {
                buttonsRoot.SetActive(true);
                versionTipsRoot.SetActive(false);
                string needUpdateFilesInfo = "有新版本咯，更新一下吧~  本次有({0}MB)需要更新 建议WIFI下载";
                downloadListInfo.text = string.Format(needUpdateFilesInfo, (totalLength / 1024.0 / 1024.0).ToString("0.00"));
            }
        }

        /// <summary>
        /// 开始检查文件
        /// </summary>
        /// <param name="fs"></param>
        private void OnBeginCheckFile(FileSpec fs)
        {
            // Animates a trailing run of dots. Each time Time.time passes nextDotTime, one dot is
            // added; on the fifth step the string briefly holds six dots but is reset to "."
            // before it is shown, so the text cycles through one to five dots.
            const string s = ".";
            if (dowloadStatusInfo != null) dowloadStatusInfo.text = "正在获取版本信息" + dots;
            if (nextDotTime < Time.time)
            {
                // The deadline advances from its previous value, not from the current time, so
                // after a long pause it catches up by one step per call.
                nextDotTime += 0.1f;
                dots += s;
                dotCount++;
                if (dotCount > 4)
                {
                    dotCount = 0;
                    dots = ".";
                }
            }
        }


        /// <summary>
        /// 更新完一个文件
        /// </summary>
        /// <param name="m"></param>
        /// <param name="p"></param>
        private void OnProgress(string m, float p, string mem)
        {

            // m is the percentage text, p the slider value from 0 to 1, and mem the
            // downloaded/total megabyte text. Each control is checked for null because the UI is
            // created asynchronously.
            if (progressText != null)
                progressText.text = m;

            if (cacheText != null)
                cacheText.text = mem;

            if (downloadProgress != null)
                downloadProgress.value = p;
        }


        private void OnUpdateOver()
        {
            // Hands control to the hotfix initialization and then hides the download UI.
            GameApplication.Instance.InitializeHotfix();
            downloadRoot.SetActive(false);
        }




        private void FillFileSpecClient()
        {
            // The order matters: entries from the hotfix list must overwrite base list entries of
            // the same name.
            FillFileSpecClientByResourceList();
            FillFileSpecClientByHotFixList();
        }


        private void FillFileSpecServer()
        {
            FillFileSpecCollection(ResourceListTextOnServer, fileSpecServer);
        }


        private void FillFileSpecClientByResourceList()
        {
            string resourceListText = FileHelp.ReadString("ResourceList.txt");
            FillFileSpecCollection(resourceListText, fileSpecClient);
        }

        private void FillFileSpecClientByHotFixList()
        {//HotFixList.txt记录的是热更新过的文件 用于算MD5
            string resourceListText = FileHelp.ReadString("HotFixList.txt");
            FillFileSpecCollection(resourceListText, fileSpecClient);
        }


        /// <summary>
        /// Splits on '\n' and skips lines with fewer than two fields, such as a trailing blank
        /// line. A later line with the same name replaces an earlier one.
        /// </summary>
        private void FillFileSpecCollection(string text, Dictionary<string, FileSpec> fileSpecCollection)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var infos = text.Split('\n');
            foreach (var info in infos)
            {
                var args = info.Split(',');
                if (args.Length >= 2)
                {
                    var key = new FileSpec(args[0], args[1], args.Length > 2 ? args[2] : "0");
                    if (!fileSpecCollection.ContainsKey(key.Name))
                    {
                        fileSpecCollection.Add(key.Name, key);
                    }
                    else
                    {
                        fileSpecCollection[key.Name] = key;
                    }
                }
            }
        }


        /// <summary>
        /// 开始检查文件
        /// </summary>
        private IEnumerator CheckFiles()
        {
            // Makes sure the cache root and an empty HotFixList.txt exist, because
            // AddCacheFileInfoToHotFixList appends only to an existing file and CheckHotFixList
            // reads it unconditionally.
            if (!Directory.Exists(ResourceConstant.AssetBundleCacheRoot))
            {
                Directory.CreateDirectory(ResourceConstant.AssetBundleCacheRoot);
            }

            if (!File.Exists(ResourceConstant.AssetBundleCacheRoot + "/HotFixList.txt"))
            {
                File.Create(ResourceConstant.AssetBundleCacheRoot + "/HotFixList.txt").Close();
            }


            FillFileSpecClient();

            FillFileSpecServer();


            // Queues every server entry that NeedUpdateFile reports. Files known only to the
            // client are never touched.
            foreach (var file in fileSpecServer.Values)
            {
                if (NeedUpdateFile(file))
                {
                    files.Enqueue(file);
                }
            }


            totalCount = files.Count;
            // Instead of a callback, the result reaches Update through this flag. Everything above
            // runs synchronously when StartCoroutine is called, before the first yield.
            checkStatus = CheckStatus.CheckFilesMD5Ok;

            yield return new WaitForSeconds(0.001f);




        }

        /// <summary>
        /// A file is skipped only when the client has the same name with an identical MD5 string.
        /// Lengths are not compared.
        /// </summary>
        private bool NeedUpdateFile(FileSpec file)
        {
            if (fileSpecClient.ContainsKey(file.Name) && fileSpecClient[file.Name].MD5 == file.MD5)
            {
                return false;
            }
            return true;
        }

        void Update()
        {
            if (thisRequest != null)
            {
                // Completed bytes plus the current file's share, divided by the total. For
                // example, with a total of 10,000, 4,000 done and a 2,000-byte file half fetched,
                // (4000 + 1000) / 10000 = 0.5, shown as "50.00%".
                var progress = (downLoadLength + thisFile.Length * thisRequest.downloadProgress) / totalLength;
                OnProgress((progress * 100).ToString("0.00") + "%", progress, ((downLoadLength + thisFile.Length * thisRequest.downloadProgress) / 1024.0 / 1024.0).ToString("0.00") + "MB/" + (totalLength / 1024.0 / 1024.0).ToString("0.00") + "MB");
            }
            // One-shot transition. With nothing queued, the update finishes without showing a
            // prompt; otherwise the listed lengths are summed for the prompt and for progress, so
            // entries listed with length 0 add nothing to the total.
            if (checkStatus == CheckStatus.CheckFilesMD5Ok)
            {
                checkStatus = CheckStatus.StartUpdate;
                if (totalCount == 0)
                {
                    CheckDownloadAssets();
                }
                else
                {
                    totalLength = 0;
                    files.ToList().ForEach(p => totalLength += p.Length);
                    ShowNeedUpdateFiles(totalCount, totalLength);
                }
            }
        }




        /// <summary>
        /// Each successful download calls this again, which fetches the queue one file at a time.
        /// When the queue is empty, zips are deleted and HotFixList.txt is compacted before
        /// OnUpdateOver runs.
        /// </summary>
        public void CheckDownloadAssets()
        {
            if (files.Count > 0)
            {
                thisFile = files.Dequeue();
                TryCacheAsset(thisFile);
            }
            else
            {
                DeleteAllZipFiles();
                CheckHotFixList();
                OnUpdateOver();
            }
        }

        public void TryCacheAsset(FileSpec fs)
        {
            string path = Path.Combine(ResourceConstant.RemoteAssetBundleUrl, fs.Name);
            // The request is stored so that Update can read its downloadProgress. On success the
            // file is written inside a coroutine, and failures go to DownloadFail.
            thisRequest = HttpUtility.Request(path,
                r =>
                {
                    LoggerProvider.Temp.Write("DownloadSuccess:" + path);
                    StartCoroutine(DownloadSuccess(r, fs));
                },
                DownloadFail, 3, 30);
        }

        private IEnumerator DownloadSuccess(UnityWebRequest r, FileSpec fs)
        {
            // A name that resolves outside the cache root is not written. Its length is still
            // counted and the chain continues, so progress can still reach its total.
            string cachedAssetBundle = Path.Combine(ResourceConstant.AssetBundleCacheRoot, fs.Name);
            if (!IsUnderCacheRoot(cachedAssetBundle))
            {
                Debugger.LogError(() => "CacheAsset rejected, path outside cache root:" + fs.Name);
                downLoadLength += fs.Length;
                thisRequest = null;
                yield return new WaitForEndOfFrame();
                CheckDownloadAssets();
                yield break;
            }
            string dir = Path.GetDirectoryName(cachedAssetBundle);

            //目录不存在创建目录
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            //文件存在先删除文件
            if (File.Exists(cachedAssetBundle))
            {
                // Any old copy is deleted first, and FileMode.Create then writes the downloaded
                // bytes in full.
                File.Delete(cachedAssetBundle);
            }

            FileStream cache = new FileStream(cachedAssetBundle, FileMode.Create);

            byte[] data = r.downloadHandler.data;
            cache.Write(data, 0, data.Length);

            cache.Close();
            cache.Dispose();
            // Counted only after the write, so this file's share of the progress comes from the
            // live request until then.
            downLoadLength += fs.Length;

            LoggerProvider.Temp.Write("CacheAsset:" + cachedAssetBundle);

            // Unzipping happens before the entry is recorded, so the MD5 taken next is that of the
            // saved file as downloaded.
            CheckUnZip(cachedAssetBundle);

            AddCacheFileInfoToHotFixList(thisFile.Name);
            // Cleared before the frame wait so that Update stops reading a finished request. The
            // next file starts after the end of the frame.
            thisRequest = null;
            yield return new WaitForEndOfFrame();
            CheckDownloadAssets();
        }

        /// <summary>
        /// Resolves both paths to full form and appends a separator to the root, so a root
        /// "/data/cache" becomes "/data/cache/" and does not match "/data/cache2". A name such as
        /// "../x" resolves to "/data/x" and fails the ordinal prefix test.
        /// </summary>
        private static bool IsUnderCacheRoot(string path)
        {
            string root = ResourceConstant.AssetBundleCacheRoot;
            string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString()) && !fullRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                fullRoot += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullRoot, StringComparison.Ordinal);
        }

        /// <summary>
        /// The retry button hides the error panel and requests thisFile again. The queue is
        /// untouched, so the order of the remaining files is kept.
        /// </summary>
        private void DownloadFail(UnityWebRequest r)
        {
            var str = "网络连接出错,下载失败!请点击重试..." + r.uri;
            GameApplication.Instance.ShowQuit(str, () =>
            {
                GameApplication.Instance.startErrorRoot.SetActive(false);
                TryCacheAsset(thisFile);
            });
        }

        //更新新文件到本地缓存
        private void CheckUnZip(string zipFileName)
        {
            // Only names ending in ".zip" are extracted. The archives themselves are removed later
            // by DeleteAllZipFiles.
            if (zipFileName.EndsWith(".zip"))
            {
                SharpZip.DecomparessFile(zipFileName, null, null);
            }
        }

        //更新HotFixList.txt缓存
        private void AddCacheFileInfoToHotFixList(string fileName)
        {
            //更新客户端键值对信息
            if (!fileSpecClient.ContainsKey(fileName))
            {
                // Copies the server entry into the client map so the in-memory state matches what
                // was downloaded. The name always comes from the server queue, so the server
                // lookup finds it.
                fileSpecClient.Add(fileName, fileSpecServer[fileName]);
            }
            else
            {
                fileSpecClient[fileName] = fileSpecServer[fileName];
            }
            string localPath = ResourceConstant.AssetBundleCacheRoot + "/HotFixList.txt";
            string _md5flush = string.Empty;
            long _lengthflush = -1;
            //获取刚才更新出来的文件的MD5
            string filePath = Path.Combine(ResourceConstant.AssetBundleCacheRoot, fileName);
            // The hash and size come from the file on disk. If it is missing, the line is written
            // with an empty MD5 and a length of -1.
            if (File.Exists(filePath))
            {
                using (var hotfixFileReader = new StreamReader(filePath))
                {
                    using (Stream st = hotfixFileReader.BaseStream)
                    {
                        _md5flush = CryptoHelp.MD5(st);
                        _lengthflush = st.Length;
                    }
                }
            }
            //用文件名 md5 和文件长度 更新HotFixList.txt
            string _hotFixInfoString = fileSpecClient[fileName].Name + "," + _md5flush + "," + _lengthflush + '\n';
            if (File.Exists(localPath))
            {
                FileStream fs = new FileStream(localPath, FileMode.Append);
                UTF8Encoding utf8 = new UTF8Encoding();
                byte[] bytes = utf8.GetBytes(_hotFixInfoString);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
        }

        /// <summary>
        /// 删除所有zip
        /// </summary>
        private void DeleteAllZipFiles()
        {
            // Only files directly in the cache root are examined, not subdirectories, and the
            // extension must equal ".zip" exactly.
            var directory = new DirectoryInfo(ResourceConstant.AssetBundleCacheRoot);
            FileInfo[] files = directory.GetFiles();
            if (files != null)
            {
                foreach (var file in files)
                {
                    if (file.Extension == ".zip")
                    {
                        file.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// 清理热更新文件列表 如果文件被多次更新 需要把之前旧的记录清理 用新的
        /// </summary>
        private void CheckHotFixList()
        {
            string _hotfixlistPath = ResourceConstant.AssetBundleCacheRoot + "/HotFixList.txt";
            Dictionary<string, FileSpec> _doubleDic = new Dictionary<string, FileSpec>();

            // Keeps the last line for each name, so the most recent update of a file wins.
            string[] lines = File.ReadAllLines(_hotfixlistPath);
            foreach (var info in lines)
            {
                var args = info.Split(',');
                if (args.Length >= 2)
                {
                    // The single-string constructor trims the fields and treats a non-numeric
                    // length as 0, so a hand-edited line does not throw here.
                    var key = new FileSpec(info);
                    if (!_doubleDic.ContainsKey(key.Name))
                    {
                        _doubleDic.Add(key.Name, key);
                    }
                    else
                    {
                        _doubleDic[key.Name] = key;
                    }
                }
            }

            // The file is recreated empty and then opened with Truncate, so the deduplicated
            // content fully replaces the old list.
            System.IO.File.Delete(_hotfixlistPath); //删掉后再重写创建一个

            File.Create(_hotfixlistPath).Close();

            string _hotfixlistContent = string.Empty;
            foreach (var item in _doubleDic.Values)
            {

                _hotfixlistContent += item.Name + "," + item.MD5 + "," + item.Length + '\n';

            }
            if (File.Exists(_hotfixlistPath))
            {
                FileStream fs = new FileStream(_hotfixlistPath, FileMode.Truncate); // 清空后再写入
                UTF8Encoding utf8 = new UTF8Encoding();
                byte[] bytes = utf8.GetBytes(_hotfixlistContent);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }

        }

        /// <summary>
        /// Set on the first call to StartUpdateFiles, so only one download chain can run.
        /// </summary>
        public bool started=false;

        public void StartUpdateFiles()
        {
            if (started == false)
            {
                started = true;
                this.CheckDownloadAssets();
            }
        }
    }
