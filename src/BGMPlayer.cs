using UnityEngine;

/// <summary>
/// One background music track for SoundPlayer: its own GameObject with a looping AudioSource,
/// faded in, out and to a new volume over time. Built with no name, it holds no track and every
/// call does nothing. The heard volume is the master volume (SetVolume) times the track volume
/// (changeVolume) times the fade.
/// </summary>
public class BGMPlayer
{
	private GameObject	m_Obj;
	private AudioSource	m_Source;

	private float	m_fMaster = 1f;		// 全体の音量
	private float	m_fTrack = 1f;		// 曲の音量
	private float	m_fFade = 0f;		// フェードの割合

	// フェード（割合）
	private float	m_fFadeFrom;
	private float	m_fFadeTo;
	private float	m_fFadeStart;
	private float	m_fFadeTime;
	private bool	m_bStopAfterFade;

	// 音量変更
	private float	m_fTrackFrom;
	private float	m_fTrackTo = 1f;
	private float	m_fTrackStart;
	private float	m_fTrackTime;

	private bool	m_bPause;
	private float	m_fPauseStart;

	public BGMPlayer()
	{
	}

	public BGMPlayer(string resourceName)
	{
		m_Obj = new GameObject("BGMPlayer");
		m_Source = m_Obj.AddComponent<AudioSource>();
		m_Source.clip = Resources.Load<AudioClip>(resourceName);
		m_Source.loop = true;
		Apply();
	}

	public void SetVolume(float volume)
	{
		m_fMaster = volume;
		Apply();
	}

	// フェードインしながら再生する
	public void playBGM(float fadeTime)
	{
		if (m_Source == null) {
			return;
		}
		m_bPause = false;
		StartFade(0f, 1f, fadeTime, false);
		m_Source.Play();
	}

	// 一時停止から再開する
	public void playBGM()
	{
		if (m_Source == null || !m_bPause) {
			return;
		}
		m_bPause = false;
		// 止まっていた間はフェードも進めない
		float fPaused = Time.time - m_fPauseStart;
		m_fFadeStart += fPaused;
		m_fTrackStart += fPaused;
		m_Source.UnPause();
	}

	public void pauseBGM()
	{
		if (m_Source == null || m_bPause) {
			return;
		}
		m_bPause = true;
		m_fPauseStart = Time.time;
		m_Source.Pause();
	}

	// フェードアウトして止める
	public void stopBGM(float fadeTime)
	{
		if (m_Source == null) {
			return;
		}
		StartFade(m_fFade, 0f, fadeTime, true);
	}

	// 曲の音量を fadeTime 秒で volume に変える
	public void changeVolume(float volume, float fadeTime)
	{
		if (m_Source == null) {
			return;
		}
		m_fTrackFrom = m_fTrack;
		m_fTrackTo = volume;
		m_fTrackStart = Time.time;
		m_fTrackTime = fadeTime;
		update();
	}

	// 毎フレーム呼ばれ、フェードを進める
	public void update()
	{
		if (m_Source == null || m_bPause) {
			return;
		}
		m_fFade = Step(m_fFadeFrom, m_fFadeTo, m_fFadeStart, m_fFadeTime);
		m_fTrack = Step(m_fTrackFrom, m_fTrackTo, m_fTrackStart, m_fTrackTime);
		Apply();
		if (m_bStopAfterFade && m_fFade == m_fFadeTo) {
			m_bStopAfterFade = false;
			m_Source.Stop();
		}
	}

	public void destory()
	{
		if (m_Obj != null) {
			Object.Destroy(m_Obj);
		}
		m_Obj = null;
		m_Source = null;
	}

	private void StartFade(float from, float to, float fadeTime, bool bStop)
	{
		m_fFadeFrom = from;
		m_fFadeTo = to;
		m_fFadeStart = Time.time;
		m_fFadeTime = fadeTime;
		m_bStopAfterFade = bStop;
		update();
	}

	// from から to へ、start から time 秒かけて進んだ値
	private static float Step(float from, float to, float start, float time)
	{
		float fRate = (time <= 0f) ? 1f : (Time.time - start) / time;
		if (fRate >= 1f) {
			return to;
		}
		return from + (to - from) * fRate;
	}

	private void Apply()
	{
		if (m_Source != null) {
			m_Source.volume = m_fMaster * m_fTrack * m_fFade;
		}
	}
}
