using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Loads the track's music over frames, then raises OnMusicDataLoaded; Play starts it at an offset
/// (a negative offset starts it that much later).
/// </summary>
public class TrackMusicPlayer : MonoBehaviour
{
    public AudioSource BackgroundAudioSource;
    public UnityEvent OnMusicDataLoaded = new UnityEvent();

    public void Init()
    {
        StartCoroutine(LoadMusic());
    }

    IEnumerator LoadMusic()
    {
        AudioClip clip = BackgroundAudioSource.clip;
        if (clip != null)
        {
            clip.LoadAudioData();
        }
        do
        {
            yield return null;
        } while (clip != null && clip.loadState == AudioDataLoadState.Loading);
        OnMusicDataLoaded.Invoke();
    }

    public void Play(float offset)
    {
        BackgroundAudioSource.time = Mathf.Max(offset, 0);
        if (offset >= 0)
        {
            BackgroundAudioSource.Play();
        }
        else
        {
            BackgroundAudioSource.PlayDelayed(-offset);
        }
    }
}
