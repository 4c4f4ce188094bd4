/*
 * Plays a sound clip through an AudioSource on the hierarchy root, only when the stored state for
 * this component's group is on, using that group's saved volume.
 */
using UnityEngine;

public class AudioPlay : MonoBehaviour
{
    AudioSource soundSource;
    public int group;

    public void PlaySoundAudio(AudioClip clip)
    {
        if (clip == null)
        {
            GameUtility.Debugger.LogWarning(() => { return "AudioClip is null."; }, 7);
            return;
        }

        AudioConfig config = AudioConfig.GetConfig(group);
        if (config.state != 1) // 关闭或者静音
            return;

        if (soundSource == null)
        {
            // Resolved once on the root object and cached for later calls.
            soundSource = this.gameObject.transform.root.gameObject.GetOrAddComponent<AudioSource>();
            soundSource.loop = false;
            soundSource.playOnAwake = false;
        }
        // A clip requested while another is still playing is dropped, not queued.
        if (soundSource.isPlaying == false)
        {
         soundSource.clip = clip;
        soundSource.volume=config.volume;
        soundSource.Play();
        }
    }
}
