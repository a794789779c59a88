/*
 * Builds the status, settings and store menus by filling a frame from m_Menu[m_nDepth] with
 * sprites from the shared m_System pool, number sprites in m_NumSPT and text labels in m_TextGUI.
 * The status screen has three tabs: HelpMenuStatus draws the tab headers and the first tab.
 * HelpMenuStatus2 and HelpMenuStatus3 hide that tab's pool slots and numbers, then list entries as
 * name and comment label pairs. MenuSystem lays out the settings rows once, records their
 * rectangles in m_rcSysFocus and m_rcSysWorld, and on later calls only swaps step markers and
 * moves the focus frame. The Erase methods hide the slots each screen used and reset their scale
 * and alpha to 1.
 */
using UnityEngine;

public partial class Rpg : Map
{
	/// <summary>
	/// Draws the first status tab: level, HP and TP bars with numbers, four stat rows, money, and
	/// experience to next level. Sets m_bStatus, which EraseMenuStatus clears.
	/// </summary>
	private void HelpMenuStatus( bool bFirst ){
		m_bStatus = true;
		Chara chara = m_CharaCtr.GetChara( 0 );
		Vector2 v, v2;

		RECT rcRect = new RECT( 65, 145, 475, 650 );
		m_Menu[m_nDepth].ResetSystem( 0 );
		m_Menu[m_nDepth].SetMenu( rcRect, 0, null );
		m_Menu[m_nDepth].SetFocus( false );
		m_Menu[m_nDepth].DrawMenu(  );

		// Tab widths are accumulated before each tab is placed, so with the frame left at 65 the
		// tabs span 65–210, 210–320 and 320–420.
		int[] anWidth = { 0, 145, 110, 100 };
		int	i;
		int nWidth = 0;
		RECT	rcTop = new RECT();
		RECT rcRect1 = m_Menu[m_nDepth].GetFrameGap(  );
		for( i = 0; i < 3; i++ ){
			nWidth += anWidth[ i ];
			rcTop.left = rcRect.left + nWidth;
			// Each tab is 45 high and its bottom sits 15 below the frame top minus the frame gap,
			// so it overlaps the frame's upper edge.
			rcTop.bottom = rcRect.top - rcRect1.top + 15;
			rcTop.right = rcTop.left + anWidth[ i+1 ];
			rcTop.top = rcTop.bottom - 45;
			m_rcTab[ i ] = C.DeviceRect( rcTop );
			v2 = C.ConvertWorldPos( rcTop.left, rcTop.bottom );
			// Tabs use pool slots 17–19 with sorting orders 15, 14 and 13, so earlier tabs draw
			// over later ones. The active tab is marked with alpha 0.8 and the others with 0.4;
			// HelpMenuStatus2 and HelpMenuStatus3 move that marking.
			C.SetObject( m_System[17+i], m_sptTab[i], v2.x, v2.y, 15-i, true );
			if( i == 0 ){
				C.SetAlpha( m_System[17+i], 0.8f );
			} else {
				C.SetAlpha( m_System[17+i], 0.4f );
			}
		}

		v = C.ConvertWorldPos( rcRect.left+30, rcRect.top+20 );
	
		C.SetObject( m_System[0], m_sptSystem[12], v.x, v.y, 13, true );
		m_NumSPT[0].Ready( m_sptNum[ 2 ] );
		m_NumSPT[0].SetNum( chara.m_nLV, new Point( rcRect.left+30+80, rcRect.top+20 ), new Size( 24, 36 ) );

		int		nWid = 250, nHei = 14;
		RECT ad, bd;
		// ad and bd are 250×14 bar rectangles for HP and TP, 50 apart. Each bar has a background
		// sprite at order 13 and a fill sprite at order 14 on the same corner, and only the fill
		// is scaled.
		ad = new RECT( rcRect.left+30, rcRect.top+105, rcRect.left+30+nWid, rcRect.top+105+nHei );
		bd = new RECT( rcRect.left+30, rcRect.top+155, rcRect.left+30+nWid, rcRect.top+155+nHei );
		v = C.ConvertWorldPos( ad.left, ad.top );
		C.SetObject( m_System[1], m_sptSystem[18], v.x, v.y, 13, true );

		v2 = C.ConvertWorldPos( ad.left, ad.top );
		C.SetObject( m_System[2], m_sptSystem[16], v2.x, v2.y, 14, true );
		// The cast keeps the ratio fractional: HP 30 of MaxHP 120 scales the fill to 0.25 of its
		// width.
		float	fMagx = (float)chara.m_nHP/chara.MaxHP();
			C.SetScale( m_System[2], new Vector2( fMagx, 1.0f ) );

	
		v = C.ConvertWorldPos( bd.left, bd.top );
		C.SetObject( m_System[3], m_sptSystem[18], v.x, v.y, 13, true );

		v2 = C.ConvertWorldPos( bd.left, bd.top );
		C.SetObject( m_System[4], m_sptSystem[17], v2.x, v2.y, 14, true );
		// TP is capped at 100 for the bar only, so TP 130 fills the bar fully while the label
		// below still reads 130.
		int	tp = chara.m_nTP;
		if( tp > 100 ){
			tp = 100;
		}
		fMagx = tp/100.0f;
		C.SetScale( m_System[4], new Vector2( fMagx, 1.0f ) );

		v = C.ConvertWorldPos( ad.left+3, ad.top-18-3 );
		C.SetObject( m_System[5], m_sptSystem[4], v.x, v.y, 15, true );
		v = C.ConvertWorldPos( bd.left+3, bd.top-18-3 );
		C.SetObject( m_System[6], m_sptSystem[5], v.x, v.y, 15, true );

		Point pos, pos2;

		pos = new Point( ad.right-2, ad.top-18 );
		pos2 = new Point( bd.right-2, bd.top-18 );
		m_NumSPT[1].Ready( m_sptNum[0] );
		m_NumSPT[1].SetNumRight( chara.MaxHP(), pos, new Size( 18, 26) );
		m_NumSPT[2].Ready( m_sptNum[0] );
		// The TP maximum label is the fixed value 100, not a character field.
		m_NumSPT[2].SetNumRight( 100, pos2, new Size( 18, 26) );

		// The separator sprite sits 89 px left of the right-aligned maximum, and the current
		// values end 91 px left of it, giving a "current / max" layout.
		v = C.ConvertWorldPos( pos.x-89, pos.y );
		C.SetObject( m_System[7], m_sptSystem[13], v.x, v.y, 15, true );
		v = C.ConvertWorldPos( pos2.x-89, pos2.y );
		C.SetObject( m_System[8], m_sptSystem[13], v.x, v.y, 15, true );

		pos = new Point( ad.right-2-90, ad.top-18 );
		pos2 = new Point( bd.right-2-90, bd.top-18 );

		m_NumSPT[3].Ready( m_sptNum[0] );
		m_NumSPT[3].SetNumRight( chara.m_nHP, new Point( pos.x-1, pos.y ), new Size( 18, 26) );
		m_NumSPT[4].Ready( m_sptNum[0] );
		m_NumSPT[4].SetNumRight( chara.m_nTP, new Point( pos2.x-1, pos2.y ), new Size( 18, 26) );

		pos = new Point( rcRect.left+30, rcRect.top+205 );

		// Each stat row shows the total from the Get method, the base field, and their difference,
		// as "total ( base + difference )".
		int[]	anNum = { chara.GetAP(), chara.GetDP(), chara.GetRDP(), chara.GetSPD() };
		int[]	anVal = { chara.m_nSTR, chara.m_nTGH, chara.m_nRES, chara.m_nSPD };
		int[]	anItem = { chara.GetAP()-chara.m_nSTR, chara.GetDP()-chara.m_nTGH,
		chara.GetRDP()-chara.m_nRES, chara.GetSPD()-chara.m_nSPD };
		int nSmooth = 0;
		int nSmoothItem = 0;
		int nItem = 0;
		int nItemItem = 0;
		// nSmooth and nSmoothItem become 2 if any row's value is at least 1000, otherwise 1 if any
		// is at least 100. The else-if keeps a 2 from being lowered. Base 150 in any row shifts
		// every row's base column and everything after it right by 16 px; a difference of 1200
		// adds another 32 px to the difference column.
		for( i = 0; i < 4; i++ ){
			if( anVal[i] >= 1000 ){
				nSmooth = 2;
			} else if( nSmooth == 0 && anVal[i] >= 100 ){
				nSmooth = 1;
			}
			if( anItem[i] >= 1000 ){
				nSmoothItem = 2;
			} else if( nSmoothItem == 0 && anItem[i] >= 100 ){
				nSmoothItem = 1;
			}
		}
		int		nAttWid = 28;
		for( i = 0; i < 4; i++ ){
			v = C.ConvertWorldPos( pos.x, pos.y-3 );
			C.SetObject( m_System[9+i], m_sptSystem[6+i], v.x, v.y, 13, true );

			pos2 = new Point( 260, pos.y-1 );
			// Each row uses six labels at i*6 to i*6+5, so the four rows fill labels 0–23. Labels
			// 24 and 25 are left for money and next experience.
			m_TextGUI[ i*6 ].Text = string.Empty + anNum[i];
			m_TextGUI[ i*6 ].SetAreaRight( pos2.x, pos2.y, nAttWid, m_styleText[0] );
			m_TextGUI[ i*6+1 ].Text = "(";
			m_TextGUI[ i*6+1 ].SetArea( pos2.x+15, pos2.y-3, nAttWid, m_styleText[0] );

			nItem = nSmooth*16;
			m_TextGUI[ i*6+2 ].Text = string.Empty + anVal[i];
			m_TextGUI[ i*6+2 ].SetAreaRight( pos2.x+63+nItem, pos2.y, nAttWid, m_styleText[0] );
			m_TextGUI[ i*6+3 ].Text = "+";
			m_TextGUI[ i*6+3 ].SetArea( pos2.x+63+8+nItem, pos2.y-1, nAttWid, m_styleText[0] );

			nItemItem = nSmoothItem*16;
			m_TextGUI[ i*6+4 ].Text = string.Empty + anItem[i];
			m_TextGUI[ i*6+4 ].SetAreaRight( pos2.x+125+nItem+nItemItem, pos2.y, nAttWid, m_styleText[0] );
			m_TextGUI[ i*6+5 ].Text = ")";
			m_TextGUI[ i*6+5 ].SetArea( pos2.x+125+5+nItem+nItemItem, pos2.y-3, nAttWid, m_styleText[0] );

			// Stat rows start at frame top + 205 and are spaced 42 px apart.
			pos.y += 42;
		}

		int	nMoney = m_CharaCtr.GetMoney(  );
		int	nNext = 0;
		// At level 99, nNext stays 0. Below it, the next level's required total from
		// m_Ability[LV+1] minus current experience is shown.
		if( chara.m_nLV < 99 ){
			nNext = chara.m_Ability[chara.m_nLV+1].nExp - chara.m_nExp;
			// From level 42 on, the remaining experience is shown multiplied by 10; for example
			// 350 left is shown as 3500.
			if( chara.m_nLV >= 42 ){
				nNext *= 10;
			}
		}
		int	nKeta, nKeta2;
		int	nWk = nMoney;
		for( nKeta = 1; nKeta <= 10; nKeta++ ){
			nWk /= 10;
			if( nWk == 0 ){
				break;
			}
		}
		nWk = nNext;
		for( nKeta2 = 1; nKeta2 <= 10; nKeta2++ ){
			nWk /= 10;
			if( nWk == 0 ){
				break;
			}
		}
		// Money sits at frame top + 395 and next experience 45 px lower. Both are right-aligned at
		// x + 280, with a unit sprite 8 px beyond.
		pos.y = rcRect.top+395;
		v = C.ConvertWorldPos( pos.x, pos.y );
		C.SetObject( m_System[13], m_sptSystem[11], v.x, v.y, 13, true );

		m_TextGUI[ 24 ].Text = string.Empty + nMoney;
		m_TextGUI[ 24 ].SetAreaRight( pos.x+280+0, pos.y+1, nAttWid, m_styleText[0] );
		v = C.ConvertWorldPos( pos.x+280+8, pos.y+1+1 );
		C.SetObject( m_System[14], m_sptSystem[14], v.x, v.y, 13, true );

		pos.y += 45;
		v = C.ConvertWorldPos( pos.x, pos.y );
		C.SetObject( m_System[15], m_sptSystem[10], v.x, v.y, 13, true );
		m_TextGUI[ 25 ].Text = string.Empty + nNext;
		m_TextGUI[ 25 ].SetAreaRight( pos.x+280, pos.y+1, nAttWid, m_styleText[0] );

		v = C.ConvertWorldPos( pos.x+280+8, pos.y+4 );
		C.SetObject( m_System[16], m_sptSystem[15], v.x, v.y, 13, true );

		// m_nLabelNum records how many m_TextGUI labels this screen set. The list tabs set it to
		// twice their entry count.
		m_nLabelNum = LABEL_NUM;
		// The five number sprites are raised to 15 so they draw above the frame.
		for( i = 0; i < 5; i++ ){
			m_NumSPT[i].SetOrder( 15 );
		}
	}

	/// <summary>
	/// Switches to the second tab. It hides pool slots 0–16 and the five number sprites from the
	/// first tab, keeps the tab slots, and brings tab 1 to order 15 and alpha 0.8.
	/// </summary>
	private void HelpMenuStatus2(  ){
		int	i;
	
		for( i = 0; i <= 16; i++ ){
			m_System[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		for( i = 0; i < 5; i++ ){
			m_NumSPT[i].EraseNum(  );
		}
		for( i = 0; i < 3; i++ ){
			if( i == 1 ){
				m_System[17+i].GetComponent<SpriteRenderer>().sortingOrder = 15;
				C.SetAlpha( m_System[17+i], 0.8f );
			} else {
				m_System[17+i].GetComponent<SpriteRenderer>().sortingOrder = 14;
				C.SetAlpha( m_System[17+i], 0.4f );
			}
		}

		Chara	chara = m_CharaCtr.GetChara( 0 );
		RECT		rc;
		rc = m_Menu[m_nDepth].GetRect(  );
		Point			pos;
		pos = new Point( rc.left + 10, rc.top + 10 );
		Skill	skill;
		int		nSkill;
		int		nCnt = 0;
		// Style 0 is reset to white for names and style 1 set to a light tint for comments,
		// because both styles are shared with other screens.
		m_styleText[0].normal.textColor = Color.white;
		m_styleText[1].normal.textColor = new Color( 247/255.0f, 213/255.0f, 193/255.0f );
		// Walks levels 1 through the current level. A -1 entry or an empty skill name is skipped
		// without consuming a slot, so listed entries stay contiguous.
		for( i = 1; i <= chara.m_nLV; i++ ){
			nSkill = chara.m_nSkillLV[i];
			if( nSkill == -1 ){
				continue;
			}
			C.ASSERT( nSkill >= 0 && nSkill < SkillCtr.MAX_SKILL );
			skill = m_SkillCtr.GetSkill( nSkill );
			if( skill.m_strName.Length <= 0 ){
				continue;
			}
			m_TextGUI[ nCnt*2 ].Text = skill.m_strName;
			// Entry n uses labels 2n (name, size 26) and 2n+1 (comment, size 18, 30 px lower).
			// Entries are 62 px apart, so the third listed name is at frame top + 10 + 124.
			m_TextGUI[ nCnt*2 ].SetArea( pos.x, pos.y+62*nCnt, 26, m_styleText[0] );
			m_TextGUI[ nCnt*2+1 ].Text = skill.m_strComment;
			m_TextGUI[ nCnt*2+1 ].SetArea( pos.x, pos.y+62*nCnt+30, 18, m_styleText[1] );
			nCnt++;
		}
		m_nLabelNum = nCnt * 2;
	}

	/// <summary>
	/// Switches to the third tab and lists entries from m_nCharaticLV in the same two-label layout
	/// as HelpMenuStatus2. Tab 2 and tab 0 both end at order 15, with only tab 2 at alpha 0.8.
	/// </summary>
	private void HelpMenuStatus3(  ){
		int	i;
	
		for( i = 0; i <= 16; i++ ){
			m_System[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		for( i = 0; i < 5; i++ ){
			m_NumSPT[i].EraseNum(  );
		}

		for( i = 0; i < 3; i++ ){
			if( i == 2 ){
				m_System[17+i].GetComponent<SpriteRenderer>().sortingOrder = 15;
				C.SetAlpha( m_System[17+i], 0.8f );
			} else {
				m_System[17+i].GetComponent<SpriteRenderer>().sortingOrder = 15-i;
				C.SetAlpha( m_System[17+i], 0.4f );
			}
		}
		Chara	chara = m_CharaCtr.GetChara( 0 );
		RECT rc;
		rc = m_Menu[m_nDepth].GetRect(  );
		Point pos;

		pos = new Point( rc.left + 10, rc.top + 10 );
		Charatic	charatic;
		int		nCharatic;
		int		nCnt = 0;
		m_styleText[0].normal.textColor = Color.white;
		m_styleText[1].normal.textColor = new Color( 247/255.0f, 213/255.0f, 193/255.0f );
		for( i = 1; i <= chara.m_nLV; i++ ){
			nCharatic = chara.m_nCharaticLV[i];
			if( nCharatic == -1 ){
				continue;
			}
			C.ASSERT( nCharatic >= 0 && nCharatic < CharaticCtr.MAX_CHARATIC );
			charatic = m_CharaticCtr.GetCharatic( nCharatic );
			if( charatic.m_strName.Length <= 0 ){
				continue;
			}
			// Entries whose name contains "対応力" are listed only when m_CharaCtr.m_bCounter is set.
			// Entries with m_nTarget 37 are listed only when m_bRapid is set.
			if( !m_CharaCtr.m_bCounter && charatic.m_strName.IndexOf( "対応力" ) >= 0 ){
				continue;
			}
			if( !m_CharaCtr.m_bRapid && charatic.m_nTarget == 37 ){
				continue;
			}
			m_TextGUI[ nCnt*2 ].Text = charatic.m_strName;
			m_TextGUI[ nCnt*2 ].SetArea( pos.x, pos.y+62*nCnt, 26, m_styleText[0] );
			m_TextGUI[ nCnt*2+1 ].Text = charatic.m_strComment;
			m_TextGUI[ nCnt*2+1 ].SetArea( pos.x, pos.y+62*nCnt+30, 18, m_styleText[1] );
			nCnt++;
		}
		m_nLabelNum = nCnt * 2;
	}

	/// <summary>
	/// Hides pool slots 0–19, covering status content and the three tabs, and restores scale and
	/// alpha to 1 so the next screen reusing them starts from defaults. It then erases the number
	/// sprites and the frame.
	/// </summary>
	private void EraseMenuStatus(  ){
		int		i;

		m_bStatus = false;
		Vector2 v = new Vector2( 1.0f, 1.0f );
		for( i = 0; i <= 19; i++ ){
			m_System[i].GetComponent<SpriteRenderer>().enabled = false;
			C.SetScale( m_System[i], v );
			C.SetAlpha( m_System[i], 1.0f );
		}
		for( i = 0; i < 5; i++ ){
			m_NumSPT[i].EraseNum(  );
		}
		m_Menu[m_nDepth].EraseMenu(  );
	}
	/// <summary>
	/// Settings screen with four focus rows: play mode, smooth steps, sound steps and target. With
	/// bFirst the whole layout is built and Now is set to nFocusPos. Otherwise it plays se015 and
	/// re-points the smooth and sound step sprites to current values. Both paths end by placing the
	/// focus frame in slot 29.
	/// </summary>
	private void MenuSystem( bool bFirst, int nFocusPos ){
		Vector2[] v = new Vector2[5];
		Vector2 v3;

		int		nCntIcon = 29;
		int		i;

		m_bGameEnd = false;
		if( bFirst ){
			RECT rcRect = new RECT( 65, 140, 475, 576 );
			string[] astr = new string[] { "", "", "", "", "" };
			m_Menu[m_nDepth].ResetSystem( 4 );
			m_Menu[m_nDepth].SetMenu( rcRect, 4, astr );
			bool[]	abDisable = new bool[4];
			for( i = 0; i < 4; i++ ){
				abDisable[i] = true;
			}
			m_Menu[m_nDepth].SetDisable( 4, abDisable );
			m_Menu[m_nDepth].SetFocus( false );
			// The focus index must be set before the layout because the focus frame below reads
			// m_Menu[m_nDepth].Now.
			m_Menu[m_nDepth].Now = nFocusPos;
			m_Menu[m_nDepth].DrawMenu(  );

			Point		pos = new Point( rcRect.left+20, rcRect.top+15 );


			v[0] = C.ConvertWorldPos( pos.x+75, pos.y-5 );
			C.SetObject( m_System[0], m_sptSystem[28], v[0].x, v[0].y, 13, true );
			C.SetAlpha( m_System[0], 0.6f );
			pos.y += 45;
			int		nPlayMode;
			nPlayMode = m_CharaCtr.m_nPlayMode;
			v[0] = C.ConvertWorldPos( pos.x+66, pos.y );
			C.SetObject( m_System[1], m_sptSystem[33], v[0].x, v[0].y, 14, true );
			// The selected play mode is drawn at alpha 1.0 and the other at 0.8. Marker sprite 19
			// is placed under the selected one at scale 0.8 and alpha 0.5.
			if( nPlayMode == 0 ){
				C.SetAlpha( m_System[1], 1.0f );
			} else {
				C.SetAlpha( m_System[1], 0.8f );
			}

			v[0] = C.ConvertWorldPos( pos.x+66+146, pos.y );
			C.SetObject( m_System[2], m_sptSystem[34], v[0].x, v[0].y, 14, true );
			if( nPlayMode == 1 ){
				C.SetAlpha( m_System[2], 1.0f );
			} else {
				C.SetAlpha( m_System[2], 0.8f );
			}
			v[0] = C.ConvertWorldPos( pos.x+40+12, pos.y-9 );
			v[1] = C.ConvertWorldPos( pos.x+40+145, pos.y-9 );
			if( nPlayMode == 0 ){
				C.SetObject( m_System[3], m_sptSystem[19], v[0].x, v[0].y, 13, true );
			} else {
				C.SetObject( m_System[3], m_sptSystem[19], v[1].x, v[1].y, 13, true );
			}
			Vector2	v5 = new Vector2( 0.8f, 0.8f );
			C.SetScale( m_System[3], v5 );
			C.SetAlpha( m_System[3], 0.5f );
			int nCntFocus = 0;
			m_rcSysFocus[nCntFocus] = new RECT( pos.x+42, pos.y-4, pos.x+42+260, pos.y-4+45 );
			// m_rcSysWorld[0] keeps both possible marker positions, sized from sprite 19's texture
			// and scaled by the same 0.8.
			m_rcSysWorld[nCntFocus] = new Rect[2];
			v3 = C.ConvertWorldSize( new Size( (int)m_sptSystem[19].textureRect.width, (int)m_sptSystem[19].textureRect.height ) );
			v3.x = v3.x * v5.x;
			v3.y = v3.y * v5.y;
			for( i = 0; i < 2; i++ ){
				m_rcSysWorld[nCntFocus][i] = new Rect( v[i].x, v[i].y, v3.x, v3.y );
			}

			pos.y += 60;
			v[0] = C.ConvertWorldPos( pos.x+92+20, pos.y );
			C.SetObject( m_System[4], m_sptSystem[29], v[0].x, v[0].y, 13, true );
			C.SetAlpha( m_System[4], 0.6f );

			pos.y += 10;
			v[0] = C.ConvertWorldPos( pos.x+5, pos.y );
			C.SetObject( m_System[5], m_sptSystem[20], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[5], new Vector2( 0.9f, 0.9f ) );
			C.SetAlpha( m_System[5], 0.8f );
			v[0] = C.ConvertWorldPos( pos.x+270, pos.y );
			C.SetObject( m_System[6], m_sptSystem[21], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[6], new Vector2( 0.9f, 0.9f ) );
			C.SetAlpha( m_System[6], 0.8f );
			pos.y += 31;
			// m_nPreSmooth remembers which smooth step currently shows sprite 23, so a later
			// refresh knows which slot to turn back to sprite 22.
			m_nPreSmooth = m_CharaCtr.m_nSmooth;
			v5 = new Vector2( 1.75f, 1.3f );
			nCntFocus++;
			m_rcSysFocus[nCntFocus] = new RECT();
			m_rcSysWorld[nCntFocus] = new Rect[5];
			v3 = C.ConvertWorldSize( new Size( (int)m_sptSystem[22].textureRect.width, (int)m_sptSystem[22].textureRect.height ) );
			v3.x = v3.x * v5.x;
			v3.y = v3.y * v5.y;
			for( i = 0; i < 5; i++ ){
				// Five 70×24 cells 75 px apart in slots 7–11. The cell matching m_nSmooth (1–5)
				// gets sprite 23. m_rcSysFocus[1] spans the first cell's top-left to the last
				// cell's bottom-right, from pos.x to pos.x + 370.
				rcRect = new RECT( pos.x+75*(0+i), pos.y, pos.x+75*(0+i)+70, pos.y+24 );
				v[i] = C.ConvertWorldPos( rcRect.left, rcRect.top );
				if( i+1 == m_CharaCtr.m_nSmooth ){
					C.SetObject( m_System[7+i], m_sptSystem[23], v[i].x, v[i].y, 13, true );
				} else {
					C.SetObject( m_System[7+i], m_sptSystem[22], v[i].x, v[i].y, 13, true );
				}
				C.SetScale( m_System[7+i], v5 );
				if( i == 0 ){
					m_rcSysFocus[nCntFocus].left = rcRect.left;
					m_rcSysFocus[nCntFocus].top = rcRect.top;
				}
				if( i == 4 ){
					m_rcSysFocus[nCntFocus].right = rcRect.right;
					m_rcSysFocus[nCntFocus].bottom = rcRect.bottom;
				}
				m_rcSysWorld[nCntFocus][i] = new Rect( v[i].x, v[i].y, v3.x, v3.y );
			}
			// From here slots are counted with nCntIcon: 12–15 are row icons, 16–20 sound steps,
			// 21 the target heading, 22–23 target choices, 24 its marker, and 25 the last sprite.
			nCntIcon = 12;

			pos.y += 35;
			v[0] = C.ConvertWorldPos( pos.x+20, pos.y );
			C.SetObject( m_System[nCntIcon], m_sptSystem[24], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.9f, 0.9f ) );
			nCntIcon++;

			pos.y += 60;
			v[0] = C.ConvertWorldPos( pos.x+115, pos.y-3 );
			C.SetObject( m_System[nCntIcon], m_sptSystem[31], v[0].x, v[0].y, 13, true );
			C.SetAlpha( m_System[nCntIcon], 0.6f );
			nCntIcon++;

			pos.y += 10;
			v[0] = C.ConvertWorldPos( pos.x+5, pos.y );
			C.SetObject( m_System[nCntIcon], m_sptSystem[38], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.9f, 0.9f ) );
			C.SetAlpha( m_System[nCntIcon], 0.8f );
			nCntIcon++;

			v[0] = C.ConvertWorldPos( pos.x+250+85, pos.y );
			C.SetObject( m_System[nCntIcon], m_sptSystem[39], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.9f, 0.9f ) );
			C.SetAlpha( m_System[nCntIcon], 0.8f );
			nCntIcon++;

			pos.y += 31;
			nCntFocus++;
			m_rcSysFocus[nCntFocus] = new RECT();
			// The sound row reuses v5 and v3 from the smooth row, so its cells have the same
			// 1.75×1.3 scale and world size.
			m_rcSysWorld[nCntFocus] = new Rect[5];
			for( i = 0; i < 5; i++ ){
				rcRect = new RECT( pos.x+75*(0+i), pos.y, pos.x+75*(0+i)+70, pos.y+24 );
				v[i] = C.ConvertWorldPos( rcRect.left, rcRect.top );
				if( i+1 == m_CharaCtr.m_nSound ){
					C.SetObject( m_System[nCntIcon+i], m_sptSystem[23], v[i].x, v[i].y, 13, true );
				} else {
					C.SetObject( m_System[nCntIcon+i], m_sptSystem[22], v[i].x, v[i].y, 13, true );
				}
				C.SetScale( m_System[nCntIcon+i], v5 );
				if( i == 0 ){
					m_rcSysFocus[nCntFocus].left = rcRect.left;
					m_rcSysFocus[nCntFocus].top = rcRect.top;
				}
				if( i == 4 ){
					m_rcSysFocus[nCntFocus].right = rcRect.right;
					m_rcSysFocus[nCntFocus].bottom = rcRect.bottom;
				}
				m_rcSysWorld[nCntFocus][i] = new Rect( v[i].x, v[i].y, v3.x, v3.y );
			}
			nCntIcon += 5;

			pos.y += 60;
			v[0] = C.ConvertWorldPos( pos.x+70, pos.y-3 );
			C.SetObject( m_System[nCntIcon], m_sptSystem[30], v[0].x, v[0].y, 13, true );
			C.SetAlpha( m_System[nCntIcon], 0.6f );
			nCntIcon++;

			pos.y += 45;
			v[0] = C.ConvertWorldPos( pos.x+66, pos.y );
			C.SetObject( m_System[nCntIcon], m_sptSystem[33], v[0].x, v[0].y, 14, true );
			if( m_CharaCtr.m_nTarget == 0 ){
				C.SetAlpha( m_System[nCntIcon], 1.0f );
			} else {
				C.SetAlpha( m_System[nCntIcon], 0.8f );
			}
			nCntIcon++;
			v[0] = C.ConvertWorldPos( pos.x+66+146, pos.y );
			C.SetObject( m_System[nCntIcon], m_sptSystem[35], v[0].x, v[0].y, 14, true );
			if( m_CharaCtr.m_nTarget == 1 ){
				C.SetAlpha( m_System[nCntIcon], 1.0f );
			} else {
				C.SetAlpha( m_System[nCntIcon], 0.8f );
			}
			nCntIcon++;
			v[0] = C.ConvertWorldPos( pos.x+40+12, pos.y-9 );
			// The target marker's right-hand position is 156 px in, not 145 as for play mode,
			// matching the wider second choice.
			v[1] = C.ConvertWorldPos( pos.x+40+156, pos.y-9 );
			if( m_CharaCtr.m_nTarget == 0 ){
				C.SetObject( m_System[nCntIcon], m_sptSystem[19], v[0].x, v[0].y, 13, true );
			} else {
				C.SetObject( m_System[nCntIcon], m_sptSystem[19], v[1].x, v[1].y, 13, true );
			}
			v5 = new Vector2( 0.8f, 0.8f );
			C.SetScale( m_System[nCntIcon], v5 );
			C.SetAlpha( m_System[nCntIcon], 0.5f );

			nCntFocus++;
			m_rcSysFocus[nCntFocus] = new RECT( pos.x+42, pos.y-7, pos.x+42+260, pos.y-7+45 );
			m_rcSysWorld[nCntFocus] = new Rect[2];
			v3 = C.ConvertWorldSize( new Size( (int)m_sptSystem[19].textureRect.width, (int)m_sptSystem[19].textureRect.height ) );
			v3.x = v3.x * v5.x;
			v3.y = v3.y * v5.y;
			for( i = 0; i < 2; i++ ){
				m_rcSysWorld[nCntFocus][i] = new Rect( v[i].x, v[i].y, v3.x, v3.y );
			}
			nCntIcon++;

			pos.y += 70;
			v[0] = C.ConvertWorldPos( pos.x+285, pos.y );
			C.SetObject( m_System[nCntIcon], m_sptSystem[41], v[0].x, v[0].y, 13, true );
			C.SetAlpha( m_System[nCntIcon], 0.8f );

			nCntFocus++;
			// The fifth world rectangle, for sprite 41, uses the sprite's bounds size and has no
			// m_rcSysFocus entry.
			m_rcSysWorld[nCntFocus] = new Rect[1];
			m_rcSysWorld[nCntFocus][0] = new Rect( v[0].x, v[0].y, m_sptSystem[41].bounds.size.x, m_sptSystem[41].bounds.size.y );
			nCntIcon++;
		} else {
			PlaySE( "se015" );
			if( m_CharaCtr.m_nSmooth != m_nPreSmooth ){
				// Step values 1–5 map to slots 7–11. This relies on both the old and new smooth
				// values being in that range.
				m_System[7+m_nPreSmooth-1].GetComponent<SpriteRenderer>().sprite = m_sptSystem[22];
				m_System[7+m_CharaCtr.m_nSmooth-1].GetComponent<SpriteRenderer>().sprite = m_sptSystem[23];
				m_nPreSmooth = m_CharaCtr.m_nSmooth;
			}
			for( i = 0; i < 5; i++ ){
				if( i+1 == m_CharaCtr.m_nSound ){
					// nCntIcon is still 29 on this path, so nCntIcon - 13 + i addresses the sound
					// slots 16–20 set up on the first call.
					m_System[nCntIcon-13+i].GetComponent<SpriteRenderer>().sprite = m_sptSystem[23];
				} else {
					m_System[nCntIcon-13+i].GetComponent<SpriteRenderer>().sprite = m_sptSystem[22];
				}
			}
		}

		nCntIcon = 29;
		RECT rcFocus;
		int nSysNow = m_Menu[m_nDepth].Now;
		// The stored focus rectangle is cloned before being inflated by 8 px per side, so
		// m_rcSysFocus is not grown on each refresh. Rows 0 and 3 use the wide frame sprite 25,
		// with row 0 raised 3 px. Rows 1 and 2 use sprite 26 at 0.76.
		rcFocus = m_rcSysFocus[nSysNow].Clone();
		rcFocus.InflateRect( 8, 8 );
		if( nSysNow == 0 ){
			rcFocus.OffsetRect( 0, -3 );
			v[0] = C.ConvertWorldPos( rcFocus.left, rcFocus.top );
			C.SetObject( m_System[nCntIcon], m_sptSystem[25], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.88f, 0.8f ) );
		}
		if( nSysNow == 1 ){
			v[0] = C.ConvertWorldPos( rcFocus.left, rcFocus.top );
			C.SetObject( m_System[nCntIcon], m_sptSystem[26], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.76f, 0.76f ) );
		}
		if( nSysNow == 2 ){
			v[0] = C.ConvertWorldPos( rcFocus.left, rcFocus.top );
			C.SetObject( m_System[nCntIcon], m_sptSystem[26], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.76f, 0.76f ) );
		}
		if( nSysNow == 3 ){
			v[0] = C.ConvertWorldPos( rcFocus.left, rcFocus.top );
			C.SetObject( m_System[nCntIcon], m_sptSystem[25], v[0].x, v[0].y, 13, true );
			C.SetScale( m_System[nCntIcon], new Vector2( 0.92f, 0.8f ) );
		}
		C.SetAlpha( m_System[nCntIcon], 0.4f );
	}
	/// <summary>
	/// Keeps focus on row 0; the parameterless form also rebuilds the layout.
	/// </summary>
	private void MenuSystem( bool bFirst ){
		MenuSystem( bFirst, 0);
	}
	private void MenuSystem(){
		MenuSystem( true, 0 );
	}
	/// <summary>
	/// Resets all 30 pool slots used by the settings screen, including the focus frame in slot 29,
	/// then erases the frame.
	/// </summary>
	private void EraseMenuSystem(  ){
		Vector2 v = new Vector2( 1.0f, 1.0f );
		for( int i = 0; i <= 29; i++ ){
			m_System[i].GetComponent<SpriteRenderer>().enabled = false;
			C.SetScale( m_System[i], v );
			C.SetAlpha( m_System[i], 1.0f );
		}
		m_Menu[m_nDepth].EraseMenu(  );
	}
	private void MenuShop(  ){
		RECT rcRect = new RECT( 65, 200, 475, 590 );
		m_Menu[m_nDepth].ResetSystem( 0 );
		m_Menu[m_nDepth].SetMenu( rcRect, 0, null );
		m_Menu[m_nDepth].SetFocus( false );
		m_Menu[m_nDepth].DrawMenu(  );
		
		// Loads the shop sprites on each call and places the first three, so the "System/shop"
		// resource must hold at least three. Slots 0 and 1 are hidden, leaving only slots 2–4
		// visible.
		Sprite[] sprite = Resources.LoadAll<Sprite>( "System/shop" );
		Vector2 v = C.ConvertWorldPos( 90, rcRect.top+25 );
		C.SetObject( m_System[2], sprite[0], v.x, v.y, 13, true );
		C.SetAlpha( m_System[2], 0.9f );
		
		v = C.ConvertWorldPos( 115, rcRect.top+25+278 );
		C.SetObject( m_System[3], sprite[1], v.x, v.y, 13, true );
		C.SetAlpha( m_System[3], 0.9f );
		
		v = C.ConvertWorldPos( 296, rcRect.top+25+278 );
		C.SetObject( m_System[4], sprite[2], v.x, v.y, 13, true );
		C.SetAlpha( m_System[4], 0.9f );

		m_System[0].GetComponent<SpriteRenderer>().enabled = false;
		m_System[1].GetComponent<SpriteRenderer>().enabled = false;
	}
	private void MenuCodeInput(  ){
		// Opens the platform touch keyboard with empty text and stores the handle in m_Keyboard.
		m_Keyboard = TouchScreenKeyboard.Open( string.Empty, TouchScreenKeyboardType.Default );
	}

	/// <summary>
	/// Builds a three-choice text menu at (75, 140) and clears m_bChangeNum.
	/// </summary>
	private void MenuStore(  ){
		string[] astr = new string[] { "買う", "売る", "素材売り" };
		m_bChangeNum = false;
		m_Menu[m_nDepth].SetSize( 34, new Size( 20, 22 ), new Size( 8, 8 ) );
		m_Menu[m_nDepth].ResetSystem( 9 );
		m_Menu[m_nDepth].SetMenu( new Point( 75, 140 ), 3, astr );
		m_Menu[m_nDepth].DrawMenu(  );
	}

	/// <summary>
	/// With bFirst, builds the buy list with a name and price column per store item and draws
	/// money. Every call, including a change-only one, then updates the buy state with nChange.
	/// </summary>
	private void MenuBuy( bool bFirst, int nChange ){
		if( bFirst ){
			int i;
			Item	item;
			string[][] aaStr = new string[m_nStoreItem][];
			string[] astr = new string[m_nStoreItem];
			int[]	anPack = { 130+30, 120 };
			int		n;
			int[]	anType = { 0, 1 };
			for( i = 0; i < m_nStoreItem; i++ ){
				item = m_ItemCtr.GetItem( m_StoreItemTbl[i] );

				aaStr[i] = new string[2];
				astr[i] = item.m_strName;
				aaStr[i][0] = item.m_strName;
				// The price is the buy value scaled by m_nPricePer percent with integer division:
				// 250 at 80 gives 200, and 99 at 50 gives 49.
				n = item.m_nBuy*m_nPricePer/100;
				aaStr[i][1] = n.ToString(  );
				// A negative icon index leaves that row without an icon. m_sptMenuIcon is filled
				// by row, so it needs at least m_nStoreItem entries.
				if( item.m_nIcon >= 0 ){
					C.ASSERT( item.m_nIcon < m_IconCell.Length );
					m_sptMenuIcon[i] = m_IconCell[item.m_nIcon];
				} else {
					m_sptMenuIcon[i] = null;
				}
			}

			RECT rcRect = new RECT( 40, 130, 350, 500 );
			m_Menu[m_nDepth].SetSize( 32, new Size( 18, 18 ), new Size( 5, 5 ) );
			m_Menu[m_nDepth].ResetSystem( 10 );
			// A page shows at most 10 rows, fewer when the store has fewer items.
			int	nMax = 10;
			if( m_nStoreItem < 10 ){
				nMax = m_nStoreItem;
			}
			// anPack gives the name column 160 px and the price column 120 px.
			m_Menu[m_nDepth].SetPack( aaStr, anPack, null, anType );
			m_Menu[m_nDepth].SetMenu( rcRect, m_nStoreItem, astr, bFirst, nMax );
			m_Menu[m_nDepth].SetIcon( m_sptMenuIcon, m_System );
			m_Menu[m_nDepth].DrawMenu( bFirst );
			PaintMoney( bFirst, new Point( 280+75, 550 ) );
			MenuTopic( 3 );
		}
		PaintBuyState( bFirst, nChange );
	}

	/// <summary>
	/// Builds the buy list fresh with no pending change.
	/// </summary>
	private void MenuBuy(  ){
		MenuBuy( true, 0 );
	}
}
