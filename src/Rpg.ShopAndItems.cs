/*
 * Draws the shop, inventory and equipment screens of the menu system and steps the message-driven
 * flow that links them. Most paint methods fill jagged string and color arrays, then pass them
 * through the same chain on a Menu: SetSize, SetSystem, SetPack, SetMenu, SetFocus, DrawMenu.
 * State is shared through fields such as m_nDepth, m_DepthTbl, m_nMenuData, m_bMenuClip and
 * m_bEraseText. A method shows a message and sets m_nMenuData; the next ExecMenuClip call reads
 * m_DepthTbl[0] and m_nMenuData to choose the next screen. Selections are indexes into the current
 * character's m_OwnItemTbl, m_StoreItemTbl or m_EquipItemTbl.
 */
using System;
using UnityEngine;
using LitJson;

public partial class Rpg : Map {
	/// <summary>
	/// Shows the party's money as a one-row, two-column pack in m_Menu[3]: the amount, then the
	/// currency sign. bFirst is passed on to SetMenu and DrawMenu.
	/// </summary>
	private void PaintMoney(bool bFirst, Point point) {
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		//リストに所持金表示
		string[][] strMenu = new string[1][];
		string[] strNull = new string[1];
		int[] nWidth = {115, 25};
		int[] nAlign = {1, 1};
		strMenu[0] = new string[2];
		strMenu[0][0] = "" + m_CharaCtr.GetMoney();
		strMenu[0][1] = "Ｇ";
		m_Menu[3].SetSize(32, new Size(12, 15), new Size(8, 4));
		m_Menu[3].SetSystem(false);
		m_Menu[3].SetPack(strMenu, nWidth, null, nAlign);
		m_Menu[3].SetMenu(point, 1, strNull, bFirst);
		m_Menu[3].SetFocus(false);
		m_Menu[3].DrawMenu(bFirst);
	}
	
	/// <summary>
	/// Uses the default position; MenuSell passes its own point instead.
	/// </summary>
	private void PaintMoney(bool bFirst) {
		PaintMoney(bFirst, new Point(350, 540));
	}
	/// <summary>
	/// The lower panel of the buy screen depends on the shop type. A weapon shop shows the stat
	/// comparison; any other shop shows the quantity picker, which is the only one that uses
	/// nChange.
	/// </summary>
	private void PaintBuyState(bool bFirst, int nChange) {
		if (m_bStoreWeapon) {
			PaintBuyWeapon(bFirst);
		}
		else {
			PaintBuyItem(bFirst, nChange);
		}
	}
	private void PaintBuyState(bool bFirst) {
		PaintBuyState(bFirst, 0);
	}
	
	private void PaintBuyWeapon(bool bFirst) {
		// The store list cursor (m_Menu[2].Now) indexes m_StoreItemTbl, which holds item IDs.
		Item item = m_ItemCtr.GetItem(m_StoreItemTbl[m_Menu[2].Now]);
		C.ASSERT(item != null);
		string[][] strMenu = new string[2][];
		Color[][] clrMenu = new Color[2][];
		int[] nWidth = {80, 70, 50, 45};
		int[] nAlign = {0, 1, 2, 1};
		GetEquipState(item, strMenu, clrMenu);
		m_Menu[4].SetSize(30, new Size(15, 15), new Size(5, 5));
		m_Menu[4].SetSystem(false);
		m_Menu[4].SetPack(strMenu, nWidth, clrMenu, nAlign);
		m_Menu[4].SetMenu(new Point(36, 550), 2, strMenu[0], bFirst);
		m_Menu[4].SetFocus(false);
		m_Menu[4].DrawMenu(bFirst);
	}
	/// <summary>
	/// Shows the same attack and defense comparison as PaintBuyWeapon, but in m_CheckMenu, with a
	/// one-row sub menu above it that holds the item's name and icon. The shop and treasure flows
	/// in ExecMenuClip call it before StartMenuSelect.
	/// </summary>
	private void CheckEquipMenu(Item item) {
		string[][] strMenu = new string[2][];
		Color[][] clrMenu = new Color[2][];
		int[] nWidth = {80, 70, 50, 45};
		int[] nAlign = {0, 1, 2, 1};
		GetEquipState(item, strMenu, clrMenu);
		m_CheckMenu.SetSize(32, new Size(20, 20), new Size(8, 8));
		m_CheckMenu.SetFrameGap(new RECT(20, 70, 20, 20));
		m_CheckMenu.SetSystem(false);
		m_CheckMenu.SetPack(strMenu, nWidth, clrMenu, nAlign);
		m_CheckMenu.SetMenu(new RECT(105, 180, 530 - 105, 425 - 170), 2, strMenu[0]);
		m_CheckMenu.SetFocus(false);
		m_CheckMenu.DrawMenu();
		//アイテムメニュー
		Menu Sub;
		string[] strName = new string[1];
		string[][] strPackName = new string[1][];
		int[] nWidth2 = {320};
		int[] nAlign2 = {0};
		m_CheckMenu.SetSubMenu();
		Sub = m_CheckMenu.GetSubMenu();
		strName[0] = item.m_strName;
		if (item.m_nIcon >= 0) {
			C.ASSERT(item.m_nIcon < m_IconCell.Length);
			// Icon slot 0 of the shared m_sptMenuIcon array is overwritten, because the sub menu
			// has only one row.
			m_sptMenuIcon[0] = m_IconCell[item.m_nIcon];
		}
		strPackName[0] = new string[1];
		strPackName[0][0] = strName[0];
		Sub.SetSize(32, new Size(20, 20), new Size(8, 8));
		Sub.SetPack(strPackName, nWidth2, null, nAlign2);
		Sub.SetMenu(new RECT(105, 136, 530 - 105, 171), 1, strName);
		Sub.SetIcon(m_sptMenuIcon, m_System);
		Sub.DrawMenu();
	}
	/// <summary>
	/// Fills strMenu and clrMenu with two rows of four cells each: label, current value, arrow, and
	/// value after the change. ATK and DEF start from the character's current totals, and only the
	/// difference made by the swap is added. Example: current ATK 50, old weapon EnhancedData 12,
	/// new weapon m_nEquipData 20 gives 50 + (20 - 12) = 58. A type above 4 changes nothing, so
	/// both new values equal the current ones and stay black.
	/// </summary>
	private void GetEquipState(Item item, string[][] strMenu, Color[][] clrMenu) {
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		int ATK = chara.GetAP();
		int DEF = chara.GetDP();
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		
		// Stands for "nothing equipped" (nID -1). It stays that way for types above 4, which have
		// no equipment slot.
		ITEM_UNIT oldItem = new ITEM_UNIT();
		oldItem.nID = -1;
		oldItem.nNum = 0;
		oldItem.nPlus = 0;
		if (item.m_nType <= 4) {
			oldItem = chara.m_Equip[item.m_nType];
		}
		//装備・装飾品変更後の能力値を計算
		int nAPOld = 0;
		int nDPOld = 0;
		int nAPNew = 0;
		int nDPNew = 0;
		// Types 0 to 3 carry a base value in m_nEquipData. Type 0 adds it to attack and the other
		// three add it to defense. On top of that, an INC_ATK or INC_DEF effect on the old or new
		// item is removed or added.
		if (item.m_nType <= 3) {
			if (oldItem.nID == -1) {
				if (item.m_nType == 0) {
					ATK += item.m_nEquipData;
				}
				else {
					DEF += item.m_nEquipData;
				}
			}
			else { //前に装備してたもの
				Item oldEq = m_ItemCtr.GetItem(oldItem.nID);
				// The old item's value includes its enhancement (EnhancedData of its unit), so the
				// difference shown can be negative.
				int plus = item.m_nEquipData - oldEq.EnhancedData(oldItem);
				if (item.m_nType == 0) {
					ATK += plus;
				}
				else {
					DEF += plus;
				}
				if (oldEq.Target == Eff.INC_ATK) {
					nAPOld = oldEq.Value;
				}
				if (oldEq.Target == Eff.INC_DEF) {
					nDPOld = oldEq.Value;
				}
			}
			if (item.Target == Eff.INC_ATK) {
				nAPNew = item.Value;
			}
			if (item.Target == Eff.INC_DEF) {
				nDPNew = item.Value;
			}
			ATK += nAPNew - nAPOld;
			DEF += nDPNew - nDPOld;
		}
		// Type 4 has no base value and only its INC_ATK or INC_DEF effect counts. The old item's
		// effect is taken away before the new one is added.
		if (item.m_nType == 4) {
			if (oldItem.nID == -1) {
				if (item.Target == Eff.INC_ATK) {
					ATK += item.Value;
				}
				if (item.Target == Eff.INC_DEF) {
					DEF += item.Value;
				}
			}
			else { //前に装備してたもの
				Item oldEq = m_ItemCtr.GetItem(oldItem.nID);
				if (oldEq.Target == Eff.INC_ATK) {
					ATK -= oldEq.Value;
				}
				if (oldEq.Target == Eff.INC_DEF) {
					DEF -= oldEq.Value;
				}
				if (item.Target == Eff.INC_ATK) {
					ATK += item.Value;
				}
				if (item.Target == Eff.INC_DEF) {
					DEF += item.Value;
				}
			}
		}
		//能力値変更のリスト表示
		string[] strData = {"攻撃力", "防御力"};
		string[] strNum1 = new string[2];
		string[] strNext = {"→", "→"};
		string[] strNum2 = {"", ""};
		for (int i = 0; i < 2; i++) {
			strMenu[i] = new string[4];
			clrMenu[i] = new Color[4];
		}
		strNum1[0] = "" + chara.GetAP();
		strNum1[1] = "" + chara.GetDP();

		for (int i = 0; i < 2; i++) {
			strMenu[i][0] = strData[i];
			strMenu[i][1] = strNum1[i];
			strMenu[i][2] = strNext[i];
			strMenu[i][3] = strNum2[i];
			for (int j = 0; j < 4; j++) {
				clrMenu[i][j] = Color.black;
			}
		}
		//変更後の数値
		strMenu[0][3] = "" + ATK;
		if (ATK > chara.GetAP()) {
			clrMenu[0][3] = new Color(0, 1, 1);
		}
		if (ATK < chara.GetAP()) {
			clrMenu[0][3] = new Color(1, 0, 0);
		}
		strMenu[1][3] = "" + DEF;
		if (DEF > chara.GetDP()) {
			clrMenu[1][3] = new Color(0, 1, 1);
		}
		if (DEF < chara.GetDP()) {
			clrMenu[1][3] = new Color(1, 0, 0);
		}
	}

	/// <summary>
	/// nChange is the step from the minus or plus button (0 just redraws). The count stays between
	/// 1 and 10 minus the amount already owned.
	/// </summary>
	private void PaintBuyItem(bool bFirst, int nChange) {
		// Each row holds three cells: label, count text and an empty cell. The empty cell leaves
		// room for the minus and plus sprites placed below.
		string[] strMenu = {"購入数", "所持数"};
		string[] strSelNum = new string[2];
		string[] strNull = {"", ""};
		string[][] strPackMenu = new string[2][];
		for (int i = 0; i < 2; i++) {
			strPackMenu[i] = new string[3];
		}
		int nOwnNum = 0;  //選択したアイテムの所持数
		//選択したアイテムの所持数を取得
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		int ItemS = m_StoreItemTbl[m_Menu[2].Now]; //選択したアイテム
		// nOwnNum stays 0 when the character has none of the selected item.
		for (int i = 0; i < Chara.MAX_OWN_ITEM; i++) {
			if (ItemS == ItemTbl[i].nID) {
				nOwnNum = ItemTbl[i].nNum;
				break;
			}
		}
		//個数変更
		if (nChange != 0) {
			// A step is undone rather than clamped. It is undone when the count would drop to 0 or
			// below, or when count plus owned would go above 10. Example: owned 8 and count 2,
			// then +1 gives 11, so the count stays 2.
			int nBef = m_nStoreSelNum;
			m_nStoreSelNum += nChange;
			if (m_nStoreSelNum <= 0) {
				m_nStoreSelNum = nBef;
			}
			if (m_nStoreSelNum + nOwnNum > 10) {
				m_nStoreSelNum = nBef;
			}
			//売値変更分を表示
			Item item = m_ItemCtr.GetItem(m_StoreItemTbl[m_Menu[2].Now]);
			C.ASSERT(item != null);
			// The price line in the store list is rewritten as unit price × count × m_nPricePer /
			// 100, using integer division. Example: 120 × 3 = 360, and 360 × 90 / 100 = 324.
			int nBuy = item.m_nBuy * m_nStoreSelNum;
			nBuy = (nBuy * m_nPricePer / 100);
			m_Menu[2].SetPackText(m_Menu[2].Now, 1, nBuy.ToString());
			m_Menu[2].DrawMenu();
		}
		strSelNum[0] = m_nStoreSelNum + "個";
		strSelNum[1] = nOwnNum + "個";
		int[] nWidth = {90, 100, 50};
		int[] nAlign = {0, 1, 0};
		for (int i = 0; i < 2; i++) {
			strPackMenu[i][0] = strMenu[i];
			strPackMenu[i][1] = strSelNum[i];
			strPackMenu[i][2] = strNull[i];
		}
		m_bChangeNum = true;
		m_Menu[4].SetSize(30, new Size(15, 15), new Size(5, 5));
		m_Menu[4].SetSystem(false);
		m_Menu[4].SetPack(strPackMenu, nWidth, null, nAlign);
		m_Menu[4].SetMenu(new Point(36, 550), 2, strPackMenu[0], bFirst);
		m_Menu[4].SetFocus(false);
		m_Menu[4].DrawMenu(bFirst);
		//＋−ボタン貼り付け
		CircleCollider2D collider;
		// The button objects and their trigger colliders are placed only on the first draw. They
		// sit at fixed offsets from m_Menu[4]'s frame, with radius and offset set to half the
		// MINUS sprite's width, and the PLUS button reuses that size.
		if (bFirst) {
			RECT rect = m_Menu[4].GetFrameRect();
			Vector2 vec1 = C.ConvertWorldPos(rect.left + 125, rect.top + 11);
			C.SetObject(m_ChangeNum[0], m_sptMenuSys[(int)MSSYS.MINUS], vec1.x, vec1.y, 13, true);
			collider = m_ChangeNum[0].GetComponent<CircleCollider2D>();
			collider.enabled = true;
			collider.isTrigger = true;
			var dis1 = m_sptMenuSys[(int)MSSYS.MINUS].bounds.size.x / 2;
			collider.offset = new Vector2(dis1, -dis1);
			collider.radius = dis1;
			Vector2 vec2 = C.ConvertWorldPos(rect.left + 125 + 105, rect.top + 11);
			C.SetObject(m_ChangeNum[1], m_sptMenuSys[(int)MSSYS.PLUS], vec2.x, vec2.y, 13, true);
			collider = m_ChangeNum[1].GetComponent<CircleCollider2D>();
			collider.enabled = true;
			collider.isTrigger = true;
			collider.offset = new Vector2(dis1, -dis1);
			collider.radius = dis1;
		}
		// Every redraw dims a button and disables its collider when its step would be refused.
		// Minus is off at a count of 1 or less; plus is off when count plus owned reaches 10. This
		// matches the limits applied above.
		collider = m_ChangeNum[0].GetComponent<CircleCollider2D>();
		if (m_nStoreSelNum <= 1) {
			C.SetAlpha(m_ChangeNum[0], 0.2f);
			collider.enabled = false;
		}
		else {
			C.SetAlpha(m_ChangeNum[0], 0.8f);
			collider.enabled = true;
		}
		collider = m_ChangeNum[1].GetComponent<CircleCollider2D>();
		if (m_nStoreSelNum + nOwnNum >= 10) {
			C.SetAlpha(m_ChangeNum[1], 0.2f);
			collider.enabled = false;
		}
		else {
			C.SetAlpha(m_ChangeNum[1], 0.8f);
			collider.enabled = true;
		}
	}
	
	//アイテムリスト
	private void MenuSell() {
		// Builds the arrays the item list uses, indexed by inventory slot. An empty slot (nID -1)
		// clears its name, icon, count and mark, so nothing from an earlier fill stays.
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		int i;
		for (i = 0; i < Chara.MAX_OWN_ITEM; i++) {
			if (ItemTbl[i].nID == -1) {
				m_strMenu[i] = null;
				m_sptMenuIcon[i] = null;
				m_strMenuAdd[i] = null;
				m_nMenuMark[i] = 0;
			}
			else {
				Item item = m_ItemCtr.GetItem(ItemTbl[i].nID);
				m_strMenu[i] = item.m_strName;
				if (item.m_nIcon >= 0) {
					C.ASSERT(item.m_nIcon < m_IconCell.Length);
					m_sptMenuIcon[i] = m_IconCell[item.m_nIcon];
				}
				// The count text is shown only for stacks larger than one, and the mark shows the
				// enhancement level when it is positive.
				if (ItemTbl[i].nNum > 1) {
					m_strMenuAdd[i] = ItemTbl[i].nNum + " ";
				}
				else {
					m_strMenuAdd[i] = null;
				}
				if (ItemTbl[i].nPlus > 0) {
					m_nMenuMark[i] = ItemTbl[i].nPlus;
				}
				else {
					m_nMenuMark[i] = 0;
				}
			}
		}
		m_Menu[m_nDepth].SetSize(31, new Size(15, 20), new Size(8, 8));
		m_Menu[m_nDepth].ResetSystem(11);
		m_Menu[m_nDepth].SetScroll(m_sptScroll, m_System);
		// A two-column, ten-row grid with scrolling.
		m_Menu[m_nDepth].SetMultiMenu(new Point(26, 140), 100, m_strMenu, new Size(2, 10), 225,
												new Size(8, 8));
		m_Menu[m_nDepth].SetIcon(m_sptMenuIcon, m_System);
		m_Menu[m_nDepth].SetAddItem(m_strMenuAdd, new Color(220.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f));
		m_Menu[m_nDepth].SetMark(100, m_nMenuMark);
		m_Menu[m_nDepth].DrawMenu();
		//所持金表示
		PaintMoney(true, new Point(353, 572));
		//アイテムの説明
		MenuTopic(0);
	}
	/// <summary>
	/// Only shows the shop's opening line for the bulk material sale. Setting m_nMenuData to 6
	/// makes the next ExecMenuClip compute and offer the price.
	/// </summary>
	private void MenuSellAll() {
		EraseAllMenu();
		m_bMenuClip = true;
		m_bEraseText = true;
		m_nMenuData = 6;
		if (m_bStoreWeapon) {
			DrawText("「売るしか使い道のない素材アイテムを\n  まとめて買い取ろう。」");
		}
		else {
			DrawText("「売るしか使い道のない素材アイテムを\n  まとめて買い取ります。」");
		}
	}
	/// <summary>
	/// Counts kinds, pieces and money for every owned item of type 6 whose m_nNote is not 1. With
	/// bNormal false it only fills m_nSellKind, m_nSellNum and m_nSellMoney as a preview. With true
	/// it also empties those slots and adds the money.
	/// </summary>
	private void SellAll(bool bNormal) {
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		m_nSellKind = 0;
		m_nSellNum = 0;
		m_nSellMoney = 0;
		for (int i = 0; i < Chara.MAX_OWN_ITEM; i++) {
			if (ItemTbl[i].nID == -1) {
				continue;
			}
			Item item = m_ItemCtr.GetItem(ItemTbl[i].nID);
			if (item.m_nType != 6) {
				continue;
			}
			if (item.m_nNote == 1) {
				continue;
			}
			m_nSellKind++;
			m_nSellNum += ItemTbl[i].nNum;
			int nSale;
			if (item.m_nSale != 0) {
				nSale = item.m_nSale;
			}
			else {
				// With no sale price set, an item sells for half its buy price with integer
				// division. Example: buy 25 gives 12 each, so a stack of 3 earns 36.
				nSale = item.m_nBuy / 2;
			}
			m_nSellMoney += nSale * ItemTbl[i].nNum;
			if (bNormal) {
				ItemTbl[i].nID = -1;
				ItemTbl[i].nNum = 0;
			}
		}
		if (bNormal) {
			m_CharaCtr.AddMoney(m_nSellMoney);
		}
	}
	private void SellAll() {
		SellAll(true);
	}
	//装備画面
	private void MenuTopic(int nType, bool bNormal) {
		//説明用枠表示
		m_Frame.GetComponent<SpriteRenderer>().enabled = true;
		C.SetWorldPos(m_Frame, m_ptMenuTopic);
		C.SetAlpha(m_Frame, 0.6f);
		if (!bNormal) {
			//説明消去
			m_MenuTopicGUI.Text = null;
			return;
		}
		//「目的」表示
		if (nType == 4) {
			m_MenuTopicGUI.Text = m_strPurpose;
			m_MenuTopicGUI.SetArea(130, 650, 23, m_styleMenuTopic);
			return;
		}
		//選択した（カーソルが合った）アイテム
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		// The starting item is only a default. Its comment is shown only once bDraw is set.
		Item item = m_ItemCtr.GetItem(0);
		bool bDraw = false;
		if (nType == 0) {
			int id = m_Menu[m_nDepth].NowID;
			// NowID is -1 when the cursor is on no entry.
			if (id != - 1 && ItemTbl[id].nID != -1) {
				item = m_ItemCtr.GetItem(ItemTbl[id].nID);
				bDraw = true;
			}
		}
		else if (nType == 1 || nType == 2) {
			ITEM_UNIT data;
			if (nType == 1) {
				// With m_nEnhance 1 the slot list is read one slot further on, at index Now + 1.
				if (m_nEnhance == 1) {
					data = chara.m_Equip[m_Menu[nType].Now + 1];
				}
				else {
					data = chara.m_Equip[m_Menu[nType].Now];
				}					
				
			}
			else {
				data = m_EquipItemTbl[m_Menu[nType].NowID];
			}
			if (data.nID >= 0) {
				item = m_ItemCtr.GetItem(data.nID);
				bDraw = true;
			}
		}
		else if (nType == 3) {
			item = m_ItemCtr.GetItem(m_StoreItemTbl[m_Menu[2].Now]);
			bDraw = true;
		}
		if (bDraw) {
			m_MenuTopicGUI.Text = item.m_strComment;
		}
		else {
			//説明消去
			m_MenuTopicGUI.Text = null;
		}
		// The item description is laid out from 40, while the purpose text uses 130.
		m_MenuTopicGUI.SetArea(40, 650, 23, m_styleMenuTopic);
	}
	private void MenuTopic(int nType) {
		MenuTopic(nType, true);
	}
	private void EraseMenuTopic() {
		//説明用枠消去
		m_Frame.GetComponent<SpriteRenderer>().enabled = false;
		//説明消去
		m_MenuTopicGUI.Text = null;
	}
	//エラーメッセージ表示
	private void ErrorMsg(string str, Color color) {
		// Shows a message and stores Time.time in m_fErrorTime. The one-argument form uses the
		// default color m_clrError.
		m_ErrorGUI.Text = str;
		m_fErrorTime = Time.time;
		m_styleError.normal.textColor = color;
		m_ErrorGUI.SetAreaCenter(100, 38, m_styleError);
	}
	private void ErrorMsg(string str) {
		ErrorMsg(str, m_clrError);
	}
	/// <summary>
	/// Opens the two-choice action menu (use or throw away) beside the selected cell of the item
	/// grid one level down, and greys out and deactivates that grid. The cell index is taken as two
	/// per row: even is the left column, odd the right.
	/// </summary>
	private void MenuOneItem() {
		//1つ前のアイテムリスト消去
		m_Menu[ m_nDepth - 1 ].SetActive(false);
		m_Menu[ m_nDepth - 1 ].TextColor = new Color(192.0f / 255.0f, 192.0f / 255.0f, 192.0f / 255.0f, 192.0f / 255.0f);
		m_Menu[ m_nDepth - 1 ].AddItemColor = new Color(160.0f / 255.0f, 192.0f / 255.0f, 192.0f / 255.0f, 192.0f / 255.0f);
		m_Menu[ m_nDepth - 1 ].DrawMenu(false);
		string[] strFunc = {"使用する", "投げ捨てる"};
		//選択したアイテムリストの座標
		int nNow = m_Menu[ m_nDepth - 1 ].Now;
		RECT rect = m_Menu[ m_nDepth - 1 ].GetItemRect(nNow);
		Point point = new Point(rect.right + 28, rect.top - 18);
		// In the first row (index 0 or 1) the menu is moved down 15. For a right-column cell it
		// opens to the left of the cell instead of to the right.
		if (nNow / 2 == 0) {
			point.y += 15;
		}
		if ((nNow % 2) == 1) {
			point.x = rect.left - 192;
		}
		m_Menu[ m_nDepth ].SetSize(32, new Size(20, 20), new Size(6, 6));
		m_Menu[ m_nDepth ].ResetSystem(6);
		m_Menu[ m_nDepth ].SetMenu(point, 2, strFunc);
		m_Menu[ m_nDepth ].SetOrder(14);
		m_Menu[ m_nDepth ].DrawMenu();
		int[] nHideID = new int[4];
		// Hides grid cells under the pop-up: the other cell in the same row, the two rows above
		// and the row below in that column. Example: nNow 5 hides 4, 2, 0 and 6.
		if ((nNow % 2) == 0) {
			nHideID[0] = nNow + 1;
		}
		else {
			nHideID[0] = nNow - 1;
		}
		nHideID[1] = nHideID[0] - 2;
		nHideID[2] = nHideID[0] - 4;
		nHideID[3] = nHideID[0] + 2;
		m_Menu[ m_nDepth - 1 ].SetHide(nHideID);
	}
	/// <summary>
	/// Applies the item in inventory slot m_nSelItem. The checks run in a fixed order, and most
	/// cases return early. Only items that reach the end are used up here; the float warp uses up
	/// its item through BackItemUse, and enhancement items open their own menu.
	/// </summary>
	private void MenuItemUse() {
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		C.ASSERT(m_nSelItem != -1);
		Item item = m_ItemCtr.GetItem(ItemTbl[m_nSelItem].nID);
		m_bMenuClip = true;
		m_bEraseText = true;
		string strMessage = "";
		if (item.m_nUse == Item.USE_NG_MAP_1 || item.m_nUse == Item.USE_NG_MAP_3) {
			strMessage = "  " + item.m_strName + "を使ってみたが\n 何も起きなかった。";
			DrawText(strMessage);
			return;
		}
		if (item.Target == Eff.INC_HP) {
			// Healing is capped at the HP missing. Example: max 100, current 80 and value 50 give
			// 20.
			int nRecover = chara.MaxHP() - chara.m_nHP;
			if (item.Value < nRecover) {
				nRecover = item.Value;
			}
			chara.m_nHP += nRecover;
			strMessage = "  " + item.m_strName + "を食べた。\n  HPが" + nRecover + "回復した！";
			PlaySE("se030");
		}
		if (item.Target == Eff.WARP_FLOAT) {
			// The float warp works only when m_nEscapeID is set. The map warp needs the opposite,
			// and m_bLimitWarp also blocks it.
			if (m_nEscapeID == -1) {
				strMessage = "  ここでは何も起こらなかった。";
				DrawText(strMessage);
			}
			else {
				m_nDepth--;
				m_Menu[m_nDepth].SetActive(true);
				m_Menu[m_nDepth].TextColor = Color.white;
				m_Menu[m_nDepth].AddItemColor = new Color(192.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
				m_Menu[m_nDepth].ResetHide();
				BackItemUse();
				//ゾディール最終防衛ラインか？
				if (m_strMapName.IndexOf("dream0") < 0) {
					BootCommonEvent(6);
				}
				else {
					BootCommonEvent(28);
				}
			}
			return;
		}
		if (item.Target == Eff.WARP_MAP) {
			if (m_nEscapeID != -1) {
				strMessage = "  ここでは何も起こらなかった。";
				DrawText(strMessage);
			}
			else if (m_bLimitWarp) {
				strMessage = "  今、使うのは止めておこう。";
				DrawText(strMessage);
			}
			else {
				m_nDepth--;
				m_Menu[m_nDepth].SetActive(true);
				m_Menu[m_nDepth].TextColor = Color.white;
				m_Menu[m_nDepth].AddItemColor = new Color(192.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
				m_Menu[m_nDepth].ResetHide();
				EraseAllMenu();
				m_bMenuClip = false;
				StartMenu(false);
				SelectMenu(12);
			}
			return;
		}
		//宝箱発見
		if (item.Target == Eff.TRE_SEEK) {
			CheckTreasure();
			return;
		}
		//強化・精錬
		m_nEnhance = -1;
		m_bMeldEquip = false;
		// The three enhancement targets set m_nEnhance to 0, 1 or 2. MenuTopic later reads that
		// value to shift the equip slot index.
		if (item.Target == Eff.STR_TO_BASE) {
			m_nEnhance = 0;
		}
		if (item.Target == Eff.STR_TO_LEG) {
			m_nEnhance = 1;
		}
		if (item.Target == Eff.STR_TO_ADD) {
			m_nEnhance = 2;
		}
		if (m_nEnhance >= 0) {
			m_nDepth--;
			m_Menu[m_nDepth].SetActive(true);
			m_Menu[m_nDepth].TextColor = Color.white;
			m_Menu[m_nDepth].AddItemColor = new Color(192.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
			m_Menu[m_nDepth].ResetHide();
			EraseAllMenu();
			m_bMenuClip = false;
			StartMenu(false);
			SelectMenu(11);
			return;
		}
		//アイテム消費
		MinusOwnItem(m_nSelItem);
		DrawText(strMessage);
	}
	/// <summary>
	/// Leaves the menu state entirely, hides the menu background and uses up the selected item.
	/// </summary>
	private void BackItemUse() {
		m_State = STATE.NORMAL;
		EraseAllMenu();
		EraseTopMenu();
		m_MenuBkgnd.GetComponent<SpriteRenderer>().enabled = false;
		m_bMenuClip = false;
		MinusOwnItem(m_nSelItem);
		ResetBkgndFillter();
	}
	//装備
	private bool Equip(int nSel) {
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		// This is checked before anything changes, so with a full inventory the equipment and
		// items stay as they were.
		if (IsFullItemSlot()) {
			ErrorMsg("アイテムに空きがありません");
			return true;
		}
		ITEM_UNIT select = m_EquipItemTbl[nSel];
		//外す
		if (select.nID == -1) {
			if (m_DepthTbl[1] == 0 || m_DepthTbl[1] == 1) { //武器か防具
				EraseAllMenu();
				EraseMenuTopic();
				m_bMenuClip = true;
				m_bEraseText = true;
				if (m_DepthTbl[1] == 0) {
					DrawText("  弓を装備からはずすことはできません。");
				}
				else {
					DrawText("  盾を装備からはずすことはできません。");
				}
				return false;
			}
		}
		//いまの装備
		if (chara.m_Equip[m_DepthTbl[1]].nID != -1) {
			// The old equipment goes back to the inventory before the slot is overwritten.
			chara.AddItem(chara.m_Equip[m_DepthTbl[1]]);
		}
		if (select.nID == -1) {
			ITEM_UNIT empty = new ITEM_UNIT();
			empty.nID = -1;
			empty.nNum = 0;
			empty.nPlus = 0;
			chara.m_Equip[m_DepthTbl[1]] = empty;
			//「ガチャン」
			PlaySE("se014");
		}
		else {
			chara.m_Equip[m_DepthTbl[1]] = select;
			//「カキーン」
			PlaySE("se013");
		}
		//持ち物から削除
		ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
		// Only the first inventory unit whose ID and enhancement level both match loses one piece.
		for (int i = 0; i < Chara.MAX_OWN_ITEM; i++) {
			if (ItemTbl[i].nID == select.nID
					&& ItemTbl[i].nPlus == select.nPlus) {
				MinusOwnItem(i);
				break;
			}
		}
		return true;
	}
	/// <summary>
	/// Runs once a message or menu step finishes. It picks the next screen from m_DepthTbl[0] and
	/// m_nMenuData, and several branches set m_nMenuData again to chain the next step.
	/// </summary>
	private void ExecMenuClip() {
		//テキスト範囲消去
		if (m_bEraseText) {
			EraseText();
		}
		// Resets to true after each use, so each message erases the text unless a branch sets
		// false before drawing.
		m_bEraseText = true;
		//アイテム
		if (m_DepthTbl[0] == 0) {
			m_State = STATE.MENU;
			m_nDepth--;
			m_Menu[m_nDepth].SetActive(true);
			m_Menu[m_nDepth].TextColor = Color.white;
			m_Menu[m_nDepth].AddItemColor = new Color(192.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
			m_Menu[m_nDepth].ResetHide();
			MenuItem();
		}
		//装備
		if (m_DepthTbl[0] == 1) {
			m_State = STATE.MENU;
			m_nDepth--;
			m_Menu[m_nDepth].SetActive(true);
			MenuEquip(false);
			MenuTopic(1);
		}
		//システム
		if (m_DepthTbl[0] == 3) {
			m_State = STATE.MENU;
			MenuSystem();
		}
		//購入ウインドウ
		if (m_DepthTbl[0] == 10 && m_nDepth == 2) {
			if (m_nMenuData == 0) {
				m_bMenuClip = true;
				Chara chara = m_CharaCtr.GetChara(m_nNowChara);
				m_bEraseText = false;
				m_nMenuData = 3;
				//「さっそく装備するかい？」
				DrawText("「さっそく装備するかい？」");
			}
			else if (m_nMenuData == 1) {
				m_bMenuClip = true;
				m_bEraseText = true;
				m_nMenuData = 2;
				//「他に何かご用は？」
				DrawText("「他に何かご用は？」");
			}
			else if (m_nMenuData == 2) {
				m_nDepth--;
				m_State = STATE.MENU;
				MenuStore();
			}
			else if (m_nMenuData == 3) {
				EraseAllMenu();
				Chara chara = m_CharaCtr.GetChara(m_nNowChara);
				ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
				Item item = m_ItemCtr.GetItem(ItemTbl[m_nSelItem].nID);
				C.ASSERT(item != null);
				CheckEquipMenu(item);
				StartMenuSelect();
			}
			else if (m_nMenuData == 4 || m_nMenuData == 5) {
				EraseAllMenu();
				string[] strCheck1 = { "装備しますか？", "" };
				string[] strCheck2 = { "本当に売りますか？", "" };
				string[] strCheck3 = { "本当に売りますか？", "" };
				Chara chara = m_CharaCtr.GetChara(m_nNowChara);
				if (m_nMenuData == 3 || m_nMenuData == 4) {
					ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
					Item item = m_ItemCtr.GetItem(ItemTbl[m_nSelItem].nID);
					strCheck1[1] = strCheck2[1] = item.m_strName;
					m_sptMenuIcon[0] = null;
					if (item.m_nIcon >= 0) {
						C.ASSERT(item.m_nIcon < m_IconCell.Length);
						m_sptMenuIcon[1] = m_IconCell[item.m_nIcon];
					}
					else {
						m_sptMenuIcon[1] = null;
					}
				}
				else {
					strCheck3[1] = "素材まとめ売り";
				}
				string[][] strCheck;
				strCheck = new string[2][];
				Color[][] clrCheck;
				clrCheck = new Color[2][];

				for (int i = 0; i < 2; i++) {
					strCheck[i] = new string[1];
					clrCheck[i] = new Color[1];
					if (m_nMenuData == 3) {
						strCheck[i][0] = strCheck1[i];
					}
					if (m_nMenuData == 4) {
						strCheck[i][0] = strCheck2[i];
					}
					if (m_nMenuData == 5) {
						strCheck[i][0] = strCheck3[i];
					}
				}
				clrCheck[0][0] = Color.white;
				clrCheck[1][0] = new Color(255.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f);
				int[] nWidth2 = { 300 };
				int[] nAlign2 = { 2 };
				m_CheckMenu.SetSize(32, new Size(20, 20), new Size(8, 8));
				m_CheckMenu.SetSystem(false);
				m_CheckMenu.SetPack(strCheck, nWidth2, clrCheck, nAlign2);
				m_CheckMenu.SetMenu(new RECT(105, 180, 530 - 105, 425 - 170), 2, strCheck1);
				if (m_nMenuData == 3 || m_nMenuData == 4) {
					m_CheckMenu.SetIcon(m_sptMenuIcon, m_System);
				}
				m_CheckMenu.SetFocus(false);
				m_CheckMenu.DrawMenu();
				StartMenuSelect();
			}
			//売るしか使い道のない素材アイテム
			else if (m_nMenuData == 6) {
				m_bMenuClip = true;
				m_bEraseText = false;
				// This only previews the sale. A non-zero piece count moves to state 5 to confirm;
				// otherwise the message leads to state 1.
				SellAll(false);
				string strMessage;
				if (m_nSellNum > 0) {
					m_nMenuData = 5;
					if (m_bStoreWeapon) {
						strMessage = C.sprintf("「素材アイテムは%d種類、%d個だな。\n  全部合わせて%dＧで引き取ろう。\n  いいかい？」", m_nSellKind, m_nSellNum, m_nSellMoney);
					}
					else {
						strMessage = C.sprintf("「素材アイテムは%d種類、%d個ですね。\n  全部合わせて%dＧで引き取ります。\n  いいですか？」", m_nSellKind, m_nSellNum, m_nSellMoney);
					}
				}
				else {
					m_nMenuData = 1;
					if (m_bStoreWeapon) {
						strMessage = "「おや？\n  売れる素材アイテムはないようだな。」";
					}
					else {
						strMessage = "「あら？\n  素材アイテムはないようですね。」";
					}
				}
				DrawText(strMessage);
			}
		}
		//強化・精錬
		if (m_DepthTbl[0] == 11) {
			if (m_nMenuData == 0) {
				EraseRunEnhance();
			}
			if (m_nMenuData == 1) {
				m_bMeldSave = false;
				m_State = STATE.MENU;
				CheckEnhance(0);
			}
			if (m_nMenuData == 2) {
				EraseRunEnhance();
			}
		}
		// Shows the pages of m_strLeftPage one per call. After the last page, state 1 rebuilds the
		// item list and puts the cursor back on m_nSelItem.
		if (m_DepthTbl[0] == 13) {
			if (m_nMenuData == 0) {
				m_bMenuClip = true;
				m_bEraseText = true;
				m_nMenuData = 0;
				DrawText(m_strLeftPage[m_nNowLeftPage++]);
				if (m_nNowLeftPage >= m_nLeftPageNum) {
					m_nMenuData = 1;
				}
			}
			else if (m_nMenuData == 1) {
				m_State = STATE.MENU;
				m_DepthTbl[0] = 0;
				m_nDepth = 1;
				m_Menu[m_nDepth].SetActive(true);
				m_Menu[m_nDepth].TextColor = Color.white;
				m_Menu[m_nDepth].AddItemColor = new Color(192.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
				m_Menu[m_nDepth].ResetHide();
				MenuItem();
				m_Menu[m_nDepth].Now = m_nSelItem;
				m_Menu[m_nDepth].DrawRect();
			}
		}
		//宝箱発見
		if (m_DepthTbl[0] == 14) {
			Chara chara = m_CharaCtr.GetChara(m_nNowChara);
			ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
			Item item = m_ItemCtr.GetItem(ItemTbl[m_nTreasurePos].nID);
			C.ASSERT(item != null);
			CheckEquipMenu(item);
			StartMenuSelect();
		}
		//ゲーム設定
		if (m_DepthTbl[0] == 16) {
			StartMenu(false);
		}
	}
	//宝箱発見
	private void TreasureEquipMenu() {
		m_bMenuClip = true;
		m_bEraseText = false;
		m_nMenuData = 0;
		m_DepthTbl[0] = 14;
		DrawText("  手に入れたアイテムを装備しますか？");
	}
}
