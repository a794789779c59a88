/// <summary>
/// 行動データ
/// </summary>
public class Action {
	/// <summary>
	/// 種類()
	/// </summary>
	public enum TYPE {
		ITEM, 
		SKILL, 
		ENEMY_SKILL, 
		NULL
	}
	public int m_nTarget;		/// 対象
	public int m_nValue;		/// 値
	public int m_nValueRand;	/// 値(乱数可)
	public int m_nHitPer;
	public int m_nRDP;
	public int m_nContinue;
	public string m_strSE;		/// 効果音名
	public float m_fSE;			/// 効果音鳴らす
	public string m_strEffectName;	/// 画像名
	public string m_strEffect;		/// アニメーション名
	public Size m_sizeCell;			/// セルサイズ
	public Point m_ptEffect;		/// 座標
	public int m_nScale;			/// スケール
	public float m_fWait;			/// アニメーション間隔
	public TYPE m_Type;
	public int m_nStep;
	public bool m_bHit;
	public int m_nSetValue;
	public bool m_bIsSE;
	/// <summary>
	/// The constructors, Clear and Load each fill all three slots with non-null strings.
	/// </summary>
	public string[] m_strMsg = new string[3];

	public Action() {
		m_nTarget = 0;
		m_nValue   = 0;
		m_nValueRand = 0;
		// A hit rate of 100 and a scale of 100 are the defaults that Clear also restores.
		m_nHitPer  = 100;
		m_nRDP     = 0;
		m_nContinue= 0;
		m_strSE = string.Empty;
		m_fSE = 0.0f;
		m_strEffectName = string.Empty;
		m_strEffect = string.Empty;
		m_sizeCell = new Size(1, 1);
		m_ptEffect = new Point(0, 0);
		m_nScale = 100;
		m_fWait = 0.03f;
		for(int i = 0; i < 3; i++) {
			m_strMsg[i] = string.Empty;
		}
		m_Type	   = TYPE.NULL;
		m_nStep    = 0;
		m_bHit     = true;
		m_nSetValue= 0;
		m_bIsSE = false;
	}

	/// <summary>
	/// Size and Point are cloned, and the message array is rebuilt, so later changes to the copy do
	/// not reach the source; strings can be shared because they are immutable.
	/// </summary>
	public Action(Action action) {
		m_nTarget = action.m_nTarget;;
		m_nValue  = action.m_nValue;
		m_nValueRand = action.m_nValueRand;
		m_nHitPer = action.m_nHitPer;
		m_nRDP    = action.m_nRDP;
		m_nContinue= action.m_nContinue;
		m_strSE   = action.m_strSE;
		m_fSE     = action.m_fSE;
		m_strEffectName = action.m_strEffectName;
		m_strEffect = action.m_strEffect;
		m_sizeCell = action.m_sizeCell.Clone();
		m_ptEffect = action.m_ptEffect.Clone();
		m_nScale = action.m_nScale;
		m_fWait = action.m_fWait;
		m_strMsg = new string[3];
		for(int i = 0; i < 3; i++) {
			m_strMsg[i] = action.m_strMsg[i];
		}
		m_Type	  = action.m_Type;
		m_nStep   = action.m_nStep;
		m_bHit    = action.m_bHit;
		m_nSetValue = action.m_nSetValue;
		m_bIsSE = action.m_bIsSE;
	}

	/// <summary>
	/// This resets to the same values as the parameterless constructor but keeps the existing
	/// message array.
	/// </summary>
	public void Clear() {
		m_nTarget = 0;;
		m_nValue  = 0;
		m_nValueRand = 0;
		m_nHitPer = 100;
		m_nRDP    = 0;
		m_nContinue= 0;
		m_strSE   = string.Empty;
		m_fSE     = 0.0f;
		m_strEffectName = string.Empty;
		m_strEffect = string.Empty;
		m_sizeCell = new Size(1, 1);
		m_ptEffect = new Point(0, 0);
		m_nScale = 100;
		m_fWait = 0.03f;
		for(int i = 0; i < 3; i++) {
			m_strMsg[i] = string.Empty;
		}
		m_Type	  = TYPE.NULL;
		m_nStep   = 0;
		m_bHit    = true;
		m_nSetValue = 0;
		m_bIsSE = false;
	}

	/// <summary>
	/// Only the sound and animation fields are copied; target, values, type and the per-use state
	/// are left as they were.
	/// </summary>
	public void SetEffect(Action action) {
		m_strSE   = action.m_strSE;
		m_fSE     = action.m_fSE;
		m_strEffectName = action.m_strEffectName;
		m_strEffect = action.m_strEffect;
		m_sizeCell = action.m_sizeCell.Clone();
		m_ptEffect = action.m_ptEffect.Clone();
		m_nScale = action.m_nScale;
		m_fWait = action.m_fWait;
	}
	
	public bool Load(System.IO.BinaryReader br) {
		// Fields are read in this fixed order, which must match the layout of the data stream.
		m_nTarget = Conv.ReadInt(br);;
		m_nValue  = Conv.ReadInt(br);
		m_nValueRand = Conv.ReadInt(br);
		m_nHitPer = Conv.ReadInt(br);
		m_nRDP    = Conv.ReadInt(br);
		m_nContinue= Conv.ReadInt(br);
		m_strSE   = Conv.ReadStr(br);
		m_fSE     = Conv.ReadFloat(br);
		m_strEffectName = Conv.ReadStr(br);
		m_strEffect = Conv.ReadStr(br);
		m_sizeCell = Conv.ReadSize(br);
		m_ptEffect = Conv.ReadPoint(br);
		m_nScale = Conv.ReadInt(br);
		m_fWait = Conv.ReadFloat(br);
		for(int i = 0; i < 3; i++) {
			m_strMsg[i] = Conv.ReadStr(br);
		}
		// These five fields are not stored in the stream and are reset to their Clear defaults.
		m_Type	  = TYPE.NULL;
		m_nStep   = 0;
		m_bHit    = true;
		m_nSetValue = 0;
		m_bIsSE = false;
		return true;
	}
};
