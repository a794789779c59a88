/*
 * Plays sound effects and background music by key. The constructor fills a table that maps keys
 * such as "se005" or "bgm002" to resource paths, and creates one GameObject with a single
 * AudioSource that every effect shares. Effect clips are loaded on first use and cached in their
 * table entry, and InitResource forces that load ahead of time. Music uses two BGMPlayer slots:
 * starting a new track calls stopBGM on the current player with the given fade time and moves it
 * to the fade-out slot, so the old and new tracks can overlap. SoundPlayer is not a MonoBehaviour,
 * so its owner must call Update each frame, and SetVolume stores a volume that later tracks
 * inherit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundPlayer
{
	/// <summary>
	/// One table entry holds the path passed to Resources.Load, a descriptive label, and the clip
	/// once it has been loaded. The clip stays null until PlaySE first loads it.
	/// </summary>
	private class AudioClipInfo
	{
		public string resourceName;
		public string name;
		public AudioClip clip;
		public AudioClipInfo(string resourceName, string name)
		{
			this.resourceName = resourceName;
			this.name = name;
		}
	}

	/// <summary>
	/// Holds the track created by the latest LoadBGM or PlayBGM with a name. PlayBGM with an empty
	/// name starts this player.
	/// </summary>
	private BGMPlayer curBGMPlayer;

	/// <summary>
	/// Holds the previous track, kept here after stopBGM so it can fade while the new one starts.
	/// On the next track change destory is called on it and the slot is replaced.
	/// </summary>
	private BGMPlayer fadeOutBGMPlayer;

	private GameObject soundPlayerObj;

	private AudioSource audioSource;

	/// <summary>
	/// Keyed by the strings callers pass to PlaySE, LoadBGM and PlayBGM. PlaySE returns false for
	/// an unknown key, and the music methods create a BGMPlayer with no arguments instead.
	/// </summary>
	private Dictionary<string, SoundPlayer.AudioClipInfo> audioClips = new Dictionary<string, SoundPlayer.AudioClipInfo>();

	/// <summary>
	/// Keeps the last value given to SetVolume and applies it to each newly created named
	/// BGMPlayer, so a track change keeps the volume.
	/// </summary>
	private float m_volume = 1f;

	public SoundPlayer()
	{
		// Keys must be unique, because Dictionary.Add throws on a duplicate key.
		this.audioClips.Add("se000", new SoundPlayer.AudioClipInfo("SE/A5_06174", "戦闘突入"));
		this.audioClips.Add("se001", new SoundPlayer.AudioClipInfo("SE/A5_06176", "勝利"));
		this.audioClips.Add("se002", new SoundPlayer.AudioClipInfo("SE/A5_06179", "休息"));
		this.audioClips.Add("se003", new SoundPlayer.AudioClipInfo("SE/A5_06180", "達成"));
		this.audioClips.Add("se004", new SoundPlayer.AudioClipInfo("SE/A5_04110", "弓を射る"));
		this.audioClips.Add("se005", new SoundPlayer.AudioClipInfo("SE/A5_04111", "弓攻撃ヒット"));
		this.audioClips.Add("se006", new SoundPlayer.AudioClipInfo("SE/A5_04104", "クリティカル"));
		this.audioClips.Add("se007", new SoundPlayer.AudioClipInfo("SE/A5_04131", "スキルチャージ"));
		this.audioClips.Add("se008", new SoundPlayer.AudioClipInfo("SE/A5_04120", "スキルヒット"));
		this.audioClips.Add("se009", new SoundPlayer.AudioClipInfo("SE/A5_04118", "完全ガード"));
		this.audioClips.Add("se010", new SoundPlayer.AudioClipInfo("SE/se_battle15", "半ガード"));
		this.audioClips.Add("se011", new SoundPlayer.AudioClipInfo("SE/se_battle03", "ガード失敗"));
		this.audioClips.Add("se012", new SoundPlayer.AudioClipInfo("SE/A5_04138", "敗北"));
		this.audioClips.Add("se013", new SoundPlayer.AudioClipInfo("SE/A5_01027", "装備着用"));
		this.audioClips.Add("se014", new SoundPlayer.AudioClipInfo("SE/A5_01028", "装備をはずす"));
		this.audioClips.Add("se015", new SoundPlayer.AudioClipInfo("SE/message_pi", "決定"));
		this.audioClips.Add("se016", new SoundPlayer.AudioClipInfo("SE/kettei-01", "メニュー"));
		this.audioClips.Add("se017", new SoundPlayer.AudioClipInfo("SE/A5_02038", "宝箱を開ける"));
		this.audioClips.Add("se018", new SoundPlayer.AudioClipInfo("SE/shop", "店での売買成立"));
		this.audioClips.Add("se019", new SoundPlayer.AudioClipInfo("SE/move", "マップ間、建物などの移動時"));
		this.audioClips.Add("se020", new SoundPlayer.AudioClipInfo("SE/system46", "タップ移動でのタップ音"));
		this.audioClips.Add("se021", new SoundPlayer.AudioClipInfo("SE/se_switch02", "スイッチ音"));
		this.audioClips.Add("se022", new SoundPlayer.AudioClipInfo("SE/se_sound09", "重いドアが開く音"));
		this.audioClips.Add("se023", new SoundPlayer.AudioClipInfo("SE/cheer", "歓声"));
		this.audioClips.Add("se024", new SoundPlayer.AudioClipInfo("SE/A5_06175", "強化失敗"));
		this.audioClips.Add("se025", new SoundPlayer.AudioClipInfo("SE/reflection", "ホークアイ"));
		this.audioClips.Add("se026", new SoundPlayer.AudioClipInfo("SE/A5_03063", "ワープ"));
		this.audioClips.Add("se027", new SoundPlayer.AudioClipInfo("SE/A5_06197", "重要アイテムゲット"));
		this.audioClips.Add("se028", new SoundPlayer.AudioClipInfo("SE/A5_03078", "岩の出現音"));
		this.audioClips.Add("se029", new SoundPlayer.AudioClipInfo("SE/A5_03093", "レベルアップ"));
		this.audioClips.Add("se030", new SoundPlayer.AudioClipInfo("SE/A5_03087", "回復"));
		this.audioClips.Add("se031", new SoundPlayer.AudioClipInfo("SE/A5_03075", "風の攻撃"));
		this.audioClips.Add("se032", new SoundPlayer.AudioClipInfo("SE/A5_03096", "パワーアップ"));
		this.audioClips.Add("se033", new SoundPlayer.AudioClipInfo("SE/darkness01", "呪い、闇"));
		this.audioClips.Add("se034", new SoundPlayer.AudioClipInfo("SE/A5_04109", "噛みつき"));
		this.audioClips.Add("se035", new SoundPlayer.AudioClipInfo("SE/A5_03081", "硬くなる"));
		this.audioClips.Add("se036", new SoundPlayer.AudioClipInfo("SE/Eddy1", "毒"));
		this.audioClips.Add("se037", new SoundPlayer.AudioClipInfo("SE/explosion04", "ブラックボム"));
		this.audioClips.Add("se038", new SoundPlayer.AudioClipInfo("SE/punch2", "複数攻撃"));
		this.audioClips.Add("se039", new SoundPlayer.AudioClipInfo("SE/A5_04140", "封印魔法"));
		this.audioClips.Add("se040", new SoundPlayer.AudioClipInfo("SE/A5_03066", "火玉"));
		this.audioClips.Add("se041", new SoundPlayer.AudioClipInfo("SE/magical25", "強化解除"));
		this.audioClips.Add("se042", new SoundPlayer.AudioClipInfo("SE/falling1", "落下"));
		this.audioClips.Add("se043", new SoundPlayer.AudioClipInfo("SE/A5_06181", "イベント完了"));
		this.audioClips.Add("se044", new SoundPlayer.AudioClipInfo("SE/se_escape", "逃亡"));
		this.audioClips.Add("se045", new SoundPlayer.AudioClipInfo("SE/thunder01", "雷"));
		this.audioClips.Add("se046", new SoundPlayer.AudioClipInfo("SE/magic-electron4", "ラスボス断末魔"));
		this.audioClips.Add("bgm000", new SoundPlayer.AudioClipInfo("Bgm/village04", "最初の村"));
		this.audioClips.Add("bgm001", new SoundPlayer.AudioClipInfo("Bgm/town09", "試練の森"));
		this.audioClips.Add("bgm002", new SoundPlayer.AudioClipInfo("Bgm/battle36", "戦闘"));
		this.audioClips.Add("bgm003", new SoundPlayer.AudioClipInfo("Bgm/theme03", "プロローグ"));
		this.audioClips.Add("bgm004", new SoundPlayer.AudioClipInfo("Bgm/field09", "フィールド"));
		this.audioClips.Add("bgm005", new SoundPlayer.AudioClipInfo("Bgm/town25", "ペタの村"));
		this.audioClips.Add("bgm006", new SoundPlayer.AudioClipInfo("Bgm/dangeon09", "井戸の中"));
		this.audioClips.Add("bgm007", new SoundPlayer.AudioClipInfo("Bgm/dangeon01", "火の山"));
		this.audioClips.Add("bgm008", new SoundPlayer.AudioClipInfo("Bgm/town14", "ジュノベール"));
		this.audioClips.Add("bgm009", new SoundPlayer.AudioClipInfo("Bgm/dangeon14", "天の塔"));
		this.audioClips.Add("bgm010", new SoundPlayer.AudioClipInfo("Bgm/dangeon20", "凍りついた城"));
		this.audioClips.Add("bgm011", new SoundPlayer.AudioClipInfo("Bgm/town17", "港町セルビド"));
		this.audioClips.Add("bgm012", new SoundPlayer.AudioClipInfo("Bgm/dangeon17", "山越えの洞窟"));
		this.audioClips.Add("bgm013", new SoundPlayer.AudioClipInfo("Bgm/village09", "神殿(外)"));
		this.audioClips.Add("bgm014", new SoundPlayer.AudioClipInfo("Bgm/event09b", "神殿"));
		this.audioClips.Add("bgm015", new SoundPlayer.AudioClipInfo("Bgm/event36", "悪夢の渦"));
		this.audioClips.Add("bgm016", new SoundPlayer.AudioClipInfo("Bgm/battle09", "ボス戦闘"));
		this.audioClips.Add("bgm017", new SoundPlayer.AudioClipInfo("Bgm/event35", "襲われた村"));
		this.audioClips.Add("bgm018", new SoundPlayer.AudioClipInfo("Bgm/lastboss04", "ラスボス"));
		this.audioClips.Add("bgm019", new SoundPlayer.AudioClipInfo("Bgm/theme14", "OP、ED"));
		// soundPlayerObj is always null at this point in the constructor, so each SoundPlayer
		// instance creates its own GameObject and AudioSource.
		if (this.soundPlayerObj == null)
		{
			this.soundPlayerObj = new GameObject("SoundPlayer");
			this.audioSource = this.soundPlayerObj.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// Walks keys se000 to se040 and calls PlaySE with bPlay false, which loads and caches each
	/// clip without playing it. Those effects then skip the load when first played, while se041 to
	/// se046 are still loaded on their first PlaySE call.
	/// </summary>
	public void InitResource()
	{
		string text = string.Empty;
		for (int i = 0; i <= 40; i++)
		{
			// Builds a three-digit key: i = 7 gives "se007" and i = 23 gives "se023".
			if (i < 10)
			{
				text = "se00" + i;
			}
			else if (i < 100)
			{
				text = "se0" + i;
			}
			this.PlaySE(text, false);
		}
	}

	/// <summary>
	/// Applies the value to the effect source and both music players at once. It also stores the
	/// value for players created later.
	/// </summary>
	public void SetVolume(float volume)
	{
		this.m_volume = volume;
		if (this.audioSource != null)
		{
			this.audioSource.volume = volume;
		}
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.SetVolume(volume);
		}
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.SetVolume(volume);
		}
	}

	/// <summary>
	/// Returns true only when the effect was actually played. It returns false for an unknown key,
	/// and also when bPlay is false, even though the clip has just been loaded.
	/// </summary>
	public bool PlaySE(string strSE, bool bPlay)
	{
		if (!this.audioClips.ContainsKey(strSE))
		{
			return false;
		}
		SoundPlayer.AudioClipInfo audioClipInfo = this.audioClips[strSE];
		// Once a clip is stored here, later calls for the same key reuse it instead of loading
		// again.
		if (audioClipInfo.clip == null)
		{
			audioClipInfo.clip = (AudioClip)Resources.Load(audioClipInfo.resourceName);
		}
		if (!bPlay)
		{
			return false;
		}
		// PlayOneShot lets several effects overlap on the one shared AudioSource instead of
		// cutting each other off.
		this.audioSource.PlayOneShot(audioClipInfo.clip);
		return true;
	}

	/// <summary>
	/// Loads the clip if needed, then plays it.
	/// </summary>
	public bool PlaySE(string strSE)
	{
		return this.PlaySE(strSE, true);
	}

	/// <summary>
	/// Switches to a new track without starting it; a later PlayBGM with an empty name starts it.
	/// The order matters: the old fade-out player is disposed before the current one takes its
	/// place, so at most two players are held.
	/// </summary>
	public void LoadBGM(string bgmName, float fadeTime)
	{
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.destory();
		}
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.stopBGM(fadeTime);
			this.fadeOutBGMPlayer = this.curBGMPlayer;
		}
		// An unknown name leaves an argumentless BGMPlayer as the current player and skips the
		// volume setup.
		if (!this.audioClips.ContainsKey(bgmName))
		{
			this.curBGMPlayer = new BGMPlayer();
		}
		else
		{
			this.curBGMPlayer = new BGMPlayer(this.audioClips[bgmName].resourceName);
			this.curBGMPlayer.SetVolume(this.m_volume);
		}
	}

	/// <summary>
	/// With a non-empty name this does the same switch as LoadBGM, then starts the new track with
	/// the fade time. With an empty name it starts the track already prepared by LoadBGM.
	/// </summary>
	public void PlayBGM(string bgmName, float fadeTime)
	{
		if (bgmName.Length > 0)
		{
			if (this.fadeOutBGMPlayer != null)
			{
				this.fadeOutBGMPlayer.destory();
			}
			if (this.curBGMPlayer != null)
			{
				this.curBGMPlayer.stopBGM(fadeTime);
				this.fadeOutBGMPlayer = this.curBGMPlayer;
			}
			// For an unknown name the old track still fades out, but the new argumentless player
			// is not started.
			if (!this.audioClips.ContainsKey(bgmName))
			{
				this.curBGMPlayer = new BGMPlayer();
			}
			else
			{
				this.curBGMPlayer = new BGMPlayer(this.audioClips[bgmName].resourceName);
				this.curBGMPlayer.SetVolume(this.m_volume);
				this.curBGMPlayer.playBGM(fadeTime);
			}
		}
		else
		{
			// An empty name needs an earlier LoadBGM or PlayBGM call so that curBGMPlayer exists.
			this.curBGMPlayer.playBGM(fadeTime);
		}
	}

	/// <summary>
	/// Calls playBGM without arguments on both slots. This pairs with PauseBGM, which acts on the
	/// same two players.
	/// </summary>
	public void PlayBGM()
	{
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.playBGM();
		}
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.playBGM();
		}
	}

	public void PauseBGM()
	{
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.pauseBGM();
		}
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.pauseBGM();
		}
	}

	/// <summary>
	/// Stops the current and the fading track with the same fade time and leaves both objects in
	/// their slots.
	/// </summary>
	public void StopBGM(float fadeTime)
	{
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.stopBGM(fadeTime);
		}
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.stopBGM(fadeTime);
		}
	}

	/// <summary>
	/// Forwards the same change and fade time to both players. m_volume is not changed here, so
	/// tracks created later start from the SetVolume value.
	/// </summary>
	public void ChangeVolume(float change, float fadeTime)
	{
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.changeVolume(change, fadeTime);
		}
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.changeVolume(change, fadeTime);
		}
	}

	/// <summary>
	/// The owner must call this each frame, because the players receive update() only from here.
	/// </summary>
	public void Update()
	{
		if (this.curBGMPlayer != null)
		{
			this.curBGMPlayer.update();
		}
		if (this.fadeOutBGMPlayer != null)
		{
			this.fadeOutBGMPlayer.update();
		}
	}
}
