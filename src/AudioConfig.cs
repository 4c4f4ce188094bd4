using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音频设置
/// </summary>
public class AudioConfig
{
    /// <summary>
    /// 配置集合
    /// </summary>
    public static Dictionary<int, AudioConfig> configs = new Dictionary<int, AudioConfig>();
    /// <summary>
    /// 音频组
    /// </summary>
    private int group = 0;
    /// <summary>
    /// 音量
    /// </summary>
    public float volume =0.5f;
    /// <summary>
    /// 0关闭 1开启 2静音
    /// </summary>
    public int state = 1;
    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="g"></param>
    public AudioConfig(int g)
    {
        this.group = g;
    }
    /// <summary>
    /// 获取一个配置
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public static AudioConfig GetConfig(int group)
    {
        // Each group's config is created on first request, loads its stored values once, and is
        // cached after that.
        AudioConfig config = null;
        if (!configs.ContainsKey(group))
        {
            config = new AudioConfig(group);
            config.Initialize();
            configs[group] = config;
        }
        else
        {
            config = configs[group];
        }

        return config;
    }
    /// <summary>
    /// 设置音频配置
    /// </summary>
    /// <param name="group">组</param>
    /// <param name="st">状态</param>
    /// <param name="vo">音量</param>
    public static void SetConfig(int group, int st, float vo)
    {
        // This runs Initialize for a new group before Change overwrites the values.
        AudioConfig config = GetConfig(group);
        config.Change(st, vo);
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize()
    {
        // For group 3 the keys are "AudioState_3" and "AudioVolume_3".
        string st = "AudioState_" + group.ToString();
        string vo = "AudioVolume_" + group.ToString();

        // Missing keys keep the defaults: state 1 and volume 0.5.
        if (PlayerPrefs.HasKey(st))
        {
            this.state = PlayerPrefs.GetInt(st);
        }
        if (PlayerPrefs.HasKey(vo))
        {
            this.volume = PlayerPrefs.GetFloat(vo);
        }
    }
    /// <summary>
    /// 改变
    /// </summary>
    /// <param name="st"></param>
    /// <param name="vo"></param>
    public void Change(int st, float vo)
    {
        this.state = st;
        this.volume = vo;

        // Every change goes straight to PlayerPrefs, so it is read back on the next run.
        string sn = "AudioState_" + group.ToString();
        string vn = "AudioVolume_" + group.ToString();
        PlayerPrefs.SetInt(sn, state);
        PlayerPrefs.SetFloat(vn, volume);
    }
}
