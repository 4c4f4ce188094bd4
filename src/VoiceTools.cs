/*
 * Turns recorded AudioClip samples into 16-bit PCM with gain and clipping, Speex-encodes that PCM
 * behind an 8-byte header, and reverses both steps. The encoder and decoder are created lazily on
 * first use, using the band mode chosen from SamplingRate at that moment. Changing SamplingRate
 * afterwards does not affect codecs that already exist.
 */
using System;
using UnityEngine;
using NSpeex;

public static class VoiceTools
{
    /// <summary>
    /// 采样
    /// </summary>
    public static int SamplingRate = 8000;

    /// <summary>
    /// 放大倍数
    /// </summary>
    public static int SoundMagnification = 40;

    private static SpeexEncoder _nSpeexEncoder;
    private static SpeexDecoder _nSpeexDecoder;

    private static SpeexEncoder nSpeexEncoder
    {
        get
        {
            // Created once and reused by every later EncodeSpeech call.
            return _nSpeexEncoder ?? (_nSpeexEncoder = CreateEncoder());
        }
    }

    private static SpeexDecoder nSpeexDecoder
    {
        get
        {
            return _nSpeexDecoder ?? (_nSpeexDecoder = CreateDecoder());
        }
    }

    private static SpeexEncoder CreateEncoder()
    {
        var mode = GetBandMode(SamplingRate);
        var ret = new SpeexEncoder(mode)
        {
            Quality = 10
        };
        return ret;
    }

    private static SpeexDecoder CreateDecoder()
    {
        var mode = GetBandMode(SamplingRate);
        var ret = new SpeexDecoder(mode, true);
        return ret;
    }


    /// <summary>
    /// 编码
    /// </summary>
    /// <param name="buf"></param>
    public static byte[] EncodeSpeech(byte[] buf, int len)
    {
        // Reads len bytes as Int16 samples in machine byte order, then cuts the count down to
        // whole frames. With a frame size of 160, for example, 1000 samples become 960 and the
        // rest are dropped.
        var audioDataLength = len / 2;
        var audioDatas = new short[audioDataLength];
        for (int i = 0, j = 0; j < len; j += 2, i++)
        {
            var audioData = BitConverter.ToInt16(buf, j);
            audioDatas[i] = audioData;
        }
        audioDataLength -= audioDataLength % nSpeexEncoder.FrameSize;
        var bytes = new byte[len];
        var encCount = nSpeexEncoder.Encode(audioDatas, 0, audioDataLength, bytes, 0, len);
        // Output layout: 4 bytes holding the encoded size plus 4, then 4 bytes holding the sample
        // count, then the encoded bytes.
        var headerLength = BitConverter.GetBytes(audioDataLength);
        var headerData = BitConverter.GetBytes(encCount + headerLength.Length);
        var buffer = new byte[encCount + headerData.Length + headerLength.Length];
        headerData.CopyTo(buffer, 0);
        headerLength.CopyTo(buffer, headerData.Length);
        Array.Copy(bytes, 0, buffer, headerData.Length + headerLength.Length, encCount);
        return buffer;
    }

    /// <summary>
    /// 解码
    /// </summary>
    /// <param name="buf"></param>
    public static byte[] DecodeSpeech(byte[] buf)
    {
        var headerData = new byte[4];
        var headerAudioLength = new byte[4];

        // Everything after the two 4-byte headers is treated as encoded data, so buf must be at
        // least 8 bytes long.
        var encodedData = new byte[buf.Length - 8];

        Array.Copy(buf, 0, headerData, 0, 4);
        Array.Copy(buf, 4, headerAudioLength, 0, 4);
        Array.Copy(buf, 8, encodedData, 0, buf.Length - 8);


        // The sample count from the header sizes the output, and each sample becomes 2 bytes in
        // machine byte order.
        var audioDecCount = BitConverter.ToInt32(headerAudioLength, 0);
        var dataLength = BitConverter.ToInt32(headerData, 0);

        var outBuffer = new short[audioDecCount];
        var decCount = nSpeexDecoder.Decode(encodedData, 0, encodedData.Length, outBuffer, 0, false);

        var buffer = new byte[audioDecCount * 2];
        for (int i = 0; i < outBuffer.Length; i++)
        {
            byte[] by = BitConverter.GetBytes(outBuffer[i]);
            Array.Copy(by, 0, buffer, i * 2, 2);
        }
        return buffer;

    }

    private static BandMode GetBandMode(int sampleRate)
    {
        // Rates up to 8000 map to narrow, up to 16000 to wide, and anything higher to ultra-wide.
        if (sampleRate <= 8000)
        {
            return BandMode.Narrow;
        }
        if (sampleRate <= 16000)
        {
            return BandMode.Wide;
        }
        return BandMode.UltraWide;
    }


    /// <summary>
    /// 音频AudioClip转为Byte[]
    /// </summary>
    /// <param name="clip"></param>
    /// <returns></returns>
    public static byte[] AudioClipToBytes(AudioClip clip)
    {
        // Works on interleaved samples across all channels. For example, 0.01 × 32767 × 40 =
        // 13106.8, which truncates to 13106, while 0.05 would give 65534 and is clamped to 32767.
        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        var buffer = new byte[clip.samples * clip.channels * 2];
        var rescaleFactor = 32767; //to convert float to Int16  
        for (int i = 0; i < samples.Length; i++)
        {
            // 放大N倍声音,有可能会超
            var intData = (int)(samples[i] * rescaleFactor * SoundMagnification);
            if (intData > rescaleFactor)
            {//处理音量过载
                intData = rescaleFactor;
            }
            if (intData < -rescaleFactor)
            {
                intData = -rescaleFactor;
            }
            var shortData = (Int16)(intData);
            byte[] byteArr = BitConverter.GetBytes(shortData);
            buffer[i * 2] = byteArr[0];
            buffer[i * 2 + 1] = byteArr[1];
        }
        return buffer;
    }

    /// <summary>
    /// 音频Byte[]转为AudioClip  120秒 （播放时间越长，需要的传输资源越多，清晰度越好。通话质量清晰度不需要太好也流畅，所以就设置为8000）
    /// </summary>
    /// <param name="data"></param>
    /// <param name="channels"></param>
    /// <param name="frequency"></param>
    /// <param name="threedimensional"></param>
    /// <param name="gain"></param>
    /// <returns></returns>
    public static AudioClip BytesToAudioClip(byte[] data, int channels, int frequency, bool threedimensional, float gain)
    {
        // Inverse scaling with gain and no clamping. The clip length is the number of floats
        // divided by channels.
        float[] floatData = new float[data.Length / 2];
        for (int i = 0; i < floatData.Length; i++)
        {
            Int16 shortData = BitConverter.ToInt16(data, i * 2);
            floatData[i] = ((float)shortData / 32767) * gain; //放大N倍声音
        }
        AudioClip clip = AudioClip.Create("clip", floatData.Length / channels, channels, frequency, threedimensional);
        clip.SetData(floatData, 0);
        return clip;
    }
}
