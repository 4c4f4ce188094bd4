/*
 * Debug screen that lists the asset specs held by ResourceMap in two DelayLoadGrid views, with a
 * summary text. Awake creates a ResourceMap on this object when none exists and, through its
 * initialize-success event, shows the specs being downloaded. ShowAll and ShowLoading wrap each
 * spec in a ResourceMapCell. The cell's constructor hooks the grid item's show, create and hide
 * callbacks, so the grid builds a cell's widgets only when that item is shown. DownloadAll fetches
 * every spec in turn.
 */
using GamBase;
using Game;
using Game.Resource;
using GameData;
using GameLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


public class ResourceMapDebug : MonoBehaviour
{
    public DelayLoadGrid allassetGrid;
    public DelayLoadGrid loadingAssetGrid;
    public TextMeshProUGUI summaryText;
    void Awake()
    {

        // WebRoot and the success handler are set up only on a ResourceMap created here. An
        // existing instance is used as it is, and ShowLoading is then not triggered from this
        // object.
        if (ResourceMap.Instance == null)
        {
            ResourceConstant.WebRoot = "http://203.0.113.10/new/";
            var rm = gameObject.AddComponent<ResourceMap>();
            rm.OnInitializeSuccess += OnResourceMapInitializeSuccess;
        }
        GameUtility.Debugger.debugLevel = 10;
    }

    void OnResourceMapInitializeSuccess()
    {
        ShowLoading();
    }

    public void ShowAll()
    {
        allassetGrid.gameObject.DeleteAllChildren();
        var all = new List<DelayLoadGrid.GridItem>();
        var array = ResourceMap.Instance.AssetSpecs.Values.OrderByDescending(p=>p.Length);
        int cachedCount = 0;
        int totalCount = ResourceMap.Instance.AssetSpecs.Count;
        long totalLen = 0;
        long uncachedLen = 0;
        foreach (var item in array)
        {
            var g = new DelayLoadGrid.GridItem();
            all.Add(g);
            g.Name = "item" + item.Name;
            new ResourceMapCell(g, item);
            // Cached specs add only to the count. Uncached ones add their length to the uncached
            // byte total, and every spec adds to totalLen.
            if (item.IsCached)
            {
                cachedCount++;
            }
            else
            {
                uncachedLen += item.Length;
            }
            totalLen += item.Length;
        }
        allassetGrid.InitializeItems(all);

        // TC shows totalCount, TB totalLen, UC the uncached count and UB uncachedLen, with bytes
        // divided by 1024. For example, 2,048,000 bytes gives 2000, which the 000,000 pattern
        // formats as 002,000KB.
        string s = "TC:" + totalCount;
        s += "\nTB:" + (totalLen / 1024f).ToString("000,000") + "KB";
        s += "\n";
        s += "\nUC:" + (totalCount - cachedCount);
        s += "\nUB:" + (uncachedLen / 1024f).ToString("000,000") + "KB";
        summaryText.text = s;
    }

    public void ShowLoading()
    {
        loadingAssetGrid.gameObject.DeleteAllChildren();
        var all = new List<DelayLoadGrid.GridItem>();
        // Lists only the specs in downloadingSpecs, each unwrapped to its AssetSpec and ordered by
        // length, largest first.
        var array = ResourceMap.Instance.downloadingSpecs.Values.OrderByDescending(p => p.Spec.Length).Select(p => p.Spec);
        int cachedCount = 0;
        int totalCount = ResourceMap.Instance.AssetSpecs.Count;
        long totalLen = 0;
        long uncachedLen = 0;
        foreach (var item in array)
        {
            var g = new DelayLoadGrid.GridItem();
            all.Add(g);
            g.Name = "item" + item.Name;
            new ResourceMapCell(g, item);
            if (item.IsCached)
            {
                cachedCount++;
            }
            else
            {
                uncachedLen += item.Length;
            }
            totalLen += item.Length;

        
        }
        loadingAssetGrid.InitializeItems(all);
    }

    /// <summary>
    /// Specs download one at a time, largest first, each awaited before the next starts. Because
    /// the method is async void, callers cannot await it.
    /// </summary>
    public async void DownloadAll()
    {
        var array = ResourceMap.Instance.AssetSpecs.Values.OrderByDescending(p => p.Length);
        foreach (var spec in array)
        {
            await spec.Download();

            if (spec.DownloadRequest != null)
            {
                long max = (long)spec.DownloadRequest.downloadedBytes;
                // The progress fraction is multiplied by downloadedBytes: a progress of 0.5 with
                // 1000 bytes logs 500/1000.
                long downloaded = (long)Mathf.Floor(spec.DownloadRequest.downloadProgress * max);
                Debug.Log("DownloadProgress " + downloaded + "/" + max + " " + spec.Name);

                // The request is disposed once it has been logged and dropped from the spec, so a
                // cell's progress timer stops reading it.
                spec.DownloadRequest.Dispose();
                spec.DownloadRequest = null;
            }
            // Pauses via ThreadUtility.Delay(2000) before the next spec starts.
            await ThreadUtility.Delay(2000);
        }
    }
}

/// <summary>
/// Binds one AssetSpec to one grid item. Root is set on Show and destroyed on Hide, and the
/// progress slider is driven by a timer attached to Root.
/// </summary>
public class ResourceMapCell
{
    public DelayLoadGrid.GridItem Item { get; protected set; }
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI sourceText;
    public TextMeshProUGUI contentText;
    public TextMeshProUGUI lengthText;
    public Slider downloadProgress;
    public Image statusImage;
    Button downloadButton;
    Button loadButton;
    protected GameObject Root;
    TimerBehaviour tb;
    public ResourceMapCell(DelayLoadGrid.GridItem _item, AssetSpec _data)
    {
        Item = _item;
        Data = _data;
        _item.OnShow = this.Show;
        _item.OnCreateInstance = this.CreateInstance;
        _item.OnHide = this.Hide;
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Widget references are looked up again from go on every call, so they match the object most
    /// recently shown.
    /// </summary>
    public virtual void Show(GameObject go)
    {
        Root = go;
        nameText = go.FindChildByName("name").GetComponent<TextMeshProUGUI>();
        sourceText = go.FindChildByName("source").GetComponent<TextMeshProUGUI>();
        contentText = go.FindChildByName("content").GetComponent<TextMeshProUGUI>();
        lengthText = go.FindChildByName("length").GetComponent<TextMeshProUGUI>();
        statusImage = go.GetComponent<Image>();
        downloadProgress = go.FindChildByName("downloadProgress").GetComponent<Slider>();

        nameText.text = Data.Name;
        sourceText.text = Data.Source.ToString();
        contentText.text = Data.MD5;
        // Length in bytes is shown as KB with two decimals: 1536 gives 1.50 KB.
        lengthText.text = (Data.Length / 1024f).ToString("0.00") + " KB";
        // White marks a cached spec and red an uncached one.
        statusImage.color = Data.IsCached ? Color.white : Color.red;

        downloadButton = go.FindChildByName("DownloadButton").GetComponent<Button>();
        downloadButton.onClick.AddListener(Download);
        loadButton = go.FindChildByName("LoadButton").GetComponent<Button>();
        loadButton.onClick.AddListener(Load);
        // Starts the progress timer only when a request is already running and this cell has no
        // timer yet.
        if (Data.DownloadRequest != null && tb == null)
        {
            tb = TimerBehaviour.AddBehaviour(ShowDownloadProgress, 0, 0.0f, null, Root);
        }
    }

    /// <summary>
    /// The timer is added only while the cell is shown, because it attaches to Root.
    /// </summary>
    public async void Download()
    {
        await Data.Download();
        if (Root != null)
        {
            tb = TimerBehaviour.AddBehaviour(ShowDownloadProgress, 0, 0.0f, null, Root);
        }
    }

    /// <summary>
    /// Timer callback. It leaves the slider as it is once the request has been cleared, for example
    /// after DownloadAll disposes it.
    /// </summary>
    void ShowDownloadProgress(float f)
    {
        if (Data.DownloadRequest != null)
        {
            downloadProgress.value = Data.DownloadRequest.downloadProgress;
        }
    }

    void Load()
    {
    }

    async Task DoLoad()
    {
        var prefab = await Data.Load<GameObject>(Data.Name);
    }

    public AssetSpec Data
    {
        get; private set;
    }

    GameObject CreateInstance(GameObject prefab)
    {
        var instance = GameObject.Instantiate(prefab);
        return instance;
    }
    /// <summary>
    /// Destroys the object shown for this item; Data and the registered handlers are kept.
    /// </summary>
    void Hide()
    {
        GameObject.Destroy(Root);
    }
}
