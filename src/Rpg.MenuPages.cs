/*
 * Builds and answers the in-game menu pages: using and discarding items, equipment with a stat
 * preview, shop buying and selling, equipment enhancement, warp selection, a list of unopened
 * treasure chests on the current map, and status pages. m_DepthTbl stores the cursor choice made
 * at each menu depth, and m_nDepth is the active level. SelectMenu2 and SelectMenu3 branch on
 * m_DepthTbl[0] (the top-level choice) and on m_DepthTbl[1] to decide which page to open or which
 * action to run. Results reach other code through shared fields such as m_nMenuData, m_bMenuClip,
 * m_bEraseText and m_nSelItem. The page builders fill the shared arrays m_strMenu, m_sptMenuIcon,
 * m_strMenuAdd and m_nMenuMark before they configure a menu.
 */
using UnityEngine;
using LitJson;

public partial class Rpg : Map
{
    // 通常の強化の上限（超えると禁断の強化）
    const int MAX_NORMAL_PLUS = 5;

    //-----------------------------------
	//  メニュー
	//-----------------------------------
	void SelectMenu2( int nSel )
	{
		// Handles a choice on the second menu level. The choice is stored before any branch so
		// that deeper levels can read it from m_DepthTbl. The branches are separate if-tests keyed
		// on the top-level choice in m_DepthTbl[0].
		m_DepthTbl[m_nDepth]			= nSel;

        //-----------------//
        // アイテムメニュー //
        //-----------------//
		if( m_DepthTbl[0] == 0 )
		{
    		Chara		chara		= m_CharaCtr.GetChara(m_nNowChara);
    
    		ITEM_UNIT[]	FreeUnit	= chara.m_OwnItemTbl;
            // The owned-item table is indexed 0 to 99, the same 100 slots that MenuItem fills.
            C.ASSERT(nSel >= 0 && nSel < 100);
			// Pressing on an empty slot (nID -1) does nothing and leaves the depth and the cursor
			// unchanged.
			if( FreeUnit[nSel].nID == -1 )
			{
				return;
			}
			// m_nSelItem keeps the slot for the use/discard confirmation in SelectMenu3.
			// EraseRunEnhance and EraseWarp also use it to put the cursor back.
			m_nSelItem	= nSel;
			MenuTopic( 0 );
			m_nDepth++;
			MenuOneItem();
		}
        //-------------------//
        // 装備設定メニュー //
        //-------------------//
		if( m_DepthTbl[0] == 1 )		// 装備設定
		{
			// The slot list is deactivated and redrawn, then the depth advances. MenuEquipItem
			// always draws into m_Menu[2], and PaintEquipState previews stats only when m_nDepth
			// is 2, so the increment must come before the call. The new list gets focus with its
			// cursor on the first entry.
			m_Menu[m_nDepth].SetActive( false );
			m_Menu[m_nDepth].DrawMenu();
			m_nDepth++;
			m_Menu[m_nDepth].Now	= 0;
			MenuEquipItem( true );
		}
        //------------------//
        // ステータスメニュー //
        //------------------//
		if( m_DepthTbl[0] == 3 )		// ステータス
		{
		}
        //------------//
        // お店メニュー //
        //------------//
		if( m_DepthTbl[0] == 10 )
		{
			// Choices 0 to 2 open the buy, sell or sell-all page one level deeper. Choice 3 leaves
			// the shop: it returns to STATE.NORMAL at depth 0 and prints a farewell whose wording
			// depends on m_bStoreWeapon.
			EraseText();
			m_Menu[m_nDepth].EraseMenu();
			m_nDepth++;
			if( nSel == 0 )
			{
				MenuBuy();
			}
			if( nSel == 1 )
			{
				MenuSell();
			}
			if( nSel == 2 )
			{
				MenuSellAll();
			}
            if (nSel == 3)
            {
                m_State = STATE.NORMAL;
                m_nDepth = 0;
                if (m_bStoreWeapon)
                {
                    DrawText("「また来てくれよ。」");
                }
                else
                {
                    DrawText("「また来てくださいな。」");
                }
            }
		}
        //---------------------//
        // 経験値強化メニュー //
        //---------------------//
		if( m_DepthTbl[0] == 11 )
		{
			// All menus and the check box are cleared first, because MenuRunEnhance draws its own
			// confirmation into m_CheckMenu.
			EraseAllMenu();
			m_CheckMenu.EraseMenu();
			MenuRunEnhance();
		}
        //-----------------//
        // ワープメニュー //
        //-----------------//
		if( m_DepthTbl[0] == 12 )
		{
            // m_WarpTbl holds only m_nWarpNum valid entries, filled by MenuWarp, so a cursor
            // beyond them is ignored.
            if (nSel < 0 || nSel >= m_nWarpNum)
            {
                return;
            }
            // The destination goes through the fields m_nRevivalType and m_nRevivalID, not through
            // arguments, so they are set before BackItemUse and common event 5 run.
            m_nRevivalType = 3;
            m_nRevivalID = m_WarpTbl[nSel];
            BackItemUse();
            BootCommonEvent(5);
		}
	}
    //-----------------------------------
    //  最後の確認メニュー
    //-----------------------------------
    void SelectMenu3( int nSel )
    {
        // Handles the third level, the final confirmation. In the item menu, choice 0 uses the
        // item and choice 1 opens a discard check box showing the item's name and icon.
        m_DepthTbl[m_nDepth]			= nSel;
        // メニュー
        if( m_DepthTbl[0] == 0 )
        {
            if( nSel == 0 )
            {
                // 使う
                EraseAllMenu();
                EraseMenuTopic();
                MenuItemUse();
            }
            if( nSel == 1 )
            {
                // 捨てる
                EraseAllMenu();
                // Row 0 is the question and row 1 is filled with the item name below. The question
                // row gets no icon, and the name row is tinted red by colPack[1].
                string[]	strData	= new string[]{"本当に捨てていいですか？", string.Empty};
                Chara		chara	= m_CharaCtr.GetChara(m_nNowChara);
                ITEM_UNIT[]	FreeUnit= chara.m_OwnItemTbl;
                Item		item	= m_ItemCtr.GetItem(FreeUnit[m_nSelItem].nID);
                strData[1]	= item.m_strName;
                string[][]	strPack	= new string[2][];
                Color[][]	colPack	= new Color[2][];
                for( int i = 0; i < 2; i++ )
                {
                    strPack[i]	= new string[1];
                    colPack[i]	= new Color[1];
                    strPack[i][0]	= strData[i];
                }
                // m_sptMenuIcon is shared with the list builders, so entries 0 and 1 are
                // overwritten here. Only the name row gets the item's icon, and its index is
                // asserted to lie within m_IconCell.
                m_sptMenuIcon[0]	= null;
                if( item.m_nIcon >= 0 )
                {
                    C.ASSERT( item.m_nIcon < m_IconCell.Length );
                    m_sptMenuIcon[1]	= m_IconCell[item.m_nIcon];
                }
                else
                {
                    m_sptMenuIcon[1]	= null;
                }
                colPack[0][0]	= Color.white;
                colPack[1][0]	= new Color( 1.0f, 0.5019608f, 0.5019608f );
                int[]	anSize	= new int[]{300};
                int[]	anSel	= new int[]{2};
                m_CheckMenu.SetSize( 32, new Size(20,20), new Size(8,8) );
                m_CheckMenu.SetSystem(false);
                m_CheckMenu.SetPack( strPack, anSize, colPack, anSel );
                m_CheckMenu.SetMenu( new RECT(105,180,425,255), 2, strData );
                m_CheckMenu.SetIcon( m_sptMenuIcon, m_System );
                m_CheckMenu.SetFocus(false);
                m_CheckMenu.DrawMenu();
                StartMenuSelect();
            }
        }
        // 装備
        if( m_DepthTbl[0] == 1 )		// 装備設定
        {
            // If Equip refuses the choice, the item list keeps focus. Otherwise the depth steps
            // back to the slot list, which is redrawn with MenuEquip(false) so that m_DepthTbl[1]
            // and the slot cursor are kept.
            if( !Equip(nSel) )
            {
                return;
            }
            m_nDepth--;
            m_Menu[m_nDepth].SetActive( true );
            MenuEquip(false);
            MenuTopic( 1 );
        }
        // お店(買う)
        if( m_DepthTbl[0] == 10 )
        {
            // Buy page: the item is the store entry under the cursor of m_Menu[2], and
            // m_nStoreSelNum is the requested quantity.
            if( m_DepthTbl[1] == 0 )
            {
                Item	item	= m_ItemCtr.GetItem(m_StoreItemTbl[m_Menu[2].Now]);
                // Price is unit price times quantity, then scaled by the m_nPricePer percent with
                // integer division. Example: 120 G × 3 = 360, and at 90 that gives 324.
                int		nPrice	= item.m_nBuy * m_nStoreSelNum;
                nPrice	= nPrice * m_nPricePer / 100;
                string	strText;
                bool	bPlaySE	= false;
                if( m_CharaCtr.GetMoney() >= nPrice )
                {
                    // Items are added one at a time. When AddOwnItem returns -1 the loop stops, so
                    // nCnt ends as the number actually added and nEquipItem as the slot of the
                    // last one added.
                    int		nCnt	= 0;
                    int		nEquipItem	= -1;
                    ITEM_UNIT	unitData;
                    unitData.nID	= m_StoreItemTbl[m_Menu[2].Now];
                    unitData.nNum	= 1;
                    unitData.nPlus	= 0;
                    for( nCnt = 0; nCnt < m_nStoreSelNum; nCnt++ )
                    {
                        int nGet	= AddOwnItem(unitData);
                        if( nGet == -1 )
                        {
                            break;
                        }
                        nEquipItem	= nGet;
                    }
                    // Nothing fit: no money is taken, and m_nMenuData is set to 1.
                    if( nCnt == 0 )
                    {
                        if( m_bStoreWeapon )
                        {
                            strText	= C.sprintf( "「おっと、そのアイテムはそれ以上\n  持てないようだ。」" );
                        }
                        else
                        {
                            strText	= C.sprintf( "「あらら、そのアイテムはそれ以上\n  持てないようです。」" );
                        }
                        m_nMenuData	= 1;
                    }
                    else
                    {
                        // Money is charged only for the nCnt items that fit, using the same
                        // percent formula. Example: quantity 3 with only 2 fitting, at 120 G and
                        // 90, charges 240 × 90 / 100 = 216.
                        nPrice	= item.m_nBuy * nCnt;
                        nPrice	= nPrice * m_nPricePer / 100;
                        m_CharaCtr.MinusMoney( nPrice );
                        if( nCnt == 1 )
                        {
                            strText	= C.sprintf( "「はい、%sのお買い上げ！」", item.m_strName );
                        }
                        else
                        {
                            strText	= C.sprintf( "「はい、%sを%d個お買い上げ！」", item.m_strName, nCnt );
                        }
                        // Types 0 to 4 are the ones MenuEquipItem lists per equipment slot. For
                        // those, if the item slots are not full afterwards, m_nMenuData becomes 0
                        // and m_nSelItem points at the newly added unit. Every other case sets 1.
                        if( item.m_nType <= 4 )
                        {
                            if( IsFullItemSlot() )
                            {
                                m_nMenuData	= 1;
                            }
                            else
                            {
                                m_nMenuData	= 0;
                                m_nSelItem	= nEquipItem;
                            }
                        }
                        else
                        {
                            m_nMenuData	= 1;
                        }
                        bPlaySE	= true;
                    }
                }
                else
                {
                    // With too little money for the whole quantity nothing is bought. The message
                    // mentions the count only when more than one was requested.
                    if( m_nStoreSelNum == 1 )
                    {
                        if( m_bStoreWeapon )
                        {
                            strText	= C.sprintf( "「それを買うにはお金が\n  足りないようだ。」" );
                        }
                        else
                        {
                            strText	= C.sprintf( "「それを買うにはお金が\n  足りないようです。」" );
                        }
                    }
                    else
                    {
                        if( m_bStoreWeapon )
                        {
                            strText	= C.sprintf( "「それを%d個買うにはお金が\n  足りないようだ。」", m_nStoreSelNum );
                        }
                        else
                        {
                            strText	= C.sprintf( "「それを%d個買うにはお金が\n  足りないようです。」", m_nStoreSelNum );
                        }
                    }
                    m_nMenuData	= 1;
                }
                // Every outcome clears the menus and shows the shopkeeper's line with m_bMenuClip
                // and m_bEraseText set. The purchase sound plays only when something was bought.
                EraseAllMenu();
                EraseMenuTopic();
                m_bMenuClip		= true;
                m_bEraseText	= true;
                DrawText( strText );
                if( bPlaySE )
                {
                    PlaySE("se018");
                }
            }
            // Sell page: nSel is an owned-item slot, and pressing on an empty one does nothing.
            // Items with m_nNote 1 are refused with m_nMenuData 1 before any price is worked out.
            if( m_DepthTbl[1] == 1 )
            {
                Chara		chara		= m_CharaCtr.GetChara(m_nNowChara);
                ITEM_UNIT[]	FreeUnit	= chara.m_OwnItemTbl;
                if( FreeUnit[nSel].nID != -1 )
                {
                    C.ASSERT( FreeUnit[nSel].nNum > 0 );
                    EraseAllMenu();
                    EraseMenuTopic();
                    Item	item		= m_ItemCtr.GetItem( FreeUnit[nSel].nID );
                    m_bMenuClip		= true;
                    if( item.m_nNote == 1 )
                    {
                        m_nMenuData		= 1;
                        m_bEraseText	= true;
                        if( m_bStoreWeapon )
                        {
                            DrawText("「それは買い取れないな。」");
                        }
                        else
                        {
                            DrawText("「それは買い取れませんね。」");
                        }
                        return;
                    }
                    m_bEraseText	= false;
                    int		nSalePrice;
                    string	strText;
                    // The offer is m_nSale when it is nonzero, otherwise half the buy price
                    // rounded down. Example: 75 G gives 37 G.
                    if( item.m_nSale != 0 )
                    {
                        nSalePrice	= item.m_nSale;
                    }
                    else
                    {
                        nSalePrice	= item.m_nBuy/2;
                    }
                    if( m_bStoreWeapon )
                    {
                        strText	= C.sprintf( "「よし、%sだな。\n  それなら%dＧで買い取ろう。\n  いいかい？」", item.m_strName, nSalePrice );
                    }
                    else
                    {
                        strText	= C.sprintf( "「はい、%sですね。\n  それなら%dＧで買い取ります。\n  いいですか？」", item.m_strName, nSalePrice );
                    }
                    // m_nMenuData 4 and m_nSelItem record the pending sale. Unlike the refusal
                    // path, m_bEraseText stays false for this offer text.
                    m_nMenuData		= 4;
                    m_nSelItem		= nSel;
                    DrawText(strText);
                }
            }
        }
    }
    //===================================
    //  パック情報をセット（選択無し）
    //===================================
    void SelectMenu4( int nSel )
    {
    }
    //===================================
    //  アイテム情報をセットします
    //===================================
    void MenuItem()
    {
        // Fills the 100-entry shared arrays from the current character's owned slots, keeping row
        // index equal to slot index so that a cursor position maps straight back to m_OwnItemTbl.
        // Empty slots get a null name and icon. A count shows only when it is above 1, and the
        // enhancement mark only when nPlus is positive.
        Chara		chara		= m_CharaCtr.GetChara(m_nNowChara);
        ITEM_UNIT[]	FreeUnit	= chara.m_OwnItemTbl;
        for( int i = 0; i < 100; i++ )
        {
            if( FreeUnit[i].nID == -1 )
            {
                m_strMenu[i]	= null;
                m_sptMenuIcon[i]= null;
                m_strMenuAdd[i]	= null;
                m_nMenuMark[i]	= 0;
            }
            else
            {
                Item	item	= m_ItemCtr.GetItem( FreeUnit[i].nID );
                m_strMenu[i]	= item.m_strName;
                if( item.m_nIcon >= 0 )
                {
                    C.ASSERT( item.m_nIcon < m_IconCell.Length );
                    m_sptMenuIcon[i]	= m_IconCell[item.m_nIcon];
                }
                else
                {
                    m_sptMenuIcon[i]= null;
                }
                if( FreeUnit[i].nNum > 1 )
                {
                    // The count label carries a trailing space, e.g. nNum 3 gives "3 ".
                    m_strMenuAdd[i]	= FreeUnit[i].nNum + " ";
                }
                else
                {
                    m_strMenuAdd[i]	= null;
                }
                if( FreeUnit[i].nPlus > 0 )
                {
                    m_nMenuMark[i]	= FreeUnit[i].nPlus;
                }
                else
                {
                    m_nMenuMark[i]	= 0;
                }
            }
        }
        m_Menu[m_nDepth].SetSize( 31, new Size(15,20), new Size(8,8) );
        m_Menu[m_nDepth].ResetSystem(2);
        m_Menu[m_nDepth].SetScroll( m_sptScroll, m_System );
        m_Menu[m_nDepth].SetMultiMenu( new Point(26,140), 100, m_strMenu, new Size(2,12), 225, new Size(8,8) );
        m_Menu[m_nDepth].SetIcon( m_sptMenuIcon, m_System );
        m_Menu[m_nDepth].SetAddItem( m_strMenuAdd, new Color(220.0f/255.0f,1.0f,1.0f) );
        m_Menu[m_nDepth].SetMark( 100, m_nMenuMark );
        m_Menu[m_nDepth].DrawMenu();
        MenuTopic( 0 );
    }
    //===================================
    //  装備設定のメニューをセットする
    //===================================
    void MenuEquip( bool bFirst )
    {
        // Builds five rows, each a slot label plus the equipped item's name with "+n" when
        // enhanced, e.g. "+3". Empty slots show a blank name and no icon. Row i is m_Equip[i] and
        // is also the item type that MenuEquipItem matches.
        string[]	strEquip	= new string[]{"武器","盾","頭装備","胴装備","装飾品"};
        string[][]	strSet	= new string[5][];
        int[]	nSize	= new int[]{130, 220};
        for( int i = 0; i < 5; i++ )
        {
            strSet[i]	= new string[2];
            strSet[i][0]= strEquip[i];
        }
        Chara		chara	= m_CharaCtr.GetChara(m_nNowChara);
        for( int i = 0; i < 5; i++ )
        {
            if( chara.m_Equip[i].nID == -1 )
            {
                strSet[i][1]	= string.Empty;
                m_sptMenuIcon[i]= null;
                continue;
            }
            Item	item	= m_ItemCtr.GetItem(chara.m_Equip[i].nID);
            strSet[i][1]	= item.m_strName;
            if( chara.m_Equip[i].nPlus > 0 )
            {
                strSet[i][1]	+= "+" + chara.m_Equip[i].nPlus;
            }
            if( item.m_nIcon >= 0 )
            {
                C.ASSERT( item.m_nIcon < m_IconCell.Length );
                m_sptMenuIcon[i] = m_IconCell[item.m_nIcon];
            }
            else
            {
                m_sptMenuIcon[i]= null;
            }
        }
        // On first entry m_DepthTbl[1] is reset to 0, so the list below shows weapon candidates.
        // Redraws keep the previous slot choice.
        if( bFirst )
        {
            m_DepthTbl[1]	= 0;
        }
        m_Menu[m_nDepth].SetSize( 32, new Size(18,18), new Size(5,5) );
        m_Menu[m_nDepth].ResetSystem(3);
        m_Menu[m_nDepth].SetPack( strSet, nSize );
        m_Menu[m_nDepth].SetMenu( new Point(32,140), 5, strEquip, bFirst );
        m_Menu[m_nDepth].SetIcon( m_sptMenuIcon, m_System, 0, 1 );
        m_Menu[m_nDepth].DrawMenu();
        // The candidate list is drawn unfocused, so it previews the slot's items while the cursor
        // stays on the slot list.
        MenuEquipItem(false);
        MenuTopic( 1 );
    }
    //==================================
    //  装備設定のメニューをセットする
    //==================================
    void MenuEquip()
    {
        // Plain entry point, equal to a first entry with the slot choice reset.
        MenuEquip(true);
    }
    //==========================================
    //  装備設定でカーソルの場所にあうリストを作る
    //==========================================
    void MenuEquipItem( bool bFocus )
    {
        // Lists owned items whose m_nType equals the slot in m_DepthTbl[1]. Each ITEM_UNIT is
        // copied into m_EquipItemTbl in display order so that PaintEquipState can map the cursor
        // back to a unit.
        Chara		chara		= m_CharaCtr.GetChara(m_nNowChara);
        ITEM_UNIT[]	FreeUnit	= chara.m_OwnItemTbl;
        int			nItemNum	= 0;
        // nEnhance holds the enhanced value of what is equipped in slots 0 to 3. Slot 4 stays 0,
        // because PaintEquipState compares accessories by Target and Value and no colors are
        // applied for them.
        int[]		nEnhance	= new int[5] {0, 0, 0, 0, 0 };
        // Colors for equal, better and worse candidates, picked through m_nMenuColor values 0, 1
        // and 2.
        Color[]		col	= new Color[]{new Color(255.0f/255.0f,255.0f/255.0f,255.0f/255.0f),new Color(0.4f,255.0f/255.0f,1.0f),new Color(255.0f/255.0f,0.4f,0.4f)};
        for( int i = 0; i < 4; i++ )
        {
            if( chara.m_Equip[i].nID < 0 )
            {
                continue;
            }
            Item	item	= m_ItemCtr.GetItem(chara.m_Equip[i].nID);
            nEnhance[i]	= item.EnhancedData( chara.m_Equip[i] );
        }
        for( int i = 0; i < 100; i++ )
        {
            // Every row first reads as empty (nID -1). PaintEquipState treats a cursor on such a
            // row as choosing to unequip.
            m_EquipItemTbl[i].nID	= -1;
            m_EquipItemTbl[i].nNum	= 0;
            m_EquipItemTbl[i].nPlus	= 0;
        }
        for( int i = 0; i < 100; i++ )
        {
            if( FreeUnit[i].nID == -1 )		// @ 何もアイテムが無い
            {
                continue;
            }
            Item	item	= m_ItemCtr.GetItem( FreeUnit[i].nID );
            int nType		= m_DepthTbl[1];
            if( nType != item.m_nType )
            {
                continue;
            }
            m_strMenu[nItemNum] = item.m_strName;
            m_EquipItemTbl[nItemNum]	= FreeUnit[i];
            if( item.m_nIcon >= 0 )
            {
                C.ASSERT( item.m_nIcon < m_IconCell.Length );
                m_sptMenuIcon[nItemNum]	= m_IconCell[item.m_nIcon];
            }
            else
            {
                m_sptMenuIcon[nItemNum]	= null;
            }
            if( FreeUnit[i].nNum	> 1 )
            {
                m_strMenuAdd[nItemNum] = FreeUnit[i].nNum + " ";
            }
            else
            {
                m_strMenuAdd[nItemNum] = null;
            }
            if( FreeUnit[i].nPlus > 0 )
            {
                m_nMenuMark[nItemNum]	= FreeUnit[i].nPlus;
            }
            else
            {
                m_nMenuMark[nItemNum]	= 0;
            }
            int nItemEnhance		= item.EnhancedData(FreeUnit[i]);
            // Each candidate is compared with the item now in the slot; an empty slot counts as 0.
            // Example: equipped 12, a candidate of 15 gets 1 (better) and a candidate of 10 gets 2
            // (worse).
            if( nItemEnhance == nEnhance[nType] )
            {
                m_nMenuColor[nItemNum]	= 0;
            }
            else if( nItemEnhance > nEnhance[nType] )
            {
                m_nMenuColor[nItemNum]	= 1;
            }
            else
            {
                m_nMenuColor[nItemNum]	= 2;
            }
            nItemNum++;
            // Keeps nItemNum from indexing past the 100-entry arrays.
            if( nItemNum >= 100 )
            {
                break;
            }
        }
        // The remaining rows are cleared so that entries from a previously built list do not show.
        for( int i = nItemNum; i < 100; i++ )
        {
            m_strMenu[i]	= string.Empty;
            m_sptMenuIcon[i]= null;
            m_strMenuAdd[i] = null;
            m_nMenuMark[i]	= 0;
        }
        // At least 10 cells are shown. Above 10 the count is rounded up to an even number, e.g. 13
        // items gives 14 cells, and only then is a scroll bar attached.
        int nViewNum	= 10;
        if( nItemNum > 10 )
        {
            if( nItemNum % 2 != 0 )
            {
                nViewNum	= nItemNum + 1;
            }
            else
            {
                nViewNum	= nItemNum;
            }
        }
        m_Menu[2].SetSize( 31, new Size(20,20), new Size(8,8) );
        m_Menu[2].ResetSystem(5);
        if( nViewNum > 10 )
        {
            m_Menu[2].SetScroll( m_sptScroll, m_System );
        }
        m_Menu[2].SetMultiMenu( new Point(32,415), nViewNum, m_strMenu, new Size(2,5), 225, new Size(8,8) );
        m_Menu[2].SetIcon( m_sptMenuIcon, m_System, 5 );
        m_Menu[2].SetAddItem( m_strMenuAdd, new Color(220.0f/255.0f,1.0f,1.0f) );
        m_Menu[2].SetMark( nViewNum, m_nMenuMark );
        m_Menu[2].SetActive(bFocus);
        m_Menu[2].SetFocus(bFocus);
        m_Menu[2].DrawMenu();
        // When focused, the better/worse colors are applied for every slot except the accessory
        // (4), and the stat preview and topic are drawn.
        if( bFocus )
        {
            if( m_DepthTbl[1] < 4 )
            {
                m_Menu[2].SetColor( m_nMenuColor, col );
            }
            PaintEquipState();
            MenuTopic( 2 );
        }
    }
    //=====================================
    //  装備しようとしている装備の状態を表示
    //=====================================
    void PaintEquipState()
    {
        // Previews the attack or defense the character would have with the candidate under the
        // cursor. It starts from the current AP/DP and applies a difference only while the item
        // list is active (m_nDepth 2). At other depths it shows only the current-value label.
        Chara	chara			= m_CharaCtr.GetChara(m_nNowChara);
        int		nChangeAP		= chara.GetAP();
        int		nChangeDP		= chara.GetDP();
        m_TextGUI[0].Text		= string.Empty;
        m_TextGUI[1].Text		= string.Empty;
        if( m_nDepth == 2 )
        {
            ITEM_UNIT[]	FreeUnit	= chara.m_OwnItemTbl;
            ITEM_UNIT	item		= m_EquipItemTbl[m_Menu[2].NowID];
            // itemData defaults to item 0 and is read only for rows whose nID is 0 or more.
            Item		itemData	= m_ItemCtr.GetItem(0);
            if( item.nID >= 0 )
            {
                itemData	= m_ItemCtr.GetItem(item.nID);
            }
            ITEM_UNIT	chk			= chara.m_Equip[m_DepthTbl[1]];
            // 武器、盾、頭装備、胴装備の場合
            if( m_DepthTbl[1] <= 3 )
            {
                // For slots 0 to 3, the weapon changes AP and the others change DP by the
                // difference in EnhancedData. Example: AP 40 with a 12 weapon equipped and a 15
                // candidate previews 43. Picking an empty row subtracts the equipped value.
                if( item.nID >= 0 )			// 空以外を装備しようとしている
                {
                    if( chk.nID == -1 )		// 今何も装備してない
                    {
                        if( m_DepthTbl[1] == 0 )
                        {
                            nChangeAP	+= itemData.EnhancedData(item);
                        }
                        else
                        {
                            nChangeDP	+= itemData.EnhancedData(item);
                        }
                    }
                    else
                    {
                        Item	chkData	= m_ItemCtr.GetItem(chk.nID);
                        int		nDif	= itemData.EnhancedData(item) - chkData.EnhancedData(chk);
                        if( m_DepthTbl[1] == 0 )
                        {
                            nChangeAP += nDif;
                        }
                        else
                        {
                            nChangeDP += nDif;
                        }
                    }
                }
                else		// 空を装備しようとしている
                {
                    if( chk.nID != -1 )
                    {
                        Item	chkData	= m_ItemCtr.GetItem(chk.nID);
                        if( m_DepthTbl[1] == 0 )
                        {
                            nChangeAP -= chkData.EnhancedData(chk);
                        }
                        else
                        {
                            nChangeDP -= chkData.EnhancedData(chk);
                        }
                    }
                }
            }
            // 装飾品の場合
            if( m_DepthTbl[1] == 4 )
            {
                // An accessory changes AP when its Target is 22 and DP when it is 23, by its
                // Value. The equipped accessory's effect is removed and the candidate's effect is
                // added.
                if( item.nID >= 0 )			// 空以外を装備しようとしている
                {
                    if( chk.nID == -1 )		// 今何も装備してない
                    {
                        if( itemData.Target == 22 )
                        {
                            nChangeAP	+= itemData.Value;
                        }
                        if( itemData.Target == 23 )
                        {
                            nChangeDP	+= itemData.Value;
                        }
                    }
                    else
                    {
                        Item	chkData	= m_ItemCtr.GetItem(chk.nID);
                        if( chkData.Target == 22 )
                        {
                            nChangeAP	-= chkData.Value;
                        }
                        if( chkData.Target == 23 )
                        {
                            nChangeDP	-= chkData.Value;
                        }
                        if( itemData.Target == 22 )
                        {
                            nChangeAP	+= itemData.Value;
                        }
                        if( itemData.Target == 23 )
                        {
                            nChangeDP	+= itemData.Value;
                        }
                    }
                }
                else		// 空を装備しようとしている
                {
                    if( chk.nID != -1 )
                    {
                        Item	chkData	= m_ItemCtr.GetItem(chk.nID);
                        if( chkData.Target == 22 )
                        {
                            nChangeAP	-= chkData.Value;
                        }
                        if( chkData.Target == 23 )
                        {
                            nChangeDP	-= chkData.Value;
                        }
                    }
                }
                // If the accessory swap changes neither stat, the method returns with both labels
                // already cleared at the top.
                if( nChangeAP == chara.GetAP() && nChangeDP == chara.GetDP() )
                {
                    return;
                }
            }
        }
        string		strText		= string.Empty;
        string		strText2	= string.Empty;
        // Choosing the stat: weapon shows AP, slots 1 to 3 show DP, and an accessory shows
        // whichever changed. AP is tested last, so it wins when both change.
        int			nChkType	= -1;
        if( m_DepthTbl[1] == 0 )
        {
            nChkType	= 0;
        }
        if( m_DepthTbl[1] >= 1 && m_DepthTbl[1] <= 3 )
        {
            nChkType	= 1;
        }
        if( m_DepthTbl[1] == 4 )
        {
            if( chara.GetDP() != nChangeDP )
            {
                nChkType	= 1;
            }
            if( chara.GetAP() != nChangeAP )
            {
                nChkType	= 0;
            }
        }
        if( nChkType == 0 )
        {
            strText		= "攻撃力  " + chara.GetAP() + "  →";
        }
        if( nChkType == 1 )
        {
            strText		= "防御力  " + chara.GetDP() + "  →";
        }
        // Label 0 shows the current value with an arrow in translucent white. Label 1 shows the
        // new value: cyan when higher, red when lower, translucent white when equal.
        m_styleText[0].normal.textColor	= new Color(1,1,1,0.6f);
        if( m_nDepth == 2 )
        {
            m_styleText[1].normal.textColor	= new Color(1,1,1,0.6f);
            if( nChkType == 0 )
            {
                strText2	+= nChangeAP;
                if( nChangeAP > chara.GetAP() )
                {
                    m_styleText[1].normal.textColor	= new Color(0.4f,1.0f,1.0f,0.8f);
                }
                if( nChangeAP < chara.GetAP() )
                {
                    m_styleText[1].normal.textColor	= new Color(1.0f,0.4f,0.4f,0.8f);
                }
            }
            if( nChkType == 1 )
            {
                strText2	+= nChangeDP;
                if( nChangeDP > chara.GetDP() )
                {
                    m_styleText[1].normal.textColor	= new Color(0.4f,1.0f,1.0f,0.8f);
                }
                if( nChangeDP < chara.GetDP() )
                {
                    m_styleText[1].normal.textColor	= new Color(1.0f,0.4f,0.4f,0.8f);
                }
            }
        }
        RECT	rect	= m_Menu[2].GetFrameRect();
        m_TextGUI[0].Text	= strText;
        m_TextGUI[0].SetArea( rect.left+190, rect.top+14, 25, m_styleText[0] );
        m_TextGUI[1].Text	= strText2;
        // Label 1 shifts right with the digit count of the current value: below 100, below 1000,
        // otherwise. Example: 250 places it at left + 370.
        int		nWidth	= chara.GetAP();
        if( nChkType == 1 )
        {
            nWidth	= chara.GetDP();
        }
        if( nWidth < 100 )
        {
            m_TextGUI[1].SetArea( rect.left+360, rect.top+14, 25, m_styleText[1] );
        }
        else if( nWidth < 1000 )
        {
            m_TextGUI[1].SetArea( rect.left+370, rect.top+14, 25, m_styleText[1] );
        }
        else
        {
            m_TextGUI[1].SetArea( rect.left+380, rect.top+14, 25, m_styleText[1] );
        }
    }
    //========================================
    //  経験値強化のメニュー
    //========================================
    void MenuEnhance()
    {
        // m_nEnhance decides which slots can be enhanced. 0 skips the list and goes straight to
        // the weapon. 1 lists shield, head and body, so row i is m_Equip[i+1]. 2 lists all four.
        if( m_nEnhance == 0 )
        {
            m_DepthTbl[1]	= 0;
            MenuRunEnhance();
            return;
        }
        int			nNum		= 4;
        if( m_nEnhance == 1 )
        {
            nNum	= 3;
        }
        string[]	strEquip1	= new string[nNum];
        string[]	strEquip	= new string[]{"武器","盾","頭装備","胴装備"};
        string[][]	strSet	= new string[nNum][];
        int[]	nSize	= new int[]{130, 220};
        for( int i = 0; i < nNum; i++ )
        {
            strSet[i]	= new string[2];
            if( m_nEnhance == 1 )
            {
                strEquip1[i]	= strEquip[i+1];
                strSet[i][0]= strEquip1[i];
            }
            else
            {
                strEquip1[i]	= strEquip[i];
                strSet[i][0]	= strEquip1[i];
            }
        }
        Chara		chara	= m_CharaCtr.GetChara(m_nNowChara);
        for( int i = 0; i < nNum; i++ )
        {
            int		n		= i;
            if( m_nEnhance == 1 )
            {
                n			= i+1;
            }
            if( chara.m_Equip[n].nID == -1 )
            {
                strSet[i][1]	= string.Empty;
                m_sptMenuIcon[i]= null;
                continue;
            }
            Item	item	= m_ItemCtr.GetItem(chara.m_Equip[n].nID);
            strSet[i][1]	= item.m_strName;
            if( chara.m_Equip[n].nPlus > 0 )
            {
                strSet[i][1]	+= "+" + chara.m_Equip[n].nPlus;
            }
            if( item.m_nIcon >= 0 )
            {
                C.ASSERT( item.m_nIcon < m_IconCell.Length );
                m_sptMenuIcon[i] = m_IconCell[item.m_nIcon];
            }
            else
            {
                m_sptMenuIcon[i]= null;
            }
        }
        // The row layout follows MenuEquip. nView shifts both the list and the check box down by
        // 20.
        m_Menu[m_nDepth].SetSize( 32, new Size(18,18), new Size(5,5) );
        m_Menu[m_nDepth].ResetSystem(12);
        m_Menu[m_nDepth].SetPack( strSet, nSize );
        int nView	= 20;
        m_Menu[m_nDepth].SetMenu( new Point(82,120+nView), nNum, strEquip1 );
        m_Menu[m_nDepth].SetIcon( m_sptMenuIcon, m_System, 0, 1 );
        m_Menu[m_nDepth].DrawMenu();
        string[]	strCheck	= new string[]{"強化する装備を選んでください",string.Empty};
        // Item 502, or 501 for the three-slot list, supplies the check box's name and icon. The
        // box moves up 32 when there is one row fewer.
        int			nID			= 502;
        int			nTop		= 330;
        if( m_nEnhance == 1 )
        {
            nID		= 501;
            nTop	-= 32;
        }
        Item		itemCheck	= m_ItemCtr.GetItem(nID);
        strCheck[1]	= itemCheck.m_strName;
        DrawEnhanceCheck( strCheck, itemCheck, nTop+nView );
        MenuTopic( 1 );
    }
    //========================================
    //  経験値強化（選ばれた装備を）
    //========================================
    void MenuRunEnhance()
    {
        // The plain call is the first draw, which resolves the slot and rate and starts selection.
        MenuRunEnhance(false);
    }
    //========================================
    //  経験値強化の実行画面（bRun は「はい」の後の描き直し）
    //========================================
    void MenuRunEnhance( bool bRun )
    {
        // Draws the enhancement confirmation for the selected slot. Without bRun it first resolves
        // the slot and success rate and may stop with an error. With bRun it only redraws, using
        // the m_nSelEquip and m_nEnhancePer already set.
        Chara		chara		= m_CharaCtr.GetChara(m_nNowChara);
        if( !bRun )
        {
            C.ASSERT( m_nEnhance >= 0 && m_nEnhance <= 2 );
            // Row index becomes equipment index. With m_nEnhance 1 the list starts at the shield,
            // so row 0 is slot 1.
            m_nSelEquip		= m_DepthTbl[1];
            if( m_nEnhance == 1 )
            {
                m_nSelEquip	++;
            }
            C.ASSERT( m_nSelEquip >= 0 && m_nSelEquip < 4 );
            int			nPlus		= chara.m_Equip[m_nSelEquip].nPlus;
            string		strError	= null;
            m_bMeldEquip	= false;
            m_nEnhancePer	= 100;
            // An empty slot is refused before any rate is worked out.
            if( chara.m_Equip[m_nSelEquip].nID == -1 )
            {
                strError	= "  そこには何も装備していない。";
            }
            else if( nPlus >= MAX_NORMAL_PLUS )
            {
                // At MAX_NORMAL_PLUS and above, enhancing works only while m_CharaCtr.m_bMeld is
                // set. The rate drops 10 points per level beyond it, with a floor of 10. Examples:
                // +5 gives 90%, +7 gives 70%, and +13 or higher gives 10%.
                if( m_CharaCtr.m_bMeld )
                {
                    m_bMeldEquip	= true;
                    m_nEnhancePer	= 100 - (nPlus + 1 - MAX_NORMAL_PLUS) * 10;
                    if( m_nEnhancePer < 10 )
                    {
                        m_nEnhancePer	= 10;
                    }
                }
                else
                {
                    strError	= "  これ以上は強化できない。";
                }
            }
            // Left alone when bRun: ExecMenuClip clears it after the meld warning.
            m_bMeldSave		= m_bMeldEquip;
            // On an error the message is shown with m_nMenuData 2, and no yes/no box is drawn.
            if( strError != null )
            {
                m_bMenuClip		= true;
                m_bEraseText	= true;
                m_nMenuData		= 2;
                DrawText( strError );
                return;
            }
        }
        C.ASSERT( m_nSelEquip >= 0 );
        ITEM_UNIT	equip	= chara.m_Equip[m_nSelEquip];
        Item		item	= m_ItemCtr.GetItem(equip.nID);
        // The question text changes for a meld enhancement, and the name gets "+n" when the item
        // is already enhanced.
        string[]	strCheck	= new string[]{"この装備を強化しますか？",item.m_strName};
        if( m_bMeldEquip )
        {
            strCheck[0]	= "禁断の強化を行いますか？";
        }
        if( equip.nPlus > 0 )
        {
            strCheck[1]	+= "+" + equip.nPlus;
        }
        // Higher than in MenuEnhance, so EnhanceResult's images at y 415 cover the yes/no.
        DrawEnhanceCheck( strCheck, item, 220 );
        RECT	rect	= m_CheckMenu.GetFrameRect();
        m_styleText[4].normal.textColor	= Color.white;
        // The labels under the box show the plus step, e.g. "+5  →  +6", and the success rate,
        // both placed just below the check box frame.
        m_TextGUI[3].Text	= "+" + equip.nPlus + "  →  +" + (equip.nPlus+1);
        m_TextGUI[3].SetArea( rect.left+30, rect.bottom+4, 25, m_styleText[4] );
        m_TextGUI[4].Text	= "成功率  " + m_nEnhancePer + "%";
        m_TextGUI[4].SetArea( rect.left+220, rect.bottom+4, 25, m_styleText[4] );
        m_nLabelNum	= 2;
        m_bEnhance	= true;
        // Selection starts only on the first draw. A bRun redraw leaves the selection state as it
        // is.
        if( !bRun )
        {
            StartMenuSelect();
        }
    }
    //========================================
    //  強化の確認ボックス（白の質問と水色のアイテム名、アイコン付き）
    //========================================
    void DrawEnhanceCheck( string[] strCheck, Item itemCheck, int nTop )
    {
        // Two-row box: row 0 is the question in white, and row 1 is the item name in cyan with the
        // item's icon. The box spans x 80 to 470 and is 75 tall from nTop. m_System[5] and
        // m_System[6] serve as its system objects.
        string[][]	strPack		= new string[2][];
        Color[][]	colPack		= new Color[2][];
        for( int i = 0; i < 2; i++ )
        {
            strPack[i]	= new string[1];
            colPack[i]	= new Color[1];
            strPack[i][0]	= strCheck[i];
        }
        Sprite[] anIcon	= new Sprite[2];
        anIcon[0]	= null;
        if( itemCheck.m_nIcon >= 0 )
        {
            C.ASSERT( itemCheck.m_nIcon < m_IconCell.Length );
            anIcon[1]	= m_IconCell[itemCheck.m_nIcon];
        }
        else
        {
            anIcon[1]	= null;
        }
        GameObject[]	objSys	= new GameObject[2];
        for( int i = 0; i < 2; i++ )
        {
            objSys[i]		= m_System[5+i];
        }
        colPack[0][0]	= Color.white;
        colPack[1][0]	= new Color( 0.5019608f, 1.0f, 1.0f );
        int[]	anSize	= new int[]{355};
        int[]	nSel	= new int[]{2};
        m_CheckMenu.SetSize( 32, new Size(20,20), new Size(8,8) );
        m_CheckMenu.SetSystem(false);
        m_CheckMenu.SetPack( strPack, anSize, colPack, nSel );
        m_CheckMenu.SetMenu( new RECT(80,nTop,470,nTop+75), 2, strCheck );
        m_CheckMenu.SetIcon( anIcon, objSys );
        m_CheckMenu.SetFocus(false);
        m_CheckMenu.DrawMenu();
    }
    //=================================
    //  経験値強化画面から経験値強化に戻る
    //=================================
    void EraseRunEnhance()
    {
        // Returns from the enhancement screen to the item list. It ends selection, hides
        // m_System[0..5] and resets their alpha, clears the number sprite and enhancement flags,
        // and sets m_nEnhance to -1. m_nDepth is set to 1 before MenuItem runs, because MenuItem
        // draws into m_Menu[m_nDepth]; the cursor is then put back on m_nSelItem.
        EndMenuSelect();
        for( int i = 0; i <= 5; i++ )
        {
            m_System[i].GetComponent<SpriteRenderer>().enabled	= false;
            C.SetAlpha( m_System[i], 1.0f );
        }
        m_NumSPT[0].EraseNum();
        m_bEnhance		= false;
        m_bMeldEquip	= false;
        m_nEnhance		= -1;
        m_State			= STATE.MENU;
        m_DepthTbl[0]	= 0;
        m_nDepth		= 1;
        m_Menu[m_nDepth].SetActive( true );
        m_Menu[m_nDepth].TextColor	= Color.white;
        m_Menu[m_nDepth].AddItemColor	= new Color( 192.0f/255.0f, 1.0f, 1.0f );
        m_Menu[m_nDepth].ResetHide();
        MenuItem();
        m_Menu[m_nDepth].Now	= m_nSelItem;
        m_Menu[m_nDepth].DrawRect();
    }
    //=====================================
    //  現在ワープ出来る場所たちを表示する
    //=====================================
    void MenuWarp()
    {
        // Lists unlocked warp points in the order given by GetRealWarpID over 30 indices.
        // m_WarpTbl maps each shown row to its real ID for SelectMenu2, and m_nWarpNum bounds that
        // lookup.
        int		nCnt	= 0;
        string[]	strName	= new string[30];
        // Only the first 7 names are blanked, matching the 7 rows passed to SetMenu.
        for( int i = 0; i < 7; i++ )
        {
            strName[i]	= string.Empty;
        }
        for( int i = 0; i < 30; i++ )
        {
            int		nID	= m_WarpCtr.GetRealWarpID(i);
            if( !m_CharaCtr.m_bWarp[nID] )
            {
                continue;
            }
            Warp	warp	= m_WarpCtr.GetRealWarp(nID);
            m_WarpTbl[nCnt]	= nID;
            strName[nCnt]	= warp.strName + " ";
            nCnt++;
        }
        m_nWarpNum	= nCnt;
        m_Menu[m_nDepth].SetSize( 38, new Size(18,18), new Size(5,5) );
        m_Menu[m_nDepth].ResetSystem(15);
        m_Menu[m_nDepth].SetMenu( new Point(270,150), 7, strName );
        m_Menu[m_nDepth].DrawMenu();
    }
    //=================================
    //  ワープのメニュー画面を抜ける
    //=================================
    void EraseWarp()
    {
        // Same return to the item list as EraseRunEnhance, without the enhancement cleanup.
        m_State				= STATE.MENU;
        m_DepthTbl[0]		= 0;
        m_nDepth			= 1;
        m_Menu[m_nDepth].SetActive( true );
        m_Menu[m_nDepth].TextColor	= Color.white;
        m_Menu[m_nDepth].AddItemColor	= new Color( 192.0f/255.0f, 1.0f, 1.0f );
        m_Menu[m_nDepth].ResetHide();
        MenuItem();
        m_Menu[m_nDepth].Now	= m_nSelItem;
        m_Menu[m_nDepth].DrawRect();
    }
    //=========================================
    //  完全保存で未開封した宝箱を調べて表示する
    //=========================================
    void CheckTreasure()
    {
        // Scans the event on every map cell and keeps treasure events whose chest is still closed.
        // IDs -1 and -2 are skipped, -3 shows m_nData as gold, and any other ID shows the item's
        // name. Entries are packed three per page into m_strLeftPage.
        int		nPage		= 0;
        int		nRow		= 0;
        int		nTreasure	= 0;
        string	strPage		= "「";
        float	fStart	= Time.realtimeSinceStartup;
        bool	bFull	= false;
        // bFull ends the outer loop, and the inner break ends the row scan.
        for( int j = 0; j < m_sizeMap.cy && !bFull; j++ )
        {
            for( int i = 0; i < m_sizeMap.cx; i++ )
            {
                int	nNumber	= m_EventCtr.GetNumber(i,j);
                if( nNumber == -1 )
                {
                    continue;
                }

                // Event Read
                EventRoot	evRoot	= m_EventCtr.GetEventRoot(nNumber);
                C.ASSERT( evRoot != null );
                Event	evSelf	= GetRealEvent(evRoot);
                if( evSelf == null )
                {
                    continue;
                }

                if( evSelf.Type != Event.TYPE.TREASURE )
                {
                    continue;
                }

                Treasure	treasure	= m_TreasureCtr.GetTreasure(evSelf.TypeData);
                C.ASSERT( treasure != null );

                if( !treasure.m_bClose )
                {
                    continue;
                }
                if( treasure.m_nID == -1 )
                {
                    continue;
                }
                if( treasure.m_nID == -2 )
                {
                    continue;
                }
                string	strTreasure;
                if( treasure.m_nID == -3 )
                {
                    strTreasure	= C.sprintf( "%dＧ", treasure.m_nData );
                }
                else
                {
                    Item	treItem	= m_ItemCtr.GetItem(treasure.m_nID);
                    strTreasure	= treItem.m_strName;
                }
                nTreasure++;
                // The first row of a page follows the opening bracket; later rows are preceded by
                // "……\n  ".
                if( nRow < 3 )
                {
                    if( nRow == 0 )
                    {
                        strPage		+= strTreasure;
                    }
                    else
                    {
                        strPage		+= "……\n  " + strTreasure;
                    }
                    nRow++;
                    continue;
                }
                // A fourth entry closes the page and starts the next one with this entry as row 1.
                // If the next page would reach MAX_LEFT_PAGE, scanning stops and the open page is
                // closed after the loops. Example: 5 chests give pages of 3 and 2, with
                // m_nLeftPageNum 2.
                if( nPage + 1 >= MAX_LEFT_PAGE )
                {
                    bFull	= true;
                    break;
                }
                strPage		+= "……」";
                m_strLeftPage[nPage]	= strPage;

                nPage++;
                nRow	= 1;
                strPage	= "「" + strTreasure;
            }
        }
        m_strLeftPage[nPage]	= strPage + "……」";
        m_nLeftPageNum			= nPage+1;
        // With no chest found, a single completion page replaces the result.
        if( nTreasure == 0 )
        {
            m_nLeftPageNum		= 1;
            m_strLeftPage[0]	= "「なし！\n  COMPLETE！」";
        }
        m_nNowLeftPage			= 0;
        // Logs how long the scan took, measured in real time since startup.
        Debug.Log( "(T) " + (Time.realtimeSinceStartup - fStart) );

        EraseAllMenu();
        EraseMenuTopic();
        m_bMenuClip		= true;
        m_bEraseText	= true;
        m_nMenuData		= 0;
        // Uses up the selected item, then sets m_DepthTbl[0] to 13, a top-level value that no
        // branch of SelectMenu2 or SelectMenu3 handles. m_nNowLeftPage was reset so reading starts
        // at the first page.
        MinusOwnItem( m_nSelItem );
        m_DepthTbl[0]	= 13;	// Speical
        DrawText("「ヒソヒソ……。\n  ここに残ってる宝箱の中身はね……。」");
    }
    //===========================================
    //  ステータスのセット（ページ等を指定して）
    //===========================================
    void MenuStatus( int nPage, bool bFirst )
    {
        // Records the page. Pages 0 to 2 call their helpers, and only page 0 receives bFirst. Any
        // other value just sets m_nStatusPage.
        m_nStatusPage	= nPage;
        if( nPage == 0 )
        {
            HelpMenuStatus(bFirst);
        }
        if( nPage == 1 )
        {
            HelpMenuStatus2();
        }
        if( nPage == 2 )
        {
            HelpMenuStatus3();
        }
    }
    //===========================================
    //  ステータスのセット（ページ等を指定して）
    //===========================================
    void MenuStatus(int nPage)
    {
        // The default is a first draw, bFirst true.
        MenuStatus(nPage,true);
    }
}
