/*
 * Drives ResourceManager with two loaders: ResourceLoader, which reads bundles written into the
 * asset-bundle cache, and ResourceMap, which initializes against the stub server and downloads
 * bundles when asked. Bundles come from WriteBundle, XOR-encrypted when a key is passed, and each
 * load is awaited by pumping the loop until its task completes. The last two tests cover scripts
 * built on these loads: AutoLoadDependResource assigning one bundle's texture to two targets, and
 * DynamicResourceManagerTest cloning one downloaded image ten times.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Game.Resource;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 10-13: bundles through ResourceManager, the on-demand resource map and the scripts loading through them.
public class ResourceTests : EngineTest
{
    [Fact]
    public void ResourceLoaderPrefersTheCacheDecryptsAndKeepsBundlesUntilUnloaded()
    {
        ResourceManager.Loader = new GameObject("loader").AddComponent<ResourceLoader>();
        // No cached copy of this bundle exists, so it comes from the shipped data.
        var shipped = Await(ResourceManager.Instantiate("ui/downloadRoot", "DownloadRoot"));
        Assert.NotNull(shipped.FindChildByName("downloadButton"));

        WriteBundle(CachePath("ui/updateMask.ab"), "UpdateMask.json", Encoding.UTF8.GetBytes("{\"name\":\"CachedMask\"}"));
        // The cached bundle names its object CachedMask, so this name shows that the cache was
        // read before the shipped copy.
        Assert.Equal("CachedMask", Await(ResourceManager.Load<GameObject>("ui/updateMask", "UpdateMask")).name);

        // CryptoKey is a global static, so it is set to the bundle's key only for the next load
        // and then cleared.
        ResourceConstant.CryptoKey = "key";
        WriteBundle(CachePath("test/note.ab"), "note.bytes", Encoding.UTF8.GetBytes("secret"), "key");
        Assert.Equal("secret", Await(ResourceManager.Load<TextAsset>("test/note", "note", UnloadLevel.Default, true)).text);
        ResourceConstant.CryptoKey = "";
        File.Delete(CachePath("test/note.ab"));
        // The file is gone, yet the load succeeds because the bundle stays loaded; only UnloadAll
        // drops it, after which the same load gives null.
        Assert.NotNull(Await(ResourceManager.Load<TextAsset>("test/note", "note")));
        ResourceManager.UnloadAll();
        Assert.Null(Await(ResourceManager.Load<TextAsset>("test/note", "note")));
    }

    [Fact]
    public void ResourceMapDownloadsOnDemandAndTheDebugScreenCountsIt()
    {
        // The extra bundle is placed in the CDN folder before the server starts.
        StartServer(prepareCdn: cdn => WriteBundle(Path.Combine(cdn, "extra.ab"), "note.bytes", Encoding.UTF8.GetBytes("remote")));
        ResourceConstant.WebRoot = "http://127.0.0.1:18180/cdn/";
        var map = new GameObject("map").AddComponent<ResourceMap>();
        bool ready = false;
        map.OnInitializeSuccess = () => ready = true;
        // The map is used as the loader only after OnInitializeSuccess has run.
        Assert.True(RunUntil(() => ready));
        ResourceManager.Loader = map;

        Assert.False(map.AssetSpecs["extra.ab"].IsCached);
        Assert.Equal("remote", Await(ResourceManager.Load<TextAsset>("extra", "note")).text);
        // The load downloaded the bundle, so IsCached changes from false to true.
        Assert.True(map.AssetSpecs["extra.ab"].IsCached);

        var screen = new GameObject("debug");
        // The screen is inactive while its grids and text are wired, so every field is set before
        // it starts.
        screen.SetActive(false);
        var debug = screen.AddComponent<ResourceMapDebug>();
        debug.allassetGrid = new GameObject("all").AddComponent<DelayLoadGrid>();
        debug.allassetGrid.itemPrefab = Resources.Load<GameObject>("ResourceMapCell");
        debug.loadingAssetGrid = new GameObject("loading").AddComponent<DelayLoadGrid>();
        debug.summaryText = new GameObject("summary").AddComponent<TextMeshProUGUI>();
        screen.SetActive(true);
        debug.ShowAll();
        // The text components print to the console, so the summary counts are read from Output.
        Assert.Contains("[summary] TC:3", Output);
        Assert.Contains("UC:2", Output);
        Assert.Contains("[name] pack.zip", Output);

        // Each cell is named "item" plus its asset path; clicking its DownloadButton must download
        // that asset until it is cached.
        debug.allassetGrid.gameObject.FindChildByName("itemnotes/readme.txt").FindChildByName("DownloadButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => map.AssetSpecs["notes/readme.txt"].IsCached));
    }

    [Fact]
    public void AutoLoadDependResourceSetsTheLoadedTextures()
    {
        ResourceManager.Loader = new GameObject("loader").AddComponent<ResourceLoader>();
        // Only a PNG header for 4×2 is written, which the engine reads for the size, and the width
        // check below relies on it.
        WriteBundle(CachePath("effects/texture/fire.ab"), "fire.png", Png(4, 2));
        var host = new GameObject("fx");
        host.SetActive(false);
        var auto = host.AddComponent<AutoLoadDependResource>();
        var raw = new GameObject("raw").AddComponent<RawImage>();
        var renderer = new GameObject("mesh").AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Standard"));
        // Both entries use the same texture path, one for a RawImage and one for a renderer's
        // material.
        auto.textures = new[] { new DependResource { rawimage = raw, texturePath = "fire" }, new DependResource { renderPath = renderer, texturePath = "fire" } };
        host.SetActive(true);

        Assert.True(RunUntil(() => raw.texture != null && renderer.sharedMaterial.mainTexture != null));
        Assert.Equal(4, raw.texture.width);
    }

    [Fact]
    public void DynamicResourceTestStacksTenCopiesOfOneDownload()
    {
        StartServer(prepareCdn: cdn => File.WriteAllBytes(Path.Combine(cdn, "image.png"), Png(8, 6)));
        var parent = new GameObject("parent");
        var image = new GameObject("image").AddComponent<RawImage>();
        image.transform.SetParent(parent.transform, false);
        var host = new GameObject("test");
        host.SetActive(false);
        var test = host.AddComponent<DynamicResourceManagerTest>();
        // With auto off, nothing downloads on start; the private TestDownloadTexture is invoked
        // through reflection instead.
        test.auto = false;
        test.image = image;
        host.SetActive(true);
        var download = typeof(DynamicResourceManagerTest).GetMethod("TestDownloadTexture", BindingFlags.NonPublic | BindingFlags.Instance);

        var task = (Task)download.Invoke(test, new object[] { "http://127.0.0.1:18180/cdn/image.png" });
        Assert.True(RunUntil(() => task.IsCompleted));
        var copies = parent.GetComponentsInChildren<RawImage>(true).Where(c => c != image).ToList();
        Assert.Equal(10, copies.Count);
        Assert.Single(copies.Select(c => c.texture).Distinct());
        // The copies stack by the image height: the tenth (index 9) of a 6-pixel-high image sits
        // at y = 6 × 9 = 54.
        Assert.Equal(6 * 9, copies[9].rectTransform.localPosition.y);

        ((Task)download.Invoke(test, new object[] { "http://127.0.0.1:18180/cdn/missing.png" })).WrapErrors();
        // The failed download's error surfaces in the console with the file name.
        Assert.True(RunUntilOutput("missing.png"));
    }
}
