/*
 * Sends a login "show" event by building a query URL from fixed tag, aid and sid values, a user id
 * and the device identifier, logging it and passing it to HttpUtility.Request. The user id comes
 * from the uid field of the JSON in Token.txt, otherwise from the uid preference, defaulting to
 * "0".
 */
using UnityEngine;
using System.Json;
using GameModel.Json;
using GameUtility;

public static class Analysis
{
    //记录分析错误数量阈值
    public static int AnalysisErrorAid = 0;
    /// <summary>
    /// 上传登录分析数据
    /// </summary>
    public static void ReportShow()
    {
        string url = "http://analysis.example/ADA_Trigger/PHP";
        string tag = "show";
        string aid = "308";
        string uid = GetLastUID();
        string uuid = SystemInfo.deviceUniqueIdentifier;
        string sid = "0";
        // The values are inserted without URL escaping.
        url = string.Format("{0}/sanguo.push.php?tag={1}&aid={2}&uid={3}&uuid={4}&sid={5}", url, tag, aid, uid, uuid, sid);

        Debugger.Log(() => url, AnsyLogType.NetWork);
        HttpUtility.Request(url, null, null, 1, 15);
    }

    static string GetLastUID()
    {
        string content = FileHelp.ReadString("Token.txt");
        if (!string.IsNullOrEmpty(content))
        {
            JsonObject json = (JsonObject)JsonSerializer.Deserialize(content);
            string uid = json["uid"].ToString();
            return uid;
        }
        return PlayerPrefs.GetString("uid", "0");
    }
}
