/*
 * Plays one looping clip whose volume only moves while update is called repeatedly: each call
 * samples the play/stop fade and the change fade, then writes their product into the AudioSource.
 * A Fade interpolates linearly from from to to over time seconds of game time, counted from start.
 * Pausing freezes update, and resuming moves both fades' start times forward by the paused span. A
 * stop through stopBGM takes effect only in an update that finds the fade at its target.
 */
using UnityEngine;

/// <summary>
/// One looping background track of SoundPlayer on its own GameObject. The volume heard is
/// SetVolume times changeVolume times the fade; built with no name, every call does nothing.
/// </summary>
public class BGMPlayer
{
	private class Fade
	{
		public float from;
		public float to;
		public float start;
		public float time;
		public float value;
		/// <summary>
		/// A new Fade is at rest: from, start and time are 0, so Update returns to at once.
		/// </summary>
		public Fade(float value)
		{
			this.to = value;
			this.value = value;
		}
		public void Start(float from, float to, float time)
		{
			this.from = from;
			this.to = to;
			this.start = Time.time;
			this.time = time;
		}
		public void Update()
		{
			// For example, a fade from 0 to 1 over 2 s, sampled 0.5 s in, gives 0.25; a time of 0
			// or less jumps straight to the target.
			float rate = (this.time <= 0f) ? 1f : (Time.time - this.start) / this.time;
			this.value = (rate >= 1f) ? this.to : this.from + (this.to - this.from) * rate;
		}
	}

	private GameObject bgmPlayerObj;

	private AudioSource audioSource;

	private float volume = 1f;

	/// <summary>
	/// The fade starts at 0, so the player is silent until playBGM; the change starts at 1.
	/// </summary>
	private BGMPlayer.Fade fade = new BGMPlayer.Fade(0f);

	private BGMPlayer.Fade change = new BGMPlayer.Fade(1f);

	private bool stopAfterFade;

	private bool pause;

	private float pauseTime;

	public BGMPlayer()
	{
	}

	public BGMPlayer(string resourceName)
	{
		this.bgmPlayerObj = new GameObject("BGMPlayer");
		this.audioSource = this.bgmPlayerObj.AddComponent<AudioSource>();
		this.audioSource.clip = Resources.Load<AudioClip>(resourceName);
		this.audioSource.loop = true;
		// The fade is 0 here, so the source is created at volume 0.
		this.Apply();
	}

	public void SetVolume(float volume)
	{
		this.volume = volume;
		this.Apply();
	}

	public void playBGM(float fadeTime)
	{
		if (this.audioSource != null)
		{
			this.pause = false;
			this.fade.Start(0f, 1f, fadeTime);
			this.stopAfterFade = false;
			// The update runs before Play so the source starts at this instant's faded volume: 0
			// for a fade-in, full when fadeTime is 0.
			this.update();
			this.audioSource.Play();
		}
	}

	/// <summary>
	/// Resumes after pauseBGM; the fades do not run on while paused.
	/// </summary>
	public void playBGM()
	{
		if (this.audioSource != null && this.pause)
		{
			this.pause = false;
			// For example, a pause at 10 s and a resume at 13 s move both starts forward by 3 s,
			// so a half-finished fade continues from halfway.
			float paused = Time.time - this.pauseTime;
			this.fade.start += paused;
			this.change.start += paused;
			this.audioSource.UnPause();
		}
	}

	public void pauseBGM()
	{
		if (this.audioSource != null && !this.pause)
		{
			this.pause = true;
			this.pauseTime = Time.time;
			this.audioSource.Pause();
		}
	}

	public void stopBGM(float fadeTime)
	{
		if (this.audioSource != null)
		{
			// The fade starts from the current value, so a stop during a fade-in does not jump up
			// first.
			this.fade.Start(this.fade.value, 0f, fadeTime);
			this.stopAfterFade = true;
			this.update();
		}
	}

	public void changeVolume(float volume, float fadeTime)
	{
		if (this.audioSource != null)
		{
			this.change.Start(this.change.value, volume, fadeTime);
			this.update();
		}
	}

	public void update()
	{
		// While paused, neither fade is sampled and the volume is left as it was.
		if (this.audioSource == null || this.pause)
		{
			return;
		}
		this.fade.Update();
		this.change.Update();
		this.Apply();
		// Update sets value to exactly to once the rate reaches 1, so the stop comes on the first
		// update after the fade ends; with fadeTime 0 it comes inside stopBGM's own update.
		if (this.stopAfterFade && this.fade.value == this.fade.to)
		{
			this.stopAfterFade = false;
			this.audioSource.Stop();
		}
	}

	public void destory()
	{
		if (this.bgmPlayerObj != null)
		{
			Object.Destroy(this.bgmPlayerObj);
		}
		// With both fields null, every later call returns at its null check.
		this.bgmPlayerObj = null;
		this.audioSource = null;
	}

	private void Apply()
	{
		if (this.audioSource != null)
		{
			this.audioSource.volume = this.volume * this.change.value * this.fade.value;
		}
	}
}
