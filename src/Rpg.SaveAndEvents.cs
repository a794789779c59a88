/*
 * Saves the game state to numbered user files and restores it, builds the test-mode menus that
 * list, load, save and delete those files, and starts and steps through map, common and auto-start
 * events. SaveUser copies live fields into a UserFile record for the current world, and
 * SaveFileInfo updates the shared summary record m_FileInfo before the file is written with it.
 * LoadUser copies those fields back and then calls AdjustGame, which rebuilds the map, background,
 * radio, music and volume from them. BootEvent, BootCommonEvent and CheckAutoEvent each require
 * STATE.NORMAL, point m_Event and m_Now at the event's first node and switch to STATE.START.
 * EventExec then walks the node list, returning whenever a menu, wait, movement or text must
 * finish; at the end it returns to NORMAL and looks for the next event to start.
 */
using UnityEngine;
using System;
using System.Text;

using LitJson;

public partial class Rpg : Map
{

	//---------------------------------------------------------------
	//---------------------------------------------------------------
	// セーブ・ロード関連
	//---------------------------------------------------------------
	//---------------------------------------------------------------

	//=========================================================
	// アニメーションを描画するイメージをセットする
	//=========================================================
	private void PaintImage(Point point, string str, int nID, float alpha, int nOrder)
	{
		// nID must be 0 or 1 to pass the assertion. The sprite is loaded from Resources by path,
		// the renderer is enabled, and sorting order, position and alpha are applied to that slot.
		C.ASSERT(nID >= 0 && nID < 2);
		Sprite sprite = Resources.Load<Sprite>(str);
		m_Image[nID].GetComponent<SpriteRenderer>().sprite = sprite;
		m_Image[nID].GetComponent<SpriteRenderer>().enabled = true;
		m_Image[nID].GetComponent<SpriteRenderer>().sortingOrder = nOrder;
		C.ConvertWorldPos(m_Image[nID], point);
		C.SetAlpha(m_Image[nID], alpha);
	}

	//=========================================================
	// アニメーションを描画するイメージをセットする
	//=========================================================
	private void PaintImage(Point point, string str)
	{
		// Draws into slot 0, fully opaque, with sorting order 20, the same defaults the other
		// short overloads use.
		PaintImage(point, str, 0, 1.0f, 20);
	}

	//=========================================================
	// アニメーションを描画するイメージをセットする
	//=========================================================
	private void PaintImage(Point point, string str, int nID)
	{
		// Fully opaque with sorting order 20 in the chosen slot.
		PaintImage(point, str, nID, 1.0f, 20);
	}

	//=========================================================
	// アニメーションを描画するイメージをセットする(alpha指定付き)
	//=========================================================
	private void PaintImage(Point point, string str, int nID, float alpha)
	{
		// Sorting order 20 with the given alpha.
		PaintImage(point, str, nID, alpha, 20);
	}

	//=========================================================
	// アニメーションを描画しないイメージをセットする
	//=========================================================
	private void EraseImage(int nID)
	{
		// Only disables the renderer; the sprite, position and alpha stay set until the next
		// PaintImage on that slot replaces them.
		C.ASSERT(nID >= 0 && nID < 2);
		m_Image[nID].GetComponent<SpriteRenderer>().enabled = false;
	}

	//=========================================================
	// アニメーションを描画しないイメージをセットする
	//=========================================================
	private void EraseImage()
	{
		// Hides slot 0.
		EraseImage(0);
	}


	//=========================================================
	// テストモード選択メニュー こっちが実データ
	//=========================================================
	private void MenuTest(int nTest)
	{
		// m_nMenuTest selects what is drawn: 0 builds the top menu, 1 to 3 build the slot list
		// (the three differ only in text color), and any other value builds the area list.
		m_nMenuTest = nTest;

		// 最初のメニューなら
		if (m_nMenuTest == 0) {
			string[] strMenu = new string[5];

			strMenu [0] = "ロード";
			strMenu [1] = "セーブ";
			strMenu [2] = "削除";
			strMenu [3] = "エリア選択";
			strMenu [4] = "キャンセル";

			Point ptMenu = new Point (70, 125);
			m_SelMenu.SetSize (30, new Size (20, 20), new Size (2, 6));
			m_SelMenu.SetMenu (ptMenu, 5, strMenu);

			// Only the top menu sets m_State; the slot and area branches leave the state as it is.
			m_State = STATE.MENU_TEST;
			m_SelMenu.DrawMenu ();
			EraseEncountGage ();
		}

		//------------------------------------------------------
		// ロード・セーブ・削除選択メニュー
		//------------------------------------------------------
		else if (m_nMenuTest >= 1 && m_nMenuTest <= 3){
			int i;
			bool[] table = new bool[VIEW_FUNC_NUM];
			DateTime[] date = new DateTime[VIEW_FUNC_NUM];
			int[] lv = new int[VIEW_FUNC_NUM];
			int[] next = new int[VIEW_FUNC_NUM];
			string[] place = new string[VIEW_FUNC_NUM];
			int nNum;
			string[] strAddPattern = new string[VIEW_FUNC_NUM];
			DateTime dateTime;

			// CheckUserFile fills the parallel arrays for the VIEW_FUNC_NUM slots of the current
			// area; table[i] tells whether slot i holds a save.
			CheckUserFile (VIEW_FUNC_NUM, table, date, lv, next, place);

			for (i=0; i<VIEW_FUNC_NUM; i++) {
				// The slot number shown is offset by the chosen area, e.g. area 1 with
				// VIEW_FUNC_NUM 20 gives slots 20 to 39.
				nNum = i + m_nTestArea * VIEW_FUNC_NUM;
				dateTime = date [i];
				if (table [i]) {
					// A filled slot shows its number, two-digit year, month, day, hour, minute,
					// level, experience still needed and place. An empty slot shows only its
					// number.
					strAddPattern [i] = C.sprintf ("%02d: %2d/%02d/%02d %02d:%02d  LV%02d next%05d  %s",
						               new object[]{
							nNum,
							dateTime.Year % 100,
							dateTime.Month,
							dateTime.Day,
							dateTime.Hour,
							dateTime.Minute,
							lv [i],
							next [i],
							place [i]
						});
				} else {
					strAddPattern [i] = C.sprintf ("%02d:", new object[] { nNum });
				}
			}

			// Text color marks the mode: white for 1, (0.5, 1, 1) for 2 and (1, 0.5, 0.5) for 3.
			// The color stays on m_SelMenu, and nothing in this method resets it for the other
			// menus.
			if (m_nMenuTest == 1) {
				m_SelMenu.TextColor = Color.white;
			}
			if (m_nMenuTest == 2) {
				m_SelMenu.TextColor = new Color (0.5f, 1.0f, 1.0f);
			}
			if (m_nMenuTest == 3) {
				m_SelMenu.TextColor = new Color (1.0f, 0.5f, 0.5f);
			}

			m_SelMenu.SetSize (24, new Size (15, 20), new Size (8, 7));
			m_SelMenu.SetMultiMenu (new Point (35, 75), VIEW_FUNC_NUM, strAddPattern,
				new Size (1, VIEW_FUNC_NUM), 470, new Size (8, 7));
			m_SelMenu.DrawMenu ();
		}

		//------------------------------------------------------
		// エリア選択メニュー
		//------------------------------------------------------
		else {
			int				i;
			string[]		strMenu = new string[15];

			// Fifteen areas each cover VIEW_FUNC_NUM numbers. With VIEW_FUNC_NUM 20, area 2 reads
			// 40 to 59, the same range the slot list formula i + m_nTestArea * VIEW_FUNC_NUM
			// gives.
			for (i=0; i<15; i++) {
			strMenu [i] = C.sprintf ("エリア%2d: %5d ～ %2d",
				new object[]{i, i * VIEW_FUNC_NUM, (i + 1) * VIEW_FUNC_NUM - 1});
			}

			Point ptMenu = new Point (70, 110);
			m_SelMenu.SetSize (30, new Size (20, 20), new Size (2, 6));
			m_SelMenu.SetMenu (ptMenu, 15, strMenu);
			m_SelMenu.DrawMenu ();
		}
	}

	//=========================================================
	// ファイル表示用情報 こっちが実データ
	//=========================================================
	private void CheckUserFile(int num, bool[] table, DateTime[] date,
		int[] lv, int[] next, string[] place)
	{
		int i;
		UserFile userFile;
		int nNum;
		CharaUser charaUser;
		// The current character's ability table supplies the experience per level, and it is used
		// for every slot whichever character each file holds.
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);

		for (i=0; i<num; i++) {
			nNum = i + m_nTestArea * VIEW_FUNC_NUM;

			// テストファイルチェック
			if (FileController.IsTestFile(nNum) == true) {
				table[i] = true;
			}
			else {
				table[i] = false;
			}

			// データが保存されていないなら
			if (table [i] == false) {
				lv [i] = 0;
				place [i] = string.Empty;
			}
			else {
				// ロード
				userFile = FileController.Load<UserFile> (nNum);
				charaUser = userFile.m_CharaUser;

				// Each file holds one User record per world. The record shown is the one for the
				// world stored in its character data, so date and place come from that world.
				User user = userFile.m_User[charaUser.m_nWorld];
				date [i] = user.m_DateTime;
				lv [i] = charaUser.m_nLV;
				place [i] = user.m_strPlace;
				int nExp = charaUser.m_nExp;
				// Below level 99, next is the following level's experience threshold minus current
				// experience: a threshold of 1200 at level 7 with 1000 earned at level 6 gives
				// 200. At 99 no higher entry is read and next is 0.
				if (lv [i] < 99) {
					next [i] = chara.m_Ability [lv [i] + 1].nExp - nExp;
				}
				else {
					next [i] = 0;
				}
			}
		}
	}

	//=========================================================
	// ユーザのロードを行う
	//=========================================================
	private bool LoadUser(int nID)
	{
		// A null result means the file could not be read; the error is shown and no game state is
		// changed.
		UserFile userFile = FileController.Load<UserFile>(nID);
		if(userFile==null){
			ErrorMsg("ロードに失敗しました");
			return false;
		}

		// リセット名
		if (nID == -5) {
			// For ID -5 the file is not applied to the game. Its clear count is incremented and it
			// is written back under the same ID, passing through SaveFileInfo, which treats -5 as
			// a normal save (type 0).
			userFile.m_CharaUser.m_nClear++;
			SaveFileInfo(userFile, nID);

			// セーブ実行
			if (FileController.Save<UserFile>(userFile, nID, m_FileInfo) == false)
				ErrorMsg("セーブに失敗しました");
			return true;
		}

		int i;

		// Data outside the per-world records is restored: the code list used by AddCode and
		// IsHitCode, plus the reserved number and string arrays, copied up to their fixed sizes.
		m_strGuid = userFile.m_strGuid;
		m_nCodeNum = userFile.m_nCodeNum;
		for(i = 0 ; i < C.MAX_CODE ; i++) m_strCode[i] = userFile.m_strCode[i] ;
		for(i = 0 ; i < C.RESERVED_NUM ; i++) m_nReserved[i] = userFile.m_nReserved[i] ;
		for(i = 0 ; i < C.RESERVED_STR ; i++) m_strReserved[i] = userFile.m_strReserved[i] ;

		// The User record is chosen from m_CharaCtr.m_nWorld after m_CharaCtr.Load has run, so the
		// world index read is the one in effect after loading.
		m_CharaCtr.Load(userFile);

		// World 1 uses the second record; any other world value uses the first.
		User user = userFile.m_User[0];
		if(m_CharaCtr.m_nWorld==1) user = userFile.m_User[1];

		// A non-negative m_nSavePoint marks a save made at a save point, for which SaveUser stored
		// only the offset from it. A save point at (10, 5) with offset (1, -1) puts the player at
		// (11, 4), and the map name and scroll origin come from the save point table.
		if (user.m_nSavePoint >= 0) {
			SAVE_POINT	savePoint;

			C.ASSERT(user.m_nSavePoint >= 0 && user.m_nSavePoint < SavePointCtr.MAX_SAVE);
			savePoint = m_SavePointCtr.GetSavePoint(user.m_nSavePoint);

			m_strMapName = savePoint.strMapName;
			m_ptNow = new Point(savePoint.ptPos.x+user.m_ptSave.x, savePoint.ptPos.y+user.m_ptSave.y);
			m_ptLeftup = savePoint.ptLeftup;
		} else {
			// Otherwise the map name, position and scroll origin were stored directly in the
			// record.
			m_strMapName = user.m_strMapName;
			m_ptNow = user.m_ptNow;
			m_ptLeftup = user.m_ptLeftup;
		}

		m_Chara.Chara = user.m_nChrID;
		m_Chara.Dir = user.m_nDir;

		m_nPartyNum = user.m_nPartyNum;
		// Only party character IDs were saved, so each member is rebuilt as a new Event facing
		// down on the player's tile, with zero offset and zero slip.
		for (i=0; i<m_nPartyNum; i++) {
			Event	ev = new Event();

			ev.Party = true;
			ev.Chara = user.m_nPartyID[i];
			ev.Dir = DOWN;  // m_ptParty非対応

			m_ptPartyDiff[i] = new Point(0, 0);
			// 複製パーティのチラつきを防ぐ
			m_ptParty[i] = m_ptNow.Clone();
			ev.SetNowPos(m_ptParty[i]);
			m_Party[i] = ev;
			m_ptPartySlip[i] = new Point2(0, 0);
		}

		m_strNowBgm = user.m_strNowBgm;
		
		m_bStopScroll = user.m_bStopScroll;
		
		// Ten counters are copied. Switches are stored as bytes, and any nonzero byte means on.
		for (i=0; i<10; i++) {
			m_Count [i] = user.m_Count [i];
		}
		for (i=0; i<C.MAX_SWITCH; i++) {
			m_bSwitch [i] = user.m_Switch [i] != 0 ? true : false;
		}
		for (i=0; i<C.MAX_LOCAL_SWITCH; i++) {
			m_bLocalSwitch [i] = user.m_LocalSwitch [i] != 0 ? true : false;
		}

		// Footprints come back from one string per row, with '1' meaning true; the grid takes the
		// saved size, and each row fills as many cells as its string has characters. A zero width
		// or height leaves m_AsiatoData null.
		if (user.m_sizeRoute.cx > 0 && user.m_sizeRoute.cy > 0) {
			m_AsiatoData = new bool[user.m_sizeRoute.cy, user.m_sizeRoute.cx];
			for (i=0; i<user.m_sizeRoute.cy; i++) {
				int				j;
				int				nLen = user.m_strRoute [i].Length;

				for (j=0; j<nLen; j++) {
					if (user.m_strRoute [i] [j] == '1') {
						m_AsiatoData [i, j] = true;
					} else {
						m_AsiatoData [i, j] = false;
					}
				}
			}
		} else {
			m_AsiatoData = null;
		}

		// Revival uses the same split: a save-point save revives at that save point (type 1) with
		// the saved direction and offset, and any other save uses the stored revival fields.
		if (user.m_nSavePoint >= 0) {
			m_nRevivalType = 1;
			m_nRevivalID = user.m_nSavePoint;
			m_nRevivalDIR = user.m_nDir;
			m_ptRevivalDiff = user.m_ptSave;
		} else {
			m_nRevivalType = user.m_nRevivalType;
			m_nRevivalID = user.m_nRevivalID;
			m_nRevivalDIR = user.m_nRevivalDIR;
			m_ptRevivalDiff = user.m_ptRevivalDiff;
		}

		m_strPurpose = user.m_strPurpose;
		m_nEscapeID = user.m_nEscapeID;
		m_nEscapeDIR = user.m_nEscapeDIR;
		m_bLimitWarp = user.m_bLimitWarp;
		m_nNullCell = user.m_nNullCell;
		m_strUnderImage = user.m_strUnderImage;
		m_nLastSave = user.m_nLastSave;
		m_bRadio = user.m_bRadio;
		m_strRadio = user.m_strRadio;
		// The two radio points and the two extra figures are fixed-size and copied by index.
		for (i=0; i<2; i++) {
			m_ptRadio [i] = user.m_ptRadio [i];
		}
		m_nSelRadio = user.m_nSelRadio;
		for (i=0; i<2; i++) {
			m_ElsePT [i].Chara = user.m_nElseID [i];
			m_ElsePT [i].Dir = user.m_nElseDir [i];
			m_ElsePT [i].SetNowPos (user.m_ptElsePT [i]);
		}

		// SaveUser writes "[END]" after everything else. Any other value shows the load error, but
		// the state already restored is still applied and true is returned.
		if (userFile.m_strCheck != "[END]")
			ErrorMsg("ロードに失敗しました");

		// AdjustGame runs last because it rebuilds the map and display from the fields set above.
		AdjustGame();
		SetColor ();
		return true;
	}

	//=========================================================
	// ユーザのセーブを行う
	//=========================================================
	private void SaveUser(int nSavePoint, int nID)
	{
		// nSavePoint is a save point index, or negative when the save is not made at one. nID is
		// the file number: the wrappers below pass -1 for normal, -2 for auto and -3 for suspend,
		// and test slots use 0 and up.
		int i;
		UserFile userFile = new UserFile();

		userFile.m_strGuid = m_strGuid;
		userFile.m_dVersion = m_Game.Version;
		userFile.m_nCodeNum = m_nCodeNum;

		for(i = 0 ; i < C.MAX_CODE ; i++) userFile.m_strCode[i] = m_strCode[i];
		for(i = 0 ; i < C.RESERVED_NUM ; i++) userFile.m_nReserved[i] = m_nReserved[i];
		for(i = 0 ; i < C.RESERVED_STR ; i++) userFile.m_strReserved[i] = m_strReserved[i];

		// Only the current world's User record is written here: the second for world 1, the first
		// otherwise.
		User user = userFile.m_User[0];
		if(m_CharaCtr.m_nWorld==1) user = userFile.m_User[1];

		Point ptSave = new Point();

		//セーブポイントに止まった時のみ
		if (nSavePoint >= 0) {
			Point ptSavePos;
			SAVE_POINT savepoint;
			savepoint = m_SavePointCtr.GetSavePoint(nSavePoint);
			ptSavePos = savepoint.ptPos;
			// Only the offset from the save point is kept. Standing at (11, 4) on a save point at
			// (10, 5) stores (1, -1), which LoadUser adds back.
			ptSave.x = m_ptNow.x - ptSavePos.x;
			ptSave.y = m_ptNow.y - ptSavePos.y;
			user.m_nSavePoint = nSavePoint;
			user.m_ptSave = ptSave;
			// スペースが足りないので、もともとの場所を登録しない。ロード時に補てんする
			user.m_strMapName = string.Empty;
			user.m_ptNow = new Point(0, 0);
			user.m_ptLeftup = new Point(0, 0);
		}
		else {
			// Away from a save point, m_nSavePoint stays negative so LoadUser uses the stored
			// position: file numbers 0 and up store -1, and negative IDs store themselves.
			if (nID >= 0) {
				user.m_nSavePoint = -1;  // ファイルがロードできなかった場合に備えて
			} else {
				user.m_nSavePoint = nID;  // ファイルがロードできなかった場合に備えて
			}
			user.m_ptSave = new Point(0, 0);
			user.m_strMapName = m_strMapName;
			user.m_ptNow = m_ptNow;
			user.m_ptLeftup = m_ptLeftup;
		}
		// This timestamp is the date the slot list shows.
		user.m_DateTime = DateTime.Now;

		user.m_nChrID = m_Chara.Chara;
		user.m_nDir = m_Chara.Dir;

		user.m_nPartyNum = m_nPartyNum;
		for (i=0; i<m_nPartyNum; i++) {
			user.m_nPartyID[i] = m_Party[i].Chara;
		}

		user.m_strNowBgm = m_strNowBgm;
		user.m_bStopScroll = m_bStopScroll;

		user.m_nTopicID = -1;
		for(i = 0 ; i < 10 ; i++) user.m_Count[i] = m_Count[i];
		for(i = 0 ; i < C.MAX_SWITCH ; i++) user.m_Switch[i] = m_bSwitch[i] ? (byte)1 : (byte)0;
		for(i = 0 ; i < C.MAX_LOCAL_SWITCH ; i++) user.m_LocalSwitch[i] = m_bLocalSwitch[i] ? (byte)1 : (byte)0;
		// Every row up to MAP_HEIGHT_LIMIT first gets an empty string, so rows past the map
		// height, or all rows when there are no footprints, still hold a string.
		for (i=0; i<MAP_HEIGHT_LIMIT; i++) {
			user.m_strRoute[i] = string.Empty;
		}
		// Each footprint row becomes a string of '0' and '1' as wide as the map; a 4-wide row
		// visited at columns 1 and 2 gives "0110". The map size is stored so LoadUser can size the
		// grid.
		if (m_AsiatoData != null) {
			user.m_sizeRoute.cx = m_sizeMap.cx;
			user.m_sizeRoute.cy = m_sizeMap.cy;

			StringBuilder sb = new StringBuilder ();
			for (i=0; i<m_sizeMap.cy; i++) {
				int				j;

				sb.Length = 0;
				for (j=0; j<m_sizeMap.cx; j++) {
					if (m_AsiatoData [i, j]) {
						sb.Append ("1");
					} else {
						sb.Append ("0");
					}
				}
				user.m_strRoute [i] = sb.ToString ();
			}
		} else {
			user.m_sizeRoute.cx = 0;
			user.m_sizeRoute.cy = 0;
		}

		// At a save point the live revival fields move to that point, and the record's revival
		// fields are not written because LoadUser rebuilds them from m_nSavePoint. Otherwise the
		// current revival fields are copied into the record.
		if (nSavePoint >= 0) {
			m_nRevivalType = 1;
			m_nRevivalID = nSavePoint;
			m_nRevivalDIR = m_Chara.Dir;
			m_ptRevivalDiff = ptSave;
		} else {
			user.m_nRevivalType = m_nRevivalType;
			user.m_nRevivalID = m_nRevivalID;
			user.m_nRevivalDIR = m_nRevivalDIR;
			user.m_ptRevivalDiff = m_ptRevivalDiff;
		}

		user.m_strPurpose = m_strPurpose;
		user.m_nEscapeID = m_nEscapeID;
		user.m_nEscapeDIR = m_nEscapeDIR;
		user.m_bLimitWarp = m_bLimitWarp;
		user.m_nNullCell = m_nNullCell;
		user.m_strUnderImage = m_strUnderImage;
		// m_nLastSave changes only on save point saves; other saves keep the current value in the
		// new record.
		if (nSavePoint >= 0) {
			// A save-point save also updates the live m_nLastSave.
			m_nLastSave = nSavePoint;
		}
		user.m_nLastSave = m_nLastSave;

		user.m_bRadio = m_bRadio;
		user.m_strRadio = m_strRadio;
		for (i=0; i<2; i++) {
			user.m_ptRadio [i] = m_ptRadio [i];
		}
		user.m_nSelRadio = m_nSelRadio;

		for (i=0; i<2; i++) {
			user.m_nElseID [i] = m_ElsePT [i].Chara;
			user.m_nElseDir [i] = m_ElsePT [i].Dir;
			user.m_ptElsePT [i] = m_ElsePT [i].GetNowPos ();
		}
		
		// Character data is written after the User fields, then the "[END]" marker that LoadUser
		// checks.
		m_CharaCtr.Save(userFile);

		userFile.m_strCheck = "[END]";

		// m_FileInfo is updated before the save call, which receives it together with the file.
		SaveFileInfo(userFile, nID);

		// セーブ実行
		if (FileController.Save<UserFile> (userFile, nID, m_FileInfo) == false)
			ErrorMsg("セーブに失敗しました");
	}
	
	//=========================================================
	// ファイル情報のセーブを行う
	//=========================================================
	private void SaveFileInfo(UserFile file, int nID)
	{
		// 通常セーブで設定ファイルセーブ
		if (nID == -1 || nID == -5) {
			// The ID picks the summary type: -1 and -5 give 0, -2 gives 1 and -3 gives 2. Any
			// other ID leaves nType as it was.
			m_FileInfo.nType = 0;
		}

		// オートセーブで設定ファイルセーブ
		if (nID == -2) {
			m_FileInfo.nType = 1;
		}

		// 中断データで設定ファイルセーブ
		if (nID == -3) {
			m_FileInfo.nType = 2;
		}

		// テスト開始以外ならば
		if (nID < 0) {

			// FileInfoに書き込み
			string[] wString = new string[5];
			// Only negative IDs reach this block. Five comma-joined fields are built: a label
			// chosen by type, the level, the place, the current time and a fixed status text.
			if (m_FileInfo.nType == 0) {
				wString [0] = "ハンターの書";
			}
			if (m_FileInfo.nType == 1) {
				wString [0] = "オートセーブ";
			}
			if (m_FileInfo.nType == 2) {
				wString [0] = "中断データ";
			}

			CharaUser charaUser = file.m_CharaUser;
			wString[1] = "LV" + charaUser.m_nLV;
			wString[2] = m_CharaCtr.m_strPlace;

			DateTime date = DateTime.Now;
			wString[3] = C.sprintf("%2d/%02d/%02d %02d:%02d",
				new object[] { date.Year % 100, date.Month, date.Day, date.Hour, date.Minute });

			wString[4] = "クリア前";


			string str = String.Join (",", wString);

			// 1世界目ならファイル情報のID的にその次に
			// オートセーブなら間に
			// 2世界目ならファイル情報の終わりにいれる
			if (m_FileInfo.nType == 0) {
				// Type 0 writes entry 0 in world 0 and entry 2 otherwise, then advances nID and
				// wraps it from 5 back to 0, so it stays within 0 to 5. Types 1 and 2 share entry
				// 1.
				if (m_CharaCtr.m_nWorld == 0) {
					m_FileInfo.strInfo[0] = str;
				}
				else {
					m_FileInfo.strInfo[2] = str;
				}
				m_FileInfo.nID ++;
				if (m_FileInfo.nID > 5) {
					m_FileInfo.nID = 0;
				}
			}
			else {
				m_FileInfo.strInfo[1] = str;
			}

			// The summary record is saved separately from the user file, and a failure only shows
			// the error.
			if (FileController.SaveInfo (m_FileInfo) == false)
				ErrorMsg ("セーブに失敗しました");
		}
	}

	//---------------------------------------------------------------
	// スーパーセーブメニュー
	//---------------------------------------------------------------
	//=========================================================
	// データのセーブを行う
	//=========================================================
	private void SaveData(int nSavePoint)
	{
		// A normal save always goes to file -1, at save point nSavePoint or away from one when
		// that value is negative.
		SaveUser(nSavePoint, -1);
	}

	//=========================================================
	// 自動セーブ（マップロードやアイテム入手時に行う）
	//=========================================================
	private void AutoSave()
	{
		// Auto-save goes to file -2 and is never tied to a save point.
		SaveUser(-1, -2);
	}

	//=========================================================
	// ゲーム終了時のセーブ
	//=========================================================
	private void ExitSave()
	{
		// The suspend save goes to file -3 and keeps the full position.
		SaveUser(-1, -3);
	}

	//=========================================================
	// エンハンスデータのセーブを行う
	//=========================================================
	private void EnhanceSave()
	{
		// This takes the same path as a normal save made away from a save point.
		SaveUser(-1, -1);
	}


	//=========================================================
	// テストモードの文書をセーブする
	//=========================================================
	private void TestSave(int nID)
	{
		// Test slots are saved without a save point, so they keep the full map position.
		SaveUser(-1, nID);
	}


	//=========================================================
	// テストモードのデータを削除する
	//=========================================================
	private void TestDeleteUser(int nID)
	{
		// Only non-negative test slot numbers can be deleted.
		C.ASSERT(nID >= 0);
		FileController.DeleteTest (nID);
	}

	//=========================================================
	// セーブ・ロードの後の○○調整を行う
	//=========================================================
	private void AdjustGame()
	{
		// m_bInitLoad is false only while Reset reloads the map named by the restored
		// m_strMapName, and it is set back to true right after.
		m_bInitLoad = false;
		Reset(m_strMapName);
		m_bInitLoad = true;
		// If either scroll-origin coordinate is -1, Calculate runs before the player is placed at
		// m_ptNow.
		if (m_ptLeftup.x == -1 || m_ptLeftup.y == -1) {
			Calculate();
		}
		m_Chara.SetNowPos(m_ptNow);

		Refresh();

		EvLoadEnemy();

		// 下地の色が表示されている場合は下地画像を探し、下地画像が存在するならそれを描画する
		if (m_nNullCell != 0 && m_strUnderImage.Length > 0) {
			Sprite sprite = Resources.Load<Sprite>("Image/" + m_strUnderImage);
			m_UnderImage.GetComponent<SpriteRenderer> ().sprite = sprite;
			m_UnderImage.GetComponent<SpriteRenderer> ().enabled = true;
		}
		else {
			m_UnderImage.GetComponent<SpriteRenderer> ().sprite = null;
			m_UnderImage.GetComponent<SpriteRenderer> ().enabled = false;
		}

		// The radio help is restored only when the radio flag was on.
		if (m_bRadio) {
			HelpSetRadio(m_nSelRadio);
		}

		// An empty BGM name stops the music instead of playing a track.
		if (m_strNowBgm.Length > 0) {
			PlayBgm(m_strNowBgm);
		}
		else {
			StopBgm();

		}

		// スリップ挙動のIDを設定
		SetSlip();

		// 音量調整
		SetVolume();
	}


	//=========================================================
	// コードを記録する
	// macosのハックを考慮して、C#に変更。
	//=========================================================
	private bool AddCode(string str)
	{
		// m_strCode holds at most C.MAX_CODE entries; once full, the code is refused with false
		// and nothing is stored. Duplicates are not checked, so the same string can fill several
		// entries.
		if (m_nCodeNum >= C.MAX_CODE)
			return false;

		m_strCode[m_nCodeNum] = str;
		m_nCodeNum++;
		return true;
	}
	
	//=========================================================
	// コードがあるか調べる
	// macosのハックを考慮して、C#に変更。
	//=========================================================
	private bool IsHitCode(string str)
	{
		// A linear search, with exact string equality, over the first m_nCodeNum entries only.
		int i;
		for(i = 0 ; i < m_nCodeNum ; i++)
			if(str == m_strCode[i])
				return true;
		return false;
	}


	//=========================================================
	// テストモード選択メニュー
	//=========================================================
	private void MenuSwitch(int nTest)
	{
		// Follows the same pattern as MenuTest, but lists switches: 0 is the top menu, 1 the
		// switch list for the current area and 2 the area list. Any other value draws nothing.
		m_nMenuTest = nTest;

		// 最初のメニューなら
		if (m_nMenuTest == 0) {
			string[] strMenu = new string[2];

			strMenu [0] = "スイッチ操作";
			strMenu [1] = "エリア選択";

			Point ptMenu = new Point (70, 125);
			m_SelMenu.SetSize (30, new Size(20, 20), new Size(2, 6));
			m_SelMenu.SetMenu (ptMenu, 2, strMenu);

			// 今から呼び出すからや
			m_State = STATE.MENU_SWITCH;
			m_SelMenu.DrawMenu ();
		}

		//------------------------------------------------------
		// スイッチ変更メニュー
		//------------------------------------------------------
		if (m_nMenuTest == 1) {
			int i;
			string[] strAddPattern = new string[VIEW_FUNC_NUM];
			int nNum;

			for (i=0; i<VIEW_FUNC_NUM; i++) {
				// Area 1 with VIEW_FUNC_NUM 20 maps row 3 to position 23, whose real switch is
				// m_nSwitchID[23].
				nNum = i + m_nTestArea * VIEW_FUNC_NUM;
				// Switch numbers must be less than C.MAX_SWITCH; m_nSwitchID maps the list position
				// to the real switch index.
				C.ASSERT(nNum >= 0 && nNum < C.MAX_SWITCH);
				int id = m_nSwitchID[nNum];
				// Each row shows ON or OFF for the real switch and its label from m_SwitchText.
				if (m_bSwitch[id]) {
					strAddPattern [i] = C.sprintf ("%02d: ON   %s", new object[] { nNum, m_SwitchText.GetText (id) });
				} else {
					strAddPattern [i] = C.sprintf ("%02d: OFF  %s", new object[] { nNum, m_SwitchText.GetText (id) });
				}
			}

			m_SelMenu.SetSize (24, new Size (15, 20), new Size (8, 7));
			m_SelMenu.SetMultiMenu (new Point (35, 75), VIEW_FUNC_NUM, strAddPattern,
				new Size (1, VIEW_FUNC_NUM), 470, new Size (8, 7));
			m_SelMenu.DrawMenu ();
		}

		//------------------------------------------------------
		// エリア選択メニュー
		//------------------------------------------------------
		if (m_nMenuTest == 2) {
			int				i;
			string[]		strMenu = new string[15];

			// These are the same fifteen area ranges as in MenuTest.
			for (i=0; i<15; i++) {
				strMenu [i] = C.sprintf ("エリア%2d: %5d ～ %2d",
					new object[] { i, i * VIEW_FUNC_NUM, (i + 1) * VIEW_FUNC_NUM - 1 });
			}

			Point ptMenu = new Point (70, 110);
			
			m_SelMenu.SetSize (30, new Size (20, 20), new Size (2, 6));
			m_SelMenu.SetMenu (ptMenu, 15, strMenu);
			
			m_SelMenu.DrawMenu ();
		}
	}



	//=========================================================
	// 起動する実際のイベントを取得する
	// macosのハックを考慮して、C#に変更
	//=========================================================
	public Event GetRealEvent(EventRoot root)
	{
		// Children are scanned from the highest index down, skipping empty slots. A child with no
		// appearance condition is returned at once, so lower children are never reached. A
		// switch-gated child is returned when its global or local switch is on, except that a
		// replace marker with nothing after its first node and type NORMAL returns null instead of
		// falling back to lower children. If nothing matches, the result is null.
		int i;
		Event	current;
		int nSwitch;

		// trueになったスイッチ関連のイベントの内、
		// 優先順位が高いものから、
		for (i=root.m_nChildNum-1; i>=0; i--) {
			if (root.IsEmpty (i)) {
				continue;
			}

			current = root.GetEvent (i);
			// 通常出現ならそのまま返す
			if (current.Emerge == Event.EMERGE.NOT_EMERGE)
				return current;
			// スイッチ出現が true のもので
			if (current.Emerge == Event.EMERGE.SWITCH_EMERGE) {
				// EmergeData is the switch index; EmergeData in the local branch indexes
				// m_bLocalSwitch instead.
				nSwitch = current.EmergeData;
				if (m_bSwitch [nSwitch] == true) {
					// 当たるのがリプレイスイベントならnullを返す
					if (current.Chara == (int)OBJ_TYPE.RA_REPLACE
						&& current.First.Next == null
						&& current.Type == Event.TYPE.NORMAL) {
						return null;
					}
					return current;
				}
			}
			if (current.Emerge == Event.EMERGE.LOCAL_SWITCH_EMERGE) {
				nSwitch = current.EmergeData;
				if (m_bLocalSwitch [nSwitch] == true) {
					// 当たるのがリプレイスイベントならnullを返す
					if (current.Chara == (int)OBJ_TYPE.RA_REPLACE
						&& current.First.Next == null && current.Type == Event.TYPE.NORMAL) {
						return null;
					}
					return current;
				}
			}
		}
		return null;
	}


	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	// イベント
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	//=========================================================
	// 自動起動スクリプト
	//=========================================================
	private void CheckAutoEvent()
	{
		// Works only in STATE.NORMAL. A hit from the event manager is set up with no reference
		// offset and no pending treasure slot, and the state moves to START; this method does not
		// call EventExec itself.
		Event	ev;
		if (m_State != STATE.NORMAL) {
			return;
		}

		// ヒットするものが存在するなら
		ev = m_EventManager.CheckAutoEvent();
		if(ev != null){
			m_State = STATE.START;
			m_ptReferModify.x = 0;
			m_ptReferModify.y = 0;
			m_Event = ev;
			m_Now = m_Event.First;
			m_nTreasurePos = -1;
		}
	}
	
	//=========================================================
	// サブルーチン実行
	// macosのハックを考慮して、C#に変更
	//=========================================================
	private bool BootEvent(bool bReturn)
	{
		// With bReturn true (the action button), the tile in front of the player is checked first,
		// then the player's own tile, and only RETURN_BOOT events start. With bReturn false
		// (stepping), only the player's tile is checked, for ON_BOOT events. Returns true only
		// when an event was started and its first step executed.
		int	nEventID = -1;
		EventRoot	root;
		Event		ev;
		bool		bRefer;
		Point ptModify = null;

	//メニューを開いていたらリターン
		if (m_State != STATE.NORMAL) {
			return false;
		}

		m_nTreasurePos = -1;

		//-----------------------------------------------
		// Return
		//-----------------------------------------------
		if (bReturn) {
			
			// UP checks y-1, DOWN y+1, LEFT x-1 and RIGHT x+1; -1 means no event there.
			if(m_Chara.Dir==UP)nEventID = m_EventCtr.GetNumber(m_ptNow.x, m_ptNow.y-1);
			if(m_Chara.Dir==RIGHT)nEventID = m_EventCtr.GetNumber(m_ptNow.x+1, m_ptNow.y);
			if(m_Chara.Dir==DOWN)nEventID = m_EventCtr.GetNumber(m_ptNow.x, m_ptNow.y+1);
			if(m_Chara.Dir==LEFT)nEventID = m_EventCtr.GetNumber(m_ptNow.x-1, m_ptNow.y);
			if (nEventID == -1) {
				nEventID = m_EventCtr.GetNumber (m_ptNow.x, m_ptNow.y);
				if (nEventID == -1) {
					return false;
				}
			}
			root = m_EventCtr.GetEventRoot(nEventID);
			C.ASSERT(root != null);

			// 参照するイベントがあるか調べる
			// 他のイベントの参照も可能で
			// イベントがあったときのみ other に書き換え
			//--------
			bRefer = false;
			// A root of type 1 points elsewhere: m_nData names the real root, and m_ptModify is
			// kept as the reference offset. Only one level of reference is followed.
			if(root.m_nType == 1){
				bRefer = true;
				ptModify = root.m_ptModify;
				nEventID = root.m_nData;
				root = m_EventCtr.GetEventRoot(nEventID);
				C.ASSERT(root != null);
			}
			//--------

			// 起動できるイベントを取得する
			ev = GetRealEvent(root);
			// 取得できないか、起動できないならリターン
			if (ev == null || ev.Boot != Event.BOOT.RETURN_BOOT
				|| (ev.Chara == (int)OBJ_TYPE.RA_REPLACE
				&& ev.First.Next == null && ev.Type != Event.TYPE.TREASURE))
				return false;

			m_State = STATE.START;
			if (bRefer) {  // 参照する
				m_ptReferModify = ptModify.Clone();
			} else {       // 参照しない
				m_ptReferModify.x = 0;
				m_ptReferModify.y = 0;
			}
			m_Event = ev;

			//---------
			// イベントが宝箱なら、先頭にイベント命令を差し込む
			//--------
			if (m_Event.Type == Event.TYPE.TREASURE) {
				// The same Event object is reused: its list is reinitialized and refilled with
				// AddTail on each activation.
				Treasure	treasure = m_TreasureCtr.GetTreasure (ev.TypeData);
				C.ASSERT (treasure != null);

				// 宝箱実行のためにリストを初期化
				// 一つのイベントを生かしておきたいから
				ev.InitList ();

				// 宝箱があいていないなら
				if (treasure.m_bClose) {
					string		str;

					// 宝箱をあけた
					treasure.m_bClose = false;
					str = " %nは宝箱をあけた。";
					ev.AddTail (ID.EV_TEXT, str);
					ev.AddTail (ID.EV_REFRESH, -1, -1);
					ev.AddTail (ID.EV_WAIT, 3, -1);

					// アイテムを処理する
					if (treasure.m_nID == -1) {
						str = C.sprintf (" ？？？ <%d>", new object[] { ev.TypeData });
					} else if (treasure.m_nID == -2) { // 空箱
						str = " 中には何も入っていなかった……。";
					} else if (treasure.m_nID == -3) { // 金銭
						m_CharaCtr.AddMoney (treasure.m_nData);
						str = C.sprintf(" %dＧを手にいれた。", new object[] { treasure.m_nData });
					} else {
						Chara chara = m_CharaCtr.GetChara (m_nNowChara);
						ITEM_UNIT item;
						item.nID = treasure.m_nID;
						item.nNum = 1;
						item.nPlus = 0;

						//---------------------------------------------
						// editor.ini に登録されているアイテムを見つける
						Item	item_usable = m_ItemCtr.GetItem (treasure.m_nID);
						//---------------------------------------------

						int		nPlace = chara.AddItem (item);
						// アイテムを格納できなかったら
						if (nPlace == -1) {
							// When AddItem returns -1 the chest is marked closed again, so it can
							// be opened later.
							treasure.m_bClose = true;
							str = C.sprintf(" %sをこれ以上持つことは\n  できない。", new object[] { item_usable.m_strName });
						} else {  // アイテムを格納できたら
							// アイテム名を入手したメッセージ
							str = C.sprintf(" %sを手にいれた。", new object[] { item_usable.m_strName });
							// 盾、魔法盾、ローブ、アクセサリなら
							if (IsFullItemSlot () == false
								&& item_usable.m_nType >= 0 && item_usable.m_nType <= 3) {
								// 差込位置を記録
								m_nTreasurePos = nPlace;
							}
						}
					}

					// アイテムを入手したメッセージを差込
					ev.AddTail (ID.EV_TEXT, str);

					// The sound plays only when a closed chest was opened on this activation.
					PlaySE("se017");
				}
			}
			m_Now = m_Event.First;
		//-----------------------------------------------
		// Process
		//-----------------------------------------------
		} else {
			// ここでは位置判定を行う
			// 前回実行中のイベントがあり、位置があっているなら
			if (m_ptNow.Equals (s_ptBootEvent) == false) {
				// s_ptBootEvent is the tile where a step event last started. It is cleared once
				// the player is elsewhere; while the player stays on that tile, standing still
				// never restarts the event.
				s_ptBootEvent.x = -1;
				s_ptBootEvent.y = -1;
			}

			if (m_ptNow.Equals(s_ptBootEvent) == true) {
				return false;
			}

			nEventID = m_EventCtr.GetNumber(m_ptNow.x, m_ptNow.y);
			if (nEventID == -1)
				return false;

			root = m_EventCtr.GetEventRoot(nEventID);
			C.ASSERT(root != null);

			// 参照するイベントがあるか調べる
			// 他のイベントの参照も可能で
			// イベントがあったときのみ other に書き換え
			//--------
			bRefer = false;
			if(root.m_nType == 1){
				bRefer = true;
				ptModify = root.m_ptModify;
				nEventID = root.m_nData;
				root = m_EventCtr.GetEventRoot(nEventID);
				C.ASSERT(root != null);
			}
			//--------

			// 起動できるイベントを取得する
			ev = GetRealEvent(root);
			// 取得できないならリターン
			if (ev == null) {
				return false;
			}

			// 起動できないならリターン
			if (ev.Boot != Event.BOOT.ON_BOOT) {
				return false;
			}

			// 中身のないイベントならリターン
			if (ev.First.Next == null) {
				// Events with nothing after their first node are not started by stepping.
				return false;
			}

			m_State = STATE.START;
			if (bRefer) {  // 参照する
				m_ptReferModify = ptModify.Clone();
			} else {       // 参照しない
				m_ptReferModify.x = 0;
				m_ptReferModify.y = 0;
			}
			m_Event = ev;
			m_Now = ev.First;
			s_ptBootEvent = m_ptNow.Clone ();
		}

		// Per-run execution flags are reset before the first step. BootCommonEvent resets the same
		// ones and also clears m_bStopExec.
		m_bExecLoop = false;
		m_nLocalCount = 0;
		m_nCaptureEvent = -1;

		// パターン保持のつづき
		HoldEventPattern();

		// 起動するイベントがあったしここで実行しちまおう。
		EventExec();

		return true;
	}
	
    /// <summary>
    /// The parameterless form takes the action-button path.
    /// </summary>
    private bool BootEvent()
	{
		return BootEvent(true);
	}

	//=========================================================
	// コモンイベント起動
	//=========================================================
	private bool BootCommonEvent(int nID)
	{
		if (m_State != STATE.NORMAL) {
			return false;
		}


		// Common events need an index below MAX_COMMON_EVENT, and a missing root is only logged.
		// The first child runs without any switch check, reference offset or step-tile memory.
		C.ASSERT(nID >= 0 && nID < CommonEventCtr.MAX_COMMON_EVENT);
		EventRoot	root = m_CommonEventCtr.GetEventRoot (nID);
		if (root == null) {
			Debug.Log ("指定されたコモンイベントが存在しない <Rpg.BootCommonEvent>");
			return false;
		}
		Event		ev = root.GetEvent (0);

		m_State = STATE.START;
		m_ptReferModify = new Point(0, 0);
		m_Event = ev;
		m_Now = m_Event.First;
		m_bStopExec = false;
		m_bExecLoop = false;
		m_nLocalCount = 0;
		m_nCaptureEvent = -1;
		m_nTreasurePos = -1;

		// 起動するイベントがあったしここで実行しちまおう。
		EventExec();

		return true;
	}


	//=========================================================
	// イベントの実行
	//=========================================================
	private void EventExec()
	{
		ID	id;
		
		// Runs only while an event is starting, playing, showing text or waiting. It returns early
		// during name entry, an emotion that stops the event, player or map movement, or a running
		// move event, and a later call resumes from m_Now.
		if (m_State != STATE.START && m_State != STATE.PLAYING
			&& m_State != STATE.TEXT_RUNNING
			&& m_State != STATE.WAIT)
			return ;
		// 名前入力かエモーション中なら抜ける
		if (m_NamePad != null) {
			return;
		}

		if (m_EmotionManager.IsStopEvent (m_Now)) {
			return;
		}

		if (m_Move != STOP) {
			return;
		}
		if (m_MapMove != STOP) {
			return;
		}
		if (m_MoveEventCtr.IsRun () == true) {
			return;
		}

		// Wait が0じゃないなら
		if(m_Wait != 0f){

			// With double speed on, the wait is divided by FF_SCALE; with FF_SCALE of 2.5, a 1.0
			// second wait ends after 0.4 seconds.
			float wait = m_Wait;
			//　２倍速がＯＮなら
			if(m_bToggle && m_bToggleON){
				wait = m_Wait/FF_SCALE;
			}
			// Nothing executes until the wait, shortened or not, has passed since m_WaitStart;
			// after that the wait is cleared.
			if(Time.time - m_WaitStart < wait)
				return;
			// 抜けたならwaitを0にしちゃおう	
			m_Wait = 0f;
			m_WaitStart = 0;
		}

		// A pending menu clip runs instead of any event step on this call.
		if (m_bMenuClip) {
			m_bMenuClip = false;
			ExecMenuClip();
			return;
		}

		// Each pass advances before executing, so m_Now is always the node last executed and the
		// first node itself is never executed here.
		while (true)
		{
			m_Pre = m_Now;
			if (m_Now != null) {
				m_Now = m_Now.Next;
			}

			//-----------------------------------------------------
			// ステージ終了
			//-----------------------------------------------------
			if (m_Now == null) {
				// At the end of the list the state returns to NORMAL and EndEvent runs. A stored
				// treasure slot opens the equip menu and stops there; otherwise events are
				// refreshed, auto events and then step events may start, and this can reenter
				// EventExec.
				m_State = STATE.NORMAL;
				EndEvent();

				//---------------------------------------------
				// 宝箱から取得されたアイテムが盾、ローブ、アクセサリなら
				// 装備メニュー表示を表示
				if (m_nTreasurePos != -1) {
					TreasureEquipMenu();
					return;
				}
				//---------------------------------------------
				
				RefreshEvent();
				CheckAutoEvent();
				// まだ起動していないなら
				if (m_State == STATE.NORMAL) {
					BootEvent(false);
				}
				return;
			}
			//-----------------------------------------------------
			if (m_State == STATE.TITLE) {
				return ;
			}
			//-----------------------------------------------------
			//-----------------------------------------------------
			C.ASSERT(m_Now != null);
			id = m_Now.Exec();
			// Select break jumps through Jmp(0). Select end, labels and comment end only set
			// PLAYING and return, so each takes a call of its own. A comment start skips nodes up
			// to its end marker or the end of the list.
			if (id == ID.EV_SEL_BREAK) {  // 選択肢抜ける
				m_Now = m_Now.Jmp(0);
				m_State = STATE.PLAYING;
				return ;
			} else if (id == ID.EV_SEL_END) {
				m_State = STATE.PLAYING;
				return ;
			} else if(id == ID.EV_LABEL){
				m_State = STATE.PLAYING;
				return ;
			} else if(id == ID.EV_COMMENT_START){
				for(;;){
					m_Now = m_Now.Next;
					if(m_Now == null) break;
					if(m_Now.Exec() == ID.EV_COMMENT_END) break;
				}
				m_State = STATE.PLAYING;
				return ;
			} else if(id == ID.EV_COMMENT_END){
				m_State = STATE.PLAYING;
				return ;
			}
			// Exec carries out the command, and the loop then stops if it opened a menu or
			// selection, reached title or game over, or cleared m_Now.
			Exec(id);

			//-----------------------------------------------
			if (m_State == STATE.MENU || m_State == STATE.SELECT
				|| m_State == STATE.MENU_SELECT || m_State == STATE.MENU_WAIT) {
				return;
			}

			//-----------------------------------------------
			if (m_State == STATE.TITLE || m_State == STATE.GAME_OVER) {
				return ;
			}

			//-----------------------------------------------------
			if (m_Now == null) {
				return;
			}

			//-----------------------------------------------------
			if (m_Now.Exec() != ID.EV_TEXT) {
				m_State = STATE.PLAYING;
			}
			if (!m_bExecLoop)
				break ;
		}
	}
}
