/*
 * Loads every event on one map from a binary stream and keeps three lookups: a 256×256 grid from
 * cell to event number, an array of EventRoot by number, and a table of face images used by text
 * commands. Load reads a count, then for each event its number, position, root header and child
 * count. Roots whose type is not 1 also carry full child events and their command lists. Each
 * command ID is classified by three boolean tables built in InitialExecTypeTbl, which decide which
 * of four record layouts follows. After each command list is read, select-break and jump nodes are
 * linked to their targets.
 */
using System.IO;
using UnityEngine;

public class EventCtr {
	// ============================
	//
	// 定数
	//
	// ============================
	protected const int MAX_LINK = 1000;	// リンク配列の最大要素数
	/// <summary>
	/// Capacity of m_JumpTbl, the number of jump commands tracked in one event's list.
	/// </summary>
	public const int MAX_JUMP = 100;	// ジャンプ命令最大数
	
	// ============================
	//
	// 変数
	//
	// ============================
	protected Size m_MapSize;	// マップサイズ(イベント最大数を決定づけます)
	protected int m_nEventNum;	// イベント番号
	protected int m_nExecNum;	// 実行文字列数

	// イベント位置テーブル
	protected int[,] m_EventData = new int[256, 256];
	
	// リンク配列(確実に訂正が必要)
	protected EventRoot[] m_EventRoot = new EventRoot[MAX_LINK];

	// 顔グラフィックテーブル
	protected bool[] m_FaceTbl = new bool[FaceCtr.MAX_FACE];

	// 実行コードテーブル
	protected bool[] m_nExecType1 = new bool[1002];
	protected bool[] m_nExecType2 = new bool[1002];
	protected bool[] m_nExecType3 = new bool[1002];

	/// <summary>
	/// Scratch table reused by Load for each event; only the first nJumpNum entries belong to the
	/// event being read.
	/// </summary>
	private Node[] m_JumpTbl = new Node[MAX_JUMP];

	public EventCtr () {
		// Every grid cell starts at -1, which GetNumber returns for cells with no event.
		m_MapSize = new Size (256, 256);
		m_nEventNum = 0;

		// 位置情報
		for (int y = 0; y < 256; y++) {
			for (int x = 0; x < 256; x++) {
				m_EventData[y, x] = -1;
			}
		}
		
		// リンク配列
		for (int i = 0; i < MAX_LINK; i++) {
			m_EventRoot[i] = null;
		}

		// 実行コードテーブルの初期化
		InitialExecTypeTbl ();
	}

	// -----------------------------------
	//
	// マップサイズセット
	//
	// -----------------------------------
	public void SetMapSize (Size sizeMap) {
		// A clone is stored, so later changes to the caller's Size do not reach this controller.
		m_MapSize = sizeMap.Clone ();
	}

	// マップ実行数セット
	public void SetExecNum (int nExecNum) {
		m_nExecNum = nExecNum;
	}
	
	// イベント位置情報取得
	public EventRoot[] GetEventRoot () {
		// Returns the internal array itself, so changes made through it affect this controller,
		// and entries are null for numbers never loaded.
		return m_EventRoot;
	}

	public EventRoot GetEventRoot (int number) {
		// number must be within 0..999, and the result is null if that event number was not
		// loaded.
		return m_EventRoot[number];
	}
	
	public bool[] GetFaceTbl () {
		return m_FaceTbl;
	}

	public void InitialExecTypeTbl () {
		// --------------------------------------------------
		//
		// 実行命令（各々顔グラフィックを表示しない）
		//
		// --------------------------------------------------
		ID[] nExecType1 = {
			ID.EV_LABEL,
			ID.EV_SEL_BREAK,
			ID.EV_JUMP,
			ID.EV_JUDGE_JUMP,
			ID.EV_JUDGE_NOT_JUMP,
			ID.EV_SET_COMBAT_TYPE,
			ID.EV_SET_COMBAT_TYPE_J,
			ID.EV_SET_UNDER_IMAGE,		// 敵戦闘ナンバー非表示
			ID.EV_SET_PURPOSE,
			ID.EV_OUTPUT,
			ID.EV_FULL_ITEM_BREAK 		// アイテムぎっしり中止
		};
		// --------------------------------------------------
		//
		// 実行命令（各々顔グラフィックを表示しない）
		//
		// ・読み込みのみ
		//
		// --------------------------------------------------
		ID[] nExecType2 = {
		    ID.EV_SELECT,
		    ID.EV_SET_PEN,
		    ID.EV_DRAW_LINE,
		    ID.EV_SET_JUDGE_FLAG,
		    ID.EV_CHANGE_POS,
		    ID.EV_CHANGE_FAR_POS,
		    ID.EV_MOVE_LEFTUP,
		    ID.EV_FADE_IN,
		    ID.EV_FADE_OUT,
		    ID.EV_ADD_MOVE_EVENT,
		    ID.EV_CHANGE_CHR_POS,
		
		    ID.EV_OLD_PAINT_IMAGE,
		    ID.EV_SET_IMAGE_CELL,		// パレットアニメ
		    ID.EV_FADE_IMAGE,
		
		    ID.EV_MOVE_OUT,
			ID.EV_EVENT_JUMP_ACTION,
		
		    ID.EV_EVENT_FADE_IN,
		    ID.EV_EVENT_FADE_OUT,      // イベント消去
		    ID.EV_BATTLE,
		    
		    ID.EV_JOIN_PARTY,
		    ID.EV_OUT_PARTY,
		    ID.EV_CHANGE_SCREEN_COLOR,
		    ID.EV_CHANGE_TEXT_GRADATION,
		
		    ID.EV_PARTY_TURN,
		    
		    ID.EV_SET_LOCK_AREA,
		    ID.EV_PAINT_LOCK_IMAGE,
		    ID.EV_ERASE_LOCK_BITS,
		    
		    ID.EV_INSERT_COMMON_EVENT,
		    ID.EV_SET_REVIVAL_SPOT,
		    
		    ID.EV_EMOTION,
		    ID.EV_SET_ELSE_PT				// その他の地点を設定(臨時バージョン)
		};
		// --------------------------------------------------
		//
		// 顔グラフィック実行命令
		//
		// --------------------------------------------------
		ID[] nExecType3 = {
		    ID.EV_TEXT,
		    ID.EV_MOVE,
		    ID.EV_SET_TYPE,
		    ID.EV_SET_KEYBOARD,            // キーボードやめた
		    ID.EV_TEXT_LINE,               // 改行専用処理
		
		    ID.EV_SOLID_RECT,
		    ID.EV_SOLID_MAP,
		    ID.EV_SET_HAND,
		    
		    ID.EV_REFRESH_RECT,
		    ID.EV_ADD_SET_KEYBOARD,        // キーボード追加
		    ID.EV_SET_IMG_BUTTON,
		    
		    ID.EV_OLD_LOAD_IMAGE,
		    ID.EV_LOAD_IMAGE,
		    ID.EV_SET_IMAGE,
		    
		    ID.EV_SHOPPING,
		    ID.EV_CONVERT_ITEM,
		    
		    ID.EV_PAINT_LOCK_TEXT,
			ID.EV_LOAD_BGM,
			ID.EV_PLAY_BGM,
		    ID.EV_PLAY_SE,
		    ID.EV_SET_TOGGLE,
		    ID.EV_SET_RADIO
		};
		
		// --------------------------------------------------
		//
		// 実行コードテーブルの初期化
		//
		// --------------------------------------------------
		for (int i = 0; i < 1002; i++) {
			// Clearing all three tables before marking them means a repeat call gives the same
			// tables.
			m_nExecType1[i] = false;
			m_nExecType2[i] = false;
			m_nExecType3[i] = false;
		}
		// Each ID's numeric value is its index, so every listed ID must lie in 0..1001. Load tests
		// table 1, then 2, then 3, so an ID marked in two tables would be read with the first
		// matching layout.
		for (int i = 0; i < nExecType1.Length; i++) {
			m_nExecType1[(int)nExecType1[i]] = true;
		}
		for (int i = 0; i < nExecType2.Length; i++) {
			m_nExecType2[(int)nExecType2[i]] = true;
		}
		for (int i = 0; i < nExecType3.Length; i++) {
			m_nExecType3[(int)nExecType3[i]] = true;
		}
	}

	// ------------------------------
	//
	// データクリア
	//
	// ------------------------------
	public void Clear () {
		// Resets the map size, event count, grid, roots and face table; the command tables and
		// m_nExecNum are left as they are.
		m_MapSize = new Size (256, 256);
		m_nEventNum = 0;

		// 位置情報
		for (int y = 0; y < 256; y++) {
			for (int x = 0; x < 256; x++) {
				m_EventData[y, x] = -1;
			}
		}
		
		// リンク配列
		for (int i = 0; i < MAX_LINK; i++) {
			m_EventRoot[i] = null;
		}
		
		// 顔グラフィックテーブル
		for (int i = 0; i < FaceCtr.MAX_FACE; i++) {
			m_FaceTbl[i] = false;
		}
	}

	// ------------------------------
	//
	// ロード
	//
	// ------------------------------
	public bool Load (BinaryReader br) {
		// Debug traces stay off unless this flag is set to true.
		bool b_debug = false;

		// ------------------------------
		//
		// ローカル変数
		//
		// ------------------------------
		Event ev;
		int nNumber;
		Point point;
		int nChildNum;
		int nChara, nDir, nEmerge, nBoot, nType, nEmergeData, nTypeData;
		Point pt;
		int nLinkNum;
		
		string str;
		
		// ＜＜ ジャンプテーブル用 ＞＞
		int nJumpNum = 0;
		
		// ---
		Clear ();
		
		// --------------------------------------------------
		//
		// イベント情報読み込み
		//
		// --------------------------------------------------
		// ----------------------
		// イベント数読み込み
		// ----------------------
		m_nEventNum = Conv.ReadInt (br);
		if (b_debug)
			C.Trace ("m_nEventNum = %d ＜EventCtr.Load＞\n", m_nEventNum);
		
		// --------------------------
		//
		// イベント情報の読み込み
		//
		// --------------------------
		int num;
		// ---
		for (num = 0; num < m_nEventNum; num++) {
			// --------------------
			// 番号読み込み
			// --------------------
			nNumber = Conv.ReadInt (br);		// ---
			if (b_debug)
				C.Trace ("☆num = %d, nNumber = %d\n", num, nNumber);

			// ------------------------
			// 位置情報読み込み
			// ------------------------
			// ---
			// 位置を配列に格納
			// ---
			point = Conv.ReadPoint (br);	// ---
			// The cell read from the file is used unchecked as [y, x], and a later event at the
			// same cell overwrites the earlier number.
			m_EventData[point.y, point.x] = nNumber;

			// ---
			// イベールートインスタンスがなければ生成
			// ---
			if (m_EventRoot[nNumber] == null) {
				// A root is created only on first sight of a number, so a repeated number reuses
				// it and overwrites its header fields.
				m_EventRoot[nNumber] = new EventRoot ();
			}

			// ------------------------
			//
			// イベールート情報読み込み
			//
			// ------------------------
			m_EventRoot[nNumber].m_nType = Conv.ReadInt (br);
			m_EventRoot[nNumber].m_nData = Conv.ReadInt (br);
			m_EventRoot[nNumber].m_ptModify = Conv.ReadPoint (br);
			m_EventRoot[nNumber].m_nReserved = Conv.ReadInt (br);
			// Five work ints follow the header fields in the stream.
			for (int i = 0; i < 5; i++)
			    m_EventRoot[nNumber].m_nWork[i] = Conv.ReadInt (br);

			// 子供の数読み込み ＆ 子供
			nChildNum = Conv.ReadInt (br);
			// ---
			m_EventRoot[nNumber].m_nChildNum = nChildNum;
			// NewEvent sizes the children first; for type-1 roots the stream has no child records,
			// and each child only gets the root's position.
			m_EventRoot[nNumber].NewEvent (nChildNum);
			// ---
			if (m_EventRoot[nNumber].m_nType == 1) {		// 通常なら...
				for (int i = 0; i < nChildNum; i++) {
					m_EventRoot[nNumber].GetEvent (i).SetPos (point);
				}
				// ---
			} else {		// 派生なら...
				if (b_debug)
					C.Trace ("num = %d, number = %d\n", num, nNumber);
				for (int i = 0; i < nChildNum; i++) {

					// ------------------------------
					// 情報読み込み
					// ------------------------------
					nChara = Conv.ReadInt (br);
					// A child record holds, in this order: look, direction, appearance kind, boot
					// kind, type, appearance data, type data, a point and the command count.
					nDir = Conv.ReadInt (br);
					nEmerge = Conv.ReadInt (br);
					nBoot = Conv.ReadInt (br);
					nType = Conv.ReadInt (br);
					nEmergeData = Conv.ReadInt (br);
					nTypeData = Conv.ReadInt (br);
					pt = Conv.ReadPoint (br);
					nLinkNum = Conv.ReadInt (br);

					// 各項目の情報をインスタンスへセットする
					ev = m_EventRoot[nNumber].GetEvent (i);
					// These setters mark the event as changed, because Chara and Dir set
					// m_bChange.
					ev.Chara = nChara;
					ev.Dir = nDir;
					ev.Emerge = (Event.EMERGE)nEmerge;
					ev.Boot = (Event.BOOT)nBoot;
					ev.Type = (Event.TYPE)nType;
					ev.EmergeData = nEmergeData;
					ev.TypeData = nTypeData;
					ev.SetTypeData2 (pt);
					// Pos and NowPos both start at the root's cell, while the child's own point
					// goes to TypeData2.
					ev.SetPos (point);
					ev.SetNowPos (point);
					
					// ---
					// ループで使う変数を作る
					// ---
					ID nExec;
					int nData1 = -1;
					int nData2 = -1;
					Point point2;
					// nd holds the current EV_SELECT node; it starts as a throwaway node, so a
					// break that comes before any select writes into that node.
					Node nd = new Node ();
					Node[] ndSel = new Node[Node.MAX_SEL];		// Ｓｅｌｅｃｔノードを保存するテーブル
					for (int j = 0; j < Node.MAX_SEL; j++) {
						ndSel[j] = new Node ();
					}
					Node ndSelEnd = new Node ();			// ＳｅｌｅｃｔＥｎｄノードを保存するテーブル
					int nSelNum = 0;
					
					// Reset for each event, so jump resolution only looks at this event's jumps.
					nJumpNum = 0;
					if (b_debug)
						C.Trace ("nLinkNum = %d\n", nLinkNum);
					// ---
					for (int j = 0; j < nLinkNum; j++) {
						nExec = (ID)Conv.ReadInt (br);		// ---
						if (b_debug)
							C.Trace ("%d/%d, id = %d\n", j, nLinkNum, (int)nExec);
						// ---
						C.ASSERT ((int)nExec >= 0 && (int)nExec <= 1001);
						// ---
						if (m_nExecType1[(int)nExec]) {			// Ｓｔｒ１型なら...
							str = Conv.ReadStr (br);
							// ---
							Node n = new Node (nExec, str);
							ev.AddTail (n);
							
							// ---
							// ＳＥＬ＿ＢＲＥＡＫならば
							// ---
							if (nExec == ID.EV_SEL_BREAK) {
								// Each break is stored in the select's jump slot nSelNum and
								// remembered for EV_SEL_END. For example, SELECT, BREAK, BREAK,
								// SEL_END leaves the select's slots 0 and 1 on the two breaks, and
								// then points each break's slot 0 at SEL_END.
								nd.Jmp (nSelNum, ev.Last);
								ndSel[nSelNum++] = ev.Last;
							}
							
							// ---
							// ＪＵＭＰ，ＪＵＤＧＥ＿ＪＵＭＰ，ＪＵＤＧＥ＿ＮＯＴ＿ＪＵＭＰならば
							// ---
							if (nExec == ID.EV_JUMP || nExec == ID.EV_JUDGE_JUMP || nExec == ID.EV_JUDGE_NOT_JUMP) {
								m_JumpTbl[nJumpNum] = ev.Last;
								nJumpNum++;
								// At 100 jumps the count is held at 99, so each further jump
								// overwrites the last slot and earlier jumps keep their entries.
								if (nJumpNum >= MAX_JUMP) {
									C.Trace ("１つのリスト内のジャンプ命令数がオーバーしました ＜EventCtr.Load＞");
									nJumpNum = MAX_JUMP - 1;
								}
							}
							
						} else if (m_nExecType2[(int)nExec]) {			// Ｉｎｔ型なら...
							nData1 = Conv.ReadInt (br);
							nData2 = Conv.ReadInt (br);
							point2 = Conv.ReadPoint (br);
							// ---
							Node n = new Node (nExec, nData1, nData2, point2);
							ev.AddTail (n);
							
							// ---
							// 選択肢が始まるならば
							// ---
							if (nExec == ID.EV_SELECT) {
								// A new select starts its break count again from zero.
								nd = ev.Last;
								nSelNum = 0;
							}
							
						} else if (m_nExecType3[(int)nExec]) {			// 顔グラフィック型なら...
							nData1 = Conv.ReadInt (br);
							nData2 = Conv.ReadInt (br);
							str = Conv.ReadStr (br);
							point2 = Conv.ReadPoint (br);
							// ---
							if (b_debug)
								C.Trace ("nData = %d, nData2 = %d, point = (%d, %d), str = %s\n",
								nData1, nData2, point2.x, point2.y, str);
							// ---
							Node n = new Node (nExec, nData1, nData2, point2, str);
							ev.AddTail (n);
							
						} else {			// その他なら...
							nData1 = Conv.ReadInt (br);
							nData2 = Conv.ReadInt (br);
							// ---
							if (b_debug)
								C.Trace ("nData = %d, nData2 = %d\n", nData1, nData2);
							// ---
							Node n = new Node (nExec, nData1, nData2);
							ev.AddTail (n);
							
							// ---
							// 選択肢が終わるならば
							// ---
							if (nExec == ID.EV_SEL_END) {
								ndSelEnd = ev.Last;
								// ---
								for (int k = 0; k < nSelNum; k++) {
									// Each break of the current select jumps to this end node.
									ndSel[k].Jmp (0, ndSelEnd);
								}
							}

						}
						// ------------------------------
						// 顔グラフィックテーブルを作る
						// ------------------------------
						if (nExec == ID.EV_TEXT && nData1 != -1) {
							C.ASSERT (nData1 >= 0 && nData1 < FaceCtr.MAX_FACE);
							m_FaceTbl[nData1] = true;
						}
					}
					
					
					// ＳＥＬ＿ＢＲＥＡＫと対になるＳＥＬ＿ＥＮＤ文の番地を代入したあと、
					// ＥＶＥＮＴ＿ＪＵＭＰ系に対応する番地を登録
					if (nJumpNum > 0) {
						// First every jump defaults to the first command in the list. Then each
						// EV_LABEL whose text matches a jump's text retargets that jump, so if
						// labels share a name the later one wins.
						Node n1 = ev.First;
						for (int j = 0; j < nJumpNum; j++) {
							nd = m_JumpTbl[j];
							nd.Jmp (0, n1.Next);
						}

						while ((n1 = n1.Next) != null) {
							if (n1.Exec () == ID.EV_LABEL) {
								bool bJump = false;
								for (int j = 0; j < nJumpNum; j++) {
									nd = m_JumpTbl[j];
									
									if (nd.Text () == n1.Text ()) {
										nd.Jmp (0, n1);
										bJump = true;
									}
								}
								// Logged when a label has no jump naming it; it is only a trace.
								if (!bJump) {
									C.Trace ("対応するジャンプ命令が見つからない！？ ＜EventCtr.Load＞\n");
								}
							}
						}
					}
				}
			}
		}
		// ----------------------------------
		//
		// 終端記号の読み込み
		//
		// ----------------------------------
		int nBackUp = Conv.ReadInt (br);
		// ---
		if (nBackUp != 2000) {
			C.Trace ("イベント読み込みエラー！ ＜EventCtr.Load＞\n");
		}

		return true;
	}

	// ------------------------
	//
	// 番号取り出し
	//
	// ------------------------
	public int GetNumber (int x, int y) {
		// Out-of-grid coordinates return -1, the same value as an empty cell.
		if (x < 0 || x >= 256)	return -1;
		if (y < 0 || y >= 256)	return -1;
		int nNumber = m_EventData[y, x];

		// --------
		// 参照して
		// --------
		return nNumber;
	}

	// ---------------------------------------
	//
	// 自動起動するイベントかどうかを判定
	//
	// ---------------------------------------
	public bool IsBeAutoEvent (EventRoot root) {
		Event ev;
		// Empty child slots are skipped, and the root counts as auto-start if any remaining child
		// has AUTO_BOOT.
		for (int i = 0; i < root.m_nChildNum; i++) {
			if (root.IsEmpty (i)) {
				continue;
			}
			ev = root.GetEvent (i);
			if (ev.Boot == Event.BOOT.AUTO_BOOT)
				return true;
		}
		return false;
	}
}
