//////////////////////////////////////////////////
// Event ID

public enum ID {
    /// <summary>
    /// Every member has an explicit number, so adding an ID in one of the gaps leaves all the other
    /// numbers unchanged. The numbering starts at 0 but is not contiguous.
    /// </summary>
    EV_CHARA_MOVE_UP = 0,
    EV_CHARA_MOVE_RIGHT = 1,
    EV_CHARA_MOVE_DOWN = 2,
    EV_CHARA_MOVE_LEFT = 3,
    EV_EVENT_UP = 4,
    EV_EVENT_RIGHT = 5,
    EV_EVENT_DOWN = 6,
    EV_EVENT_LEFT = 7,
    EV_EVENT_TURN = 8,
    EV_SWITCH_ON = 9,
    EV_SWITCH_OFF = 10,
    EV_SOUND_LOAD = 11,
    EV_SOUND_PLAY = 12,
    EV_SOUND_STOP = 13,
    EV_PICTURE_SET = 14,
    EV_PICTURE_REL = 15,
    EV_PICTURE_ACTION = 16,
    EV_CHARA_UP = 17,
    EV_CHARA_RIGHT = 18,
    EV_CHARA_DOWN = 19,
    EV_CHARA_LEFT = 20,
    EV_WAIT = 21,
    EV_CHANGE_FOCUS = 22,
    EV_ERASE_FOCUS_RECT = 23,
    EV_EVENT_MOVE_UP = 24,
    EV_EVENT_MOVE_RIGHT = 25,
    EV_EVENT_MOVE_DOWN = 26,
    EV_EVENT_MOVE_LEFT = 27,
    EV_TEXT = 28,
    EV_MOVE = 29,
    EV_SELECT = 30,
    EV_SCREEN_WAVE = 31,
    EV_ANIM_SET = 32,
    EV_ANIM_REL = 33,
    EV_ANIM_ID = 34,
    EV_ANIM_PLAY = 35,
    EV_ANIM_STOP = 36,
    EV_ANIM_BKGND = 37,
    EV_ANIM_ACTION = 38,
    EV_CHANGE_GAME_TYPE = 39,
    EV_CHANGE_CHARA_ID = 40,
    EV_SET_JUDGE_FLAG = 41,
    EV_JUDGE_JUMP = 42,
    EV_JUDGE_NOT_JUMP = 43,
    EV_REFRESH = 44,
    EV_REFRESH_RECT = 45,
    /// <summary>
    /// EV_BGM_LOAD_OLD, EV_BGM_PLAY_OLD and EV_BGM_STOP_OLD (46 to 48) have numbers distinct from
    /// EV_LOAD_BGM, EV_PLAY_BGM and EV_STOP_BGM (134, 135 and 137), so a switch over ID treats them
    /// as separate cases.
    /// </summary>
    EV_BGM_LOAD_OLD = 46,
    EV_BGM_PLAY_OLD = 47,
    EV_BGM_STOP_OLD = 48,
    EV_CHANGE_POS = 49,
    EV_CHANGE_FAR_POS = 50,
    EV_CHANGE_FOCUS_TYPE = 51,
    EV_MOVE_LEFTUP = 52,
    EV_PICTURE_REVERSE = 53,
    EV_FADE_IN = 54,
    EV_FADE_OUT = 55,
    EV_RESET_COUNT = 56,
    EV_PLUS_COUNT = 57,
    EV_MINUS_COUNT = 58,
    EV_CHANGE_COUNT = 59,
    EV_CHANGE_FAR_DIR = 60,
    EV_CHANGE_FAR_ID = 61,
    EV_ADD_MOVE_EVENT = 62,
    EV_START_MOVE_EVENT = 63,
    EV_CHANGE_CHR_POS = 64,
    EV_RESET_WALK = 65,
    EV_PAINT_TITLE = 66,
    EV_ERASE_TITLE = 67,
    /// <summary>
    /// The numbers jump from 67 to 70 here, so 68 and 69 name no ID. A cast such as (ID)68 still
    /// compiles, but Enum.IsDefined returns false for it.
    /// </summary>
    EV_SWITCH_RANGE_OFF = 70,
    EV_PLUS_LOCAL_COUNT = 71,
    EV_MINUS_LOCAL_COUNT = 72,
    EV_MOVE_OUT = 73,
    EV_CHANGE_EVENT_DOT = 74,
    EV_RESET_EVENT_DOT = 75,
    EV_EVENT_FADE_IN = 76,
    EV_EVENT_FADE_OUT = 77,
    EV_BATTLE = 78,
    EV_CHANGE_FAR_DECOR_ID = 79,
    EV_CHANGE_CHARA_DOT = 80,
    EV_RESET_CHARA_DOT = 81,
    EV_SET_PLACE = 82,
    EV_EVENT_ROOT_TURN = 83,
    EV_EVENT_JUMP_ACTION = 84,
    EV_JOIN_PARTY = 85,
    EV_OUT_PARTY = 86,
    EV_CHANGE_SCREEN_COLOR = 87,
    EV_RESET_SCREEN_COLOR = 88,
    EV_CHANGE_TEXT_GRADATION = 89,
    EV_RESET_TEXT_GRADATION = 90,
    EV_SET_CHARA_TO_EVENT = 91,
    EV_SET_PARTY_TO_EVENT = 92,
    EV_SET_LAP_PARTY = 93,
    EV_RESET_LAP_PARTY = 94,
    EV_PARTY_TURN = 95,
    EV_CHARA_MOVE_PARTY = 96,
    EV_CHARA_TURN_PARTY = 97,
    EV_TURN_TO_PARTY = 98,
    EV_SET_GRAY_SCALE = 99,
    EV_SHOPPING = 100,
    EV_CHANGE_ELSE_EMERGE = 101,
    EV_STOP_SCROLL = 102,
    EV_RESET_SCROLL = 103,
    EV_SET_LOCK_AREA = 104,
    EV_PAINT_LOCK_IMAGE = 105,
    EV_PAINT_LOCK_TEXT = 106,
    EV_START_LOCK_AREA = 107,
    EV_END_LOCK_AREA = 108,
    EV_FADE_IN_LOCK = 109,
    EV_FADE_OUT_LOCK = 110,
    EV_ERASE_LOCK_BITS = 111,
    EV_CHANGE_SCROLL_AREA = 112,
    EV_RESET_SCROLL_AREA = 113,
    EV_SET_PACK_WORK = 114,
    EV_STOP_PACK_WORK = 115,
    EV_SET_PARTY_PLAY = 116,
    EV_CLEAR_PARTY_PLAY = 117,
    EV_CONVERT_ITEM = 118,
    EV_SET_BASIC_POINT = 119,
    EV_ADD_TYPE_POINT = 120,
    EV_CHANGE_TYPE_POINT = 121,
    EV_LOCAL_SWITCH_ON = 122,
    EV_LOCAL_SWITCH_OFF = 123,
    EV_SET_TOPIC = 124,
    EV_EVENT_PATTERN_STOP = 125,
    EV_EVENT_PATTERN_RESET = 126,
    EV_TIMED_LOCAL_SWITCH_ON = 127,
    EV_TIMED_LOCAL_SWITCH_OFF = 128,
    EV_CAPTURE_EVENT = 129,
    EV_EMOTION = 130,
    EV_CHANGE_MAP_COLOR = 131,
    EV_RESET_MAP_COLOR = 132,
    EV_SET_WAIT_POINT = 133,
    EV_LOAD_BGM = 134,
    EV_PLAY_BGM = 135,
    EV_PAUSE_BGM = 136,
    EV_STOP_BGM = 137,
    EV_PLAY_SE = 138,
    EV_CHANGE_VOLUME = 139,
    EV_SET_BKGND_FILLTER = 140,
    EV_RESET_BKGND_FILLTER = 141,
    EV_LOAD_MAP_BGM = 142,
    EV_SET_NULL_CELL = 143,
    EV_RESET_NULL_CELL = 144,
    EV_SET_UNDER_IMAGE = 145,
    /// <summary>
    /// 146 to 149 are skipped, so this block starts at 150. Later gaps follow at 168 to 169, 193 to
    /// 199, 215 to 219, 224 to 228 and 230 to 239.
    /// </summary>
    EV_RECOVER = 150,
    EV_RECOVER_HP = 151,
    EV_RECOVER_MP = 152,
    EV_CHANGE_HP = 153,
    EV_CHANGE_MP = 154,
    EV_SET_HP = 155,
    EV_SET_MP = 156,
    EV_CHANGE_MONEY = 157,
    EV_ADD_OWN_ITEM = 158,
    EV_DELETE_OWN_ITEM = 159,
    EV_SAVE = 160,
    EV_INSERT_COMMON_EVENT = 161,
    EV_FADE_IN_SCREEN = 162,
    EV_FADE_OUT_SCREEN = 163,
    EV_TITLE = 164,
    EV_SET_REVIVAL_SPOT = 165,
    EV_REVIVAL = 166,
    EV_GAME_START = 167,
    EV_HAWKEYE_PER = 170,
    EV_COUNTER_PER = 171,
    EV_COUNTER_OK = 172,
    EV_SKILL_OK = 173,
    EV_HARD_AP = 174,
    EV_HARD_DP = 175,
    EV_HARD_SKILL = 176,
    EV_SET_ESCAPE = 177,
    EV_SET_REVIVAL_ESCAPE = 178,
    EV_RESET_ESCAPE = 179,
    EV_SET_PURPOSE = 180,
    EV_RAPID_OK = 181,
    EV_MELD_OK = 182,
    EV_WARP_ON = 183,
    EV_WARP_OFF = 184,
    EV_LOAD_ENEMY = 185,
    EV_LIMIT_WARP = 186,
    EV_RESET_LIMIT_WARP = 187,
    EV_SET_ELSE_PT = 188,
    EV_SWITCH_PT = 189,
    EV_BACK_EVENT_PTN = 190,
    EV_MINI_MAP = 191,
    EV_AUTO_SAVE = 192,
    EV_LIMIT_OSB = 200,
    EV_BLT = 201,
    EV_FULL_RECT = 202,
    EV_SET_FONT = 203,
    EV_REL_FONT = 204,
    EV_TEXT_LINE = 205,
    EV_SET_PEN = 206,
    EV_REL_PEN = 207,
    EV_DRAW_LINE = 208,
    EV_SOLID_RECT = 209,
    EV_FULL_MAP = 210,
    EV_SOLID_MAP = 211,
    EV_OLD_LOAD_IMAGE = 212,
    EV_OLD_PAINT_IMAGE = 213,
    /// <summary>
    /// EV_RESET_LIMIT_OSB takes 214, after the 201 to 213 run, rather than sitting next to
    /// EV_LIMIT_OSB at 200.
    /// </summary>
    EV_RESET_LIMIT_OSB = 214,
    EV_LOAD_IMAGE = 220,
    EV_SET_IMAGE_CELL = 221,
    EV_SET_IMAGE = 222,
    EV_FADE_IMAGE = 223,
    EV_ERASE_IMAGE = 229,
    EV_SET_TOGGLE = 240,
    EV_END_TOGGLE = 241,
    EV_SET_RADIO = 242,
    EV_END_RADIO = 243,
    EV_SHOW_RADIO = 244,
    EV_ERASE_RADIO = 245,
    EV_SEL_RADIO = 246,
    /// <summary>
    /// From here the IDs climb in widely spaced blocks: 300 to 318, then 500 to 531, then 1000 and
    /// 1001, so any table indexed directly by ID needs at least 1002 slots.
    /// </summary>
    EV_VIEW_FUNC = 300,
    EV_JUMP = 301,
    EV_LABEL = 302,
    EV_COMMENT_START = 303,
    EV_COMMENT_END = 304,
    EV_START_LOOP = 305,
    EV_STOP_LOOP = 306,
    EV_OUTPUT = 307,
    EV_UNLOAD = 308,
    EV_NAME_PAD = 310,
    EV_STOP_BATTLE_EVENT = 311,
    EV_FULL_ITEM_BREAK = 312,
    EV_EXCHANGE_PIECE = 313,
    EV_ENDING = 314,
    EV_DONT_RESET_IMAGE = 315,
    EV_BANNER_AD_SHOW = 316,
    EV_BANNER_AD_HIDE = 317,
    EV_FULL_AD_SHOW = 318,
    EV_SET_KEYBOARD = 500,
    EV_DRAW_KEYBOARD = 501,
    EV_START_KEY_ACTION = 502,
    EV_END_KEY_ACTION = 503,
    EV_ADD_SET_KEYBOARD = 504,
    EV_SET_HAND = 505,
    EV_DRAW_HAND = 506,
    EV_SET_TYPE = 510,
    EV_START_TYPE = 511,
    EV_END_TYPE = 512,
    EV_SET_COMBAT_TYPE = 520,
    EV_START_COMBAT_TYPE = 521,
    EV_SET_COMBAT_TYPE_J = 522,
    EV_SET_IMG_BUTTON = 530,
    EV_CLEAR_IMG_BUTTON = 531,
    EV_SEL_BREAK = 1000,
    EV_SEL_END = 1001,
    /// <summary>
    /// EV_LAST shares the value 1001 with EV_SEL_END, so the two names are one value. ToString on
    /// 1001 may return either name, and a switch cannot list both as case labels. Because the IDs
    /// are sparse, EV_LAST is the highest number and not a count: a loop from 0 to EV_LAST passes
    /// many undefined values.
    /// </summary>
    EV_LAST = 1001,
}

//////////////////////////////////////////////////
// Own Item

public struct ITEM_UNIT {
    /// <summary>
    /// ITEM_UNIT is a struct, so assigning it copies all three ints. An array element can be
    /// changed in place, but an element read through a List indexer is a copy whose changes are
    /// lost.
    /// </summary>
    public int nID;
    public int nNum;
    public int nPlus;
}

//////////////////////////////////////////////////
// Judge ID

public enum JudgeID {
    /// <summary>
    /// Unlike ID, JudgeID is numbered contiguously from 0 with no gaps.
    /// </summary>
    JG_TYPE_PER = 0,
    JG_TYPE_SPEED = 1,
    JG_SWITCH_ON = 2,
    JG_COUNT = 3,
    JG_COMBAT_WIN = 4,
    JG_LOCAL_COUNT = 5,
    JG_BATTLE_WIN = 6,
    JG_TYPE_GOOD_NUM = 7,
    JG_TYPE_GOOD_PER = 8,
    JG_LOCAL_SWITCH_ON = 9,
    JG_MONEY = 10,
    JG_COUNT_EQUAL = 11,
    JG_ENOUGH_PIECE = 12,
    /// <summary>
    /// JG_LAST is 13, one past JG_ENOUGH_PIECE (12), so it equals the number of judge kinds. For
    /// example, new int[(int)JudgeID.JG_LAST] gives exactly indexes 0 to 12, one per judge.
    /// </summary>
    JG_LAST = 13,
}

//////////////////////////////////////////////////
// Exec return

// The running node's command, in the order of the command IDs that Node.Exec returns.
public enum EXE_RETURN {
    /// <summary>
    /// No command lies above this one, so no running command stops the character patterns.
    /// </summary>
    ALL_MESSAGE_END = ID.EV_LAST,
}

//////////////////////////////////////////////////
// Object type

public enum OBJ_TYPE {
    /// <summary>
    /// The character of an empty page that replaces its event with nothing: no sprite (-1), as the
    /// treasure check beside it in BootEvent implies.
    /// </summary>
    RA_REPLACE = -1,
}

//////////////////////////////////////////////////
// Magic

public struct MAGIC {
    /// <summary>
    /// In default(MAGIC) every string field is null and every int is 0. Reading strMsg2 to strMsg4
    /// from an entry that was never filled gives null.
    /// </summary>
    public string strName;
    public string strMsg;
    public string strMsg2;
    public string strMsg3;
    public string strMsg4;
    public int nType;
    public int nTarget;
    public int nMP;
    public int nCharge;
    public int nHitPer;
    public int nContinue;
    public int nEffectPtn;
    public int nEffect;
    public int nEffectRand;
    public int nUse;
    public int nOption;
    public int nAnimePtn;
    /// <summary>
    /// clrAnime is the only field of type COLOR, so it is the only field here whose default depends
    /// on that type rather than on int or string.
    /// </summary>
    public COLOR clrAnime;
    public string strComment;
}

//////////////////////////////////////////////////
// Revival Point

public struct REVIVAL_POINT {
    /// <summary>
    /// A default REVIVAL_POINT has a null strMapName and default positions, so it is only
    /// distinguishable from a set one by checking strMapName.
    /// </summary>
    public string strMapName;
    public Point ptPos;
    public Point ptLeftup;
}

//////////////////////////////////////////////////
// Save Point

public struct SAVE_POINT {
    /// <summary>
    /// SAVE_POINT holds the same strMapName, ptPos and ptLeftup as REVIVAL_POINT, plus strName and
    /// strComment. The two are separate types, so converting between them means copying those three
    /// fields one by one.
    /// </summary>
    public string strName;
    public string strMapName;
    public Point ptPos;
    public Point ptLeftup;
    public string strComment;
}

//////////////////////////////////////////////////
// Topic

public struct TOPIC_PICTURE {
    /// <summary>
    /// bValid defaults to false, so default(TOPIC_PICTURE) and every element of a newly allocated
    /// array of them read as unused until bValid is set true.
    /// </summary>
    public bool bValid;
    public Point ptPos;
    public string strName;
}

/// <summary>
/// TOPIC_TEXT shares bValid and ptPos with TOPIC_PICTURE, but holds strText together with nHeight,
/// nGap, clrText and strFont instead of a single strName.
/// </summary>
public struct TOPIC_TEXT {
    /// <summary>
    /// As in TOPIC_PICTURE, bValid starts false in a default instance, so the other fields here
    /// matter only once it is set.
    /// </summary>
    public bool bValid;
    public Point ptPos;
    public int nHeight;
    public int nGap;
    public COLOR clrText;
    public string strFont;
    public string strText;
}
