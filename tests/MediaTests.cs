/*
 * Checks audio, speech and input code against the engine loop. AudioConfig must persist a group's
 * state and volume, and AudioPlay must create one AudioSource on the root and not replace a clip
 * that is still playing. Speech goes through Speex and back, with quality judged by the Power
 * helper comparing the tone frequency against another frequency. Gesture callbacks only append
 * strings to a list, so the asserts read that list after simulated mouse and scroll input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameModel;
using UnityEngine;
using Xunit;

// Jobs 14-16: audio settings and playback, voice encoding, gestures.
public class MediaTests : EngineTest
{
    [Fact]
    public void AudioConfigPersistsAndAudioPlayPlaysOnlyWhenOnWithoutOverlap()
    {
        AudioConfig.SetConfig(3, 2, 0.25f);
        // Clearing the cache makes GetConfig read back what SetConfig stored instead of the cached
        // entry.
        AudioConfig.configs.Clear();
        var config = AudioConfig.GetConfig(3);
        Assert.Equal(2, config.state);
        Assert.Equal(0.25f, config.volume);

        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        var play = child.AddComponent<AudioPlay>();
        play.group = 3;
        var first = AudioClip.Create("first", 8000, 1, 8000, false);
        play.PlaySoundAudio(first);
        // Group 3 is in state 2, so no sound plays and no AudioSource appears on the root, where
        // AudioPlay would put it.
        Assert.Null(root.GetComponent<AudioSource>());

        AudioConfig.SetConfig(3, 1, 0.5f);
        play.PlaySoundAudio(first);
        // The first clip is still playing, so the second must not replace it: the clip stays the
        // first, and there is only one source under the root.
        play.PlaySoundAudio(AudioClip.Create("second", 8000, 1, 8000, false));
        var source = root.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Same(first, source.clip);
        Assert.Equal(0.5f, source.volume);
        Assert.Single(root.GetComponentsInChildren<AudioSource>(true));
    }

    [Fact]
    public void SpeechRoundTripsThroughSpeexAndClipsConvertWithGain()
    {
        // One second of 16-bit mono at 8000 Hz: 8000 samples × 2 bytes = 16000 bytes, a 440 Hz
        // sine at amplitude 8000.
        var pcm = new byte[8000 * 2];
        for (int i = 0; i < 8000; i++)
        {
            BitConverter.GetBytes((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 8000))).CopyTo(pcm, i * 2);
        }
        var encoded = VoiceTools.EncodeSpeech(pcm, pcm.Length);
        // Under a quarter of 16000 means under 4000 bytes.
        Assert.True(encoded.Length < pcm.Length / 4);
        var decoded = VoiceTools.DecodeSpeech(encoded);
        Assert.Equal(pcm.Length, decoded.Length);
        // The decoded 440 Hz power must be over 20 times the power at 1500 Hz, so the tone
        // survives the round trip.
        Assert.True(Power(decoded, 440) > 20 * Power(decoded, 1500));
        var shorter = Enumerable.Repeat((byte)0xFF, 100).ToArray();
        // Encoding and then decoding this 100-byte input must give an empty array.
        Assert.Empty(VoiceTools.DecodeSpeech(VoiceTools.EncodeSpeech(shorter, shorter.Length)));

        var clip = AudioClip.Create("c", 4, 1, 8000, false);
        clip.SetData(new[] { 0.001f, -0.001f, 0.5f, -0.5f }, 0);
        var bytes = VoiceTools.AudioClipToBytes(clip);
        // The expected values imply a gain: 0.001 × 32767 is about 32.8, and 1310 is about 40
        // times that, while ±0.5 saturates at ±32767.
        Assert.Equal(new short[] { 1310, -1310, 32767, -32767 }, Enumerable.Range(0, 4).Select(i => BitConverter.ToInt16(bytes, i * 2)));
        var data = new float[4];
        VoiceTools.BytesToAudioClip(bytes, 1, 8000, false, 0.5f).GetData(data, 0);
        // 32767 / 32768 × 0.5 ≈ 0.49998, equal to 0.5 at three decimals.
        Assert.Equal(0.5f, data[2], 3);
    }

    /// <summary>
    /// A single-bin DFT over 16-bit little-endian samples at 8000 Hz; it returns the squared
    /// magnitude at that frequency.
    /// </summary>
    static double Power(byte[] pcm, double frequency)
    {
        double re = 0, im = 0;
        for (int i = 0; i < pcm.Length / 2; i++)
        {
            double angle = 2 * Math.PI * frequency * i / 8000;
            re += BitConverter.ToInt16(pcm, i * 2) * Math.Cos(angle);
            im += BitConverter.ToInt16(pcm, i * 2) * Math.Sin(angle);
        }
        return re * re + im * im;
    }

    [Fact]
    public void GesturesReportTapDragAndPinchWithTheHitObject()
    {
        new GameObject("camera").AddComponent<Camera>();
        var box = new GameObject("box");
        box.AddComponent<BoxCollider>();
        box.transform.position = new Vector3(0, 0, 5);
        var host = new GameObject("gestures");
        host.AddComponent<Lean.Touch.LeanTouch>();
        var gestures = host.AddComponent<GestureEventSystem>();
        var log = new List<string>();
        gestures.OnTap = e => log.Add("tap " + e.Selection.name);
        gestures.OnDragBegin = e => log.Add("begin " + e.StartObject.name + " " + e.FingerCount);
        gestures.OnDragMove = e => log.Add("move " + e.DeltaMove.x);
        gestures.OnDragEnd = e => log.Add("end");
        gestures.OnPinch = e => log.Add("pinch");

        // The press, the 5-pixel move and the release take three frames, giving a drag begin, a
        // move with delta x 5 and an end, plus a tap on the box under the centre ray.
        var centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.SetMouse(centre, true);
        EngineLoop.RunFrames(1);
        Input.SetMouse(centre + new Vector3(5, 0, 0), true);
        EngineLoop.RunFrames(1);
        Input.SetMouse(centre + new Vector3(5, 0, 0), false);
        EngineLoop.RunFrames(1);
        Assert.Equal("begin box 1", log[0]);
        Assert.Contains("move 5", log);
        Assert.Contains("end", log);
        Assert.Contains("tap box", log);

        // A scroll step stands for a pinch here, and it must move pinchScale away from 1.
        Input.mouseScrollDelta = new Vector2(0, 1);
        EngineLoop.RunFrames(1);
        Input.mouseScrollDelta = Vector2.zero;
        Assert.Contains("pinch", log);
        Assert.NotEqual(1f, gestures.pinchScale);
    }
}
