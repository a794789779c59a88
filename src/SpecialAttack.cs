/*
 * Holds the parameters of one special attack: a name, four messages, target, hit rates, use count,
 * effect, follow-up actions, attribute and animation. An object starts with defaults, is copied
 * with the copy constructor, or is filled from a binary stream by Load.
 */
using System.IO;

public class SpecialAttack
{
	public string	m_strName;			// 名前
	public int		m_nTarget;			// ターゲット
	public int		m_nHitPer;			// 命令命中率
	public int		m_nUseNum;			// 使用可能回数
	public int		m_nContinue;		// 連続行動回数
	public int		m_nEffectPtn;		// 効果パターン
	public int		m_nEffect;			// 効果
	public int		m_nEffectRand;		// 効果幅
	public int		m_nEmergePtn;		// 出現パターン
	public int		m_nEmergeHitPer;	// つなぎ命中率
	public int		m_nEmerge;			// 出現行動
	public int		m_nEmerge2;			// 代替出現行動
	public int		m_nAttribute;		// 属性
	public int		m_nAnimePtn;		// アニメーションパターン
	public COLOR	m_clrAnime;			// アニメーション色
	public string[]	m_strMsg = new string[4];		// 技メッセージ

	/// <summary>
	/// Defaults are a hit rate of 100, one use, an effect width of 5, a link hit rate of 20,
	/// attribute -1, null messages and a new COLOR.
	/// </summary>
	public SpecialAttack()
	{
		// 変数初期化
		m_strName = null;
		for (int i = 0; i < 4; i++) {
			m_strMsg[i] = null;
		}
		m_nTarget = 0;
		m_nHitPer = 100;
		m_nUseNum = 1;
		m_nContinue = 0;
		m_nEffectPtn = 0;
		m_nEffect = 0;
		m_nEffectRand = 5;
		m_nEmergePtn = 0;
		m_nEmergeHitPer = 20;
		m_nEmerge = 0;
		m_nEmerge2 = 0;
		m_nAttribute = -1;
		m_nAnimePtn = 0;
		m_clrAnime = new COLOR();
	}

	/// <summary>
	/// Copies into this object's own message array and clones the color, so changing the copy's
	/// messages or color leaves s unchanged.
	/// </summary>
	public SpecialAttack(SpecialAttack s)
	{
		// 変数初期化
		m_strName = s.m_strName;
		for (int i = 0; i < 4; i++) {
			m_strMsg[i] = s.m_strMsg[i];
		}
		m_nTarget = s.m_nTarget;
		m_nHitPer = s.m_nHitPer;
		m_nUseNum = s.m_nUseNum;
		m_nContinue = s.m_nContinue;
		m_nEffectPtn = s.m_nEffectPtn;
		m_nEffect = s.m_nEffect;
		m_nEffectRand = s.m_nEffectRand;
		m_nEmergePtn = s.m_nEmergePtn;
		m_nEmergeHitPer = s.m_nEmergeHitPer;
		m_nEmerge = s.m_nEmerge;
		m_nEmerge2 = s.m_nEmerge2;
		m_nAttribute = s.m_nAttribute;
		m_nAnimePtn = s.m_nAnimePtn;
		m_clrAnime = s.m_clrAnime.Clone ();
	}

	/// <summary>
	/// Reads the fields in a fixed order that must match the data file: the name, four messages,
	/// thirteen ints, then the color. It always returns true.
	/// </summary>
	public bool Load(BinaryReader br)
	{
		m_strName = Conv.ReadStr(br);
		for (int i = 0; i < 4; i++) {
			m_strMsg[i] = Conv.ReadStr(br);
		}
		m_nTarget = Conv.ReadInt(br);
		m_nHitPer = Conv.ReadInt(br);
		m_nUseNum = Conv.ReadInt(br);
		m_nContinue = Conv.ReadInt(br);
		m_nEffectPtn = Conv.ReadInt(br);
		m_nEffect = Conv.ReadInt(br);
		m_nEffectRand = Conv.ReadInt(br);
		m_nEmergePtn = Conv.ReadInt(br);
		m_nEmergeHitPer = Conv.ReadInt(br);
		m_nEmerge = Conv.ReadInt(br);
		m_nEmerge2 = Conv.ReadInt(br);
		m_nAttribute = Conv.ReadInt(br);
		m_nAnimePtn = Conv.ReadInt(br);
		m_clrAnime = Conv.ReadColor(br);

		return true;
	}

}
