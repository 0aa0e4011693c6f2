/*
 * Sets and fades the volumes of a fixed set of AudioSources from the music and sound volumes held
 * by AppController.Instance. Music sources (BackgroundSource, MenuSource) take the music volume;
 * every other source, including each SpecificSource entry, takes the sound volume. All fades run
 * as coroutines on this component, so UpdateVolumes and fadeOut cancel any fade in progress, on
 * any source. The Play methods do nothing when their source is unassigned.
 */
using UnityEngine;
using System.Collections;
using lannebex.domain;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    private float musicVolume;
	private float soundVolume;
	public AudioSource BackgroundSource;
	public AudioSource MenuSource;
	public AudioSource MenuButonSource;
	public AudioSource HintSource;
	public AudioSource PenaltySource;
	public AudioSource FoundSource;
	public AudioSource ClickSource;
	public AudioSource RotateSource;
	public List<AudioSource> SpecificSource;

	/// <summary>
	/// Music starts silent so that the fade started in Start can raise it from zero.
	/// </summary>
	void Awake()
	{
		BackgroundSource.volume = 0;
		MenuSource.volume = 0;
	}

	// Use this for initialization
	void Start()
	{
		UpdateVolumes ();
		Debug.Log ("BackgroundSourceClip: " + PlayerPrefs.GetString("BackgroundSourceClip"));
		if (PlayerPrefs.HasKey ("BackgroundSourceClip")) {
			BackgroundSource.clip = Resources.Load<AudioClip>(PlayerPrefs.GetString("BackgroundSourceClip"));
		}
		// fade first sets the volume back to 0, overriding the value UpdateVolumes just set, and
		// then raises it to musicVolume over 2 seconds.
		StartCoroutine(fade (BackgroundSource,0, musicVolume, 2.0f, 0f));
	}

	void OnApplicationQuit()
	{
		NortevikUtils.NortevikDebugOut("***** AudioManager:OnApplicationQuit");
		StopAllCoroutines();
	}

	public void LoadMaxVolume()
	{
		musicVolume = AppController.Instance.MusicVolume;
	}

	public void UpdateVolumes()
	{
		// Stopping running fades first keeps them from overwriting the volumes set below on later
		// frames.
		StopAllCoroutines();
		musicVolume = AppController.Instance.MusicVolume; 
		soundVolume = AppController.Instance.SoundVolume;

		if (null!=BackgroundSource)
		{
			BackgroundSource.volume = musicVolume;
		}
		if (null!=MenuSource)
		{
			MenuSource.volume = musicVolume;
		}
		if (null!=MenuButonSource)
		{
			MenuButonSource.volume = soundVolume;
		}
		if (null!=HintSource)
		{
			HintSource.volume = soundVolume;
		}
		if (null!=PenaltySource)
		{
			PenaltySource.volume = soundVolume;
		}
		if (null!=FoundSource)
		{
			FoundSource.volume = soundVolume;
		}
		if (null!=ClickSource)
		{
			ClickSource.volume = soundVolume;
		}
		if (null!=RotateSource)
		{
			RotateSource.volume = soundVolume;
		}
		if (SpecificSource.Count > 0) 
		{
			foreach(AudioSource source in SpecificSource)
			{
				source.volume = soundVolume;
			}
		}
	}

	public void fadeIn(AudioSource source, float time, float delay = 0)
	{
		// The target is always musicVolume, even when a sound-effect source is passed.
		StartCoroutine(fade(source, source.volume, musicVolume, time, delay));
	}

	public void fadeOut(AudioSource source, float time, float delay = 0)
	{
		// This cancels every coroutine on this component, including fades on other sources.
		StopAllCoroutines();
		if (source.volume != 0 && source.isPlaying)
		{
			StartCoroutine(fade(source, source.volume, 0, time, delay));
		}
	}

	private IEnumerator fade(AudioSource source, float fromVolume, float toVolume, float time, float delay=0)
	{
		if (delay != 0) 
		{
			yield return new WaitForSeconds(delay);
		}
		float elapsedTime = 0.0f;
		source.volume = fromVolume;
		if (!source.isPlaying) 
		{
			source.Play();
		}
		while (elapsedTime < time)
		{
			// Each frame moves from the current volume toward the target by elapsed/time; with
			// time 2 and elapsed 1, the volume goes halfway from its current value to the target.
			float newVolume = Mathf.Lerp(source.volume, toVolume, (elapsedTime / time));
			source.volume = newVolume;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		// Playback is stopped only when the fade targets silence.
		if (toVolume == 0) {
			source.Stop ();
		}
	}

	public void PlayMenuButton()
	{
		if (null != MenuButonSource) 
		{
			MenuButonSource.Play();
		}
	}
	public void PlayHint()
	{
		if (null != HintSource)
		{
			HintSource.Play();
		}
	}
	public void PlayPenalty()
	{
		if (null != PenaltySource)
		{
			PenaltySource.Play();
		}
	}
	public void PlayFound()
	{
		if (null != FoundSource)
		{
			FoundSource.Play();
		}
	}
	public void PlayClick()
	{
		if (null != ClickSource)
		{
			ClickSource.Play();
		}
	}
	public void PlayRotate()
	{
		if (null != RotateSource)
		{
			RotateSource.Play();
		}
	}
	public void PlaySpecificSound(int index)
	{
		// An index equal to or greater than the list's count plays nothing.
		if (SpecificSource.Count > index) 
		{
			SpecificSource[index].Play();
		}
	}
}
