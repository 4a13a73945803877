/*
 * Repeats the track's start audio note once per half cycle of the seek tile, adjusting each delay
 * for timer drift and the calibration offset, until Stop destroys the component.
 */
using System;
using UnityEngine;

public class TrackStartAudioPlayController : MonoBehaviour
{
	private float calibrate = 0.1f;
	private float lastPlayTime = float.NaN;
	public TrackPlayController main;
	public void Init()
	{
		calibrate = CalibratePref.Calibrate;
	}


	public void Play()
	{
		if(this == null)
		{
			return;
		}

		Action PrepairePlayAction = () => {};
		PrepairePlayAction = () =>
		{
			PrepairePlay(
					()=>
					{
						PrepairePlayAction();
					});
		};
		PrepairePlayAction();
	}

	void PrepairePlay(Action onFinish)
	{


		if(main.Track.StartAudio.Clip != null)
		{
			float delay = 0;
			float nextPlay = main.Track.Tiles[main.Track.Seek].HalfCycleDuration;
			if(float.IsNaN(lastPlayTime))
			{
				lastPlayTime = Time.time;
				delay = nextPlay;
			}
			else
			{
				float elapsed = Time.time - lastPlayTime;
				// Drift correction: with nextPlay 0.5 and elapsed 0.55, the delay becomes 0.5 +
				// (0.5 − 0.55) = 0.45.
				delay = nextPlay + (nextPlay - elapsed);
				lastPlayTime += nextPlay;
			}
			main.Track.StartAudio.PlayNote(this, main.TrackMusicPlayer.BackgroundAudioSource, delay - calibrate);
			StartCoroutine(FuncGO.delayCoroutine(()=>{onFinish();}, delay));
		}
	}

	public void Stop()
	{
		Destroy(this);
	}
}
