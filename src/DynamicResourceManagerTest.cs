/*
 * Downloads a texture ten times and shows each copy in a clone of the template RawImage, stacking
 * the clones upward. Start raises the debugger level and, when auto is set, runs Right. Right and
 * Error differ only in the URL they pass to TestDownloadTexture.
 */
using Binding;
using Game.Resource;
using GameData;
using GameModel;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class DynamicResourceManagerTest : MonoBehaviour
{
    public RawImage image;
    public bool auto = true;
    // Start is called before the first frame update
    void Start()
    {
        try
        {
            GameUtility.Debugger.debugLevel = GameUtility.DebugLevel.Verbose;
            if (auto)
            {
                Right();
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Caught exception! " + ex.Message);
        }
    }

    public void Error()
    {
        TestDownloadTexture("https://cn.bingccc.com/az/hprichbg/rb/HubbleSaturn_ZH-CN12020278371_1920x1080.jpg").WrapErrors();
    }

    public void Right()
    {
        TestDownloadTexture().WrapErrors();
    }

    async Task TestDownloadTexture(string url = "https://cn.bing.com/az/hprichbg/rb/HubbleSaturn_ZH-CN12020278371_1920x1080.jpg")
    {
        // Each pass awaits its download before cloning, so images appear one at a time and in
        // order.
        for (int i = 0; i < 10; i++)
        {
            var tex = await url.TryDownload<Texture2D>(ResourceCreater.CreaterTexture2D);
            RawImage img = GameObject.Instantiate(image.gameObject).GetComponent<RawImage>();
            img.transform.SetParent(image.transform.parent, false);
            img.texture = tex;
            img.SetNativeSize();
            // SetNativeSize has just set sizeDelta to the texture size, so clone i sits i image
            // heights above the template; with 1080-pixel images, i = 3 lands 3240 units up.
            img.rectTransform.localPosition = new Vector3(image.rectTransform.localPosition.x, image.rectTransform.localPosition.y + img.rectTransform.sizeDelta.y *   i, 0);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }
}
