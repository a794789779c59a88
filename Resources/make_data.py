#!/usr/bin/env python3
# Writes the sample game's binary data, in the layout the readers in src/ expect:
# Data/game.bytes (Map.LoadWorkFile), Data/town.bytes and Data/field.bytes (Map.Load),
# Move/tiles.bytes (Map.LoadMapChipInfo) and Move/tiles_up.bytes (Map.LoadMapChipInfo2).
# All little-endian; strings as Conv.ReadStr reads them.
#
# Run from anywhere: python3 Resources/make_data.py

import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))


# ---------------------------------------------------------------------------------------------
# Primitive writer (Conv.cs)
# ---------------------------------------------------------------------------------------------

class Writer:
    def __init__(self):
        self.buf = bytearray()

    def int(self, v):
        self.buf += struct.pack('<i', v)

    def ints(self, values):
        for v in values:
            self.int(v)

    def bool(self, v):
        self.int(1 if v else 0)

    def float(self, v):
        self.buf += struct.pack('<f', v)

    def double(self, v):
        self.buf += struct.pack('<d', v)

    def point(self, p):
        self.ints(p)

    def rect(self, r):
        self.ints(r)

    def color(self, argb):
        # uint32 0xAARRGGBB
        self.buf += struct.pack('<I', argb)

    def str(self, s):
        # int32 N = payload + 1, the UTF-8 payload, one terminator byte; "" is int32 0.
        if s == '':
            self.int(0)
            return
        data = s.encode('utf-8')
        self.int(len(data) + 1)
        self.buf += data + b'\0'

    def raw(self, data):
        self.buf += bytes(data)


# ---------------------------------------------------------------------------------------------
# Command ids (enum ID, MenuManager.cs) and their payload classes (EventCtr.InitialExecTypeTbl)
# ---------------------------------------------------------------------------------------------

EV_EVENT_TURN = 8           # Data 0: turned back after six steps (UndoDir.cs:69); -1: stays
EV_SWITCH_ON = 9
EV_SWITCH_OFF = 10
EV_TEXT = 28
EV_MOVE = 29
EV_SELECT = 30
EV_CHANGE_CHARA_ID = 40
EV_SET_JUDGE_FLAG = 41
EV_JUDGE_JUMP = 42
EV_JUDGE_NOT_JUMP = 43
EV_BATTLE = 78
EV_JOIN_PARTY = 85
EV_OUT_PARTY = 86
EV_SHOPPING = 100
EV_SET_TOPIC = 124
EV_EMOTION = 130
EV_PLAY_BGM = 135
EV_PLAY_SE = 138
EV_RECOVER = 150
EV_CHANGE_MONEY = 157
EV_SAVE = 160
EV_SET_REVIVAL_SPOT = 165
EV_REVIVAL = 166
EV_COUNTER_OK = 172
EV_SKILL_OK = 173
EV_SET_ESCAPE = 177
EV_SET_REVIVAL_ESCAPE = 178
EV_RESET_ESCAPE = 179
EV_SET_PURPOSE = 180
EV_RAPID_OK = 181
EV_MELD_OK = 182
EV_WARP_ON = 183
EV_LOAD_ENEMY = 185
EV_SET_ELSE_PT = 188
EV_SWITCH_PT = 189
EV_MINI_MAP = 191
EV_AUTO_SAVE = 192
EV_LOAD_IMAGE = 220
EV_SET_IMAGE = 222
EV_FADE_IMAGE = 223
EV_ERASE_IMAGE = 229
EV_SET_TOGGLE = 240
EV_SET_RADIO = 242
EV_JUMP = 301
EV_LABEL = 302
EV_NAME_PAD = 310
EV_ENDING = 314
EV_BANNER_AD_SHOW = 316
EV_BANNER_AD_HIDE = 317
EV_FULL_AD_SHOW = 318
EV_SEL_BREAK = 1000
EV_SEL_END = 1001

# S: str Text.  P: int Data, int Data2, Point.  T: int Data, int Data2, str Text, Point.
# Every other id (class I): int Data, int Data2.
CLASS_S = {42, 43, 145, 180, 301, 302, 307, 312, 520, 522, 1000}
CLASS_P = {30, 41, 49, 50, 52, 54, 55, 62, 64, 73, 76, 77, 78, 84, 85, 86, 87, 89, 95, 104, 105,
           111, 130, 161, 165, 188, 206, 208, 213, 221, 223}
CLASS_T = {28, 29, 45, 100, 106, 118, 134, 135, 138, 205, 209, 211, 212, 220, 222, 240, 242, 500,
           504, 505, 510, 530}

JG_SWITCH_ON = 2     # enum JudgeID
JG_BATTLE_WIN = 6

# Event page fields (Event.cs): Emerge 0 always, 1 switch; Boot 0 talk, 1 step on, 2 auto;
# Type 0 normal, 1 treasure, 7 save point. Directions 0 up, 1 right, 2 down, 3 left.
ALWAYS, SWITCH = 0, 1
TALK, STEP, AUTO = 0, 1, 2
NORMAL, TREASURE, SAVE_POINT = 0, 1, 7
UP, RIGHT, DOWN, LEFT = 0, 1, 2, 3


def cmd(id, data=-1, data2=-1, text='', pt=(0, 0)):
    return (id, data, data2, text, pt)


def write_command(w, c):
    id, data, data2, text, pt = c
    w.int(id)
    if id in CLASS_S:
        w.str(text)
    elif id in CLASS_P:
        w.ints((data, data2))
        w.point(pt)
    elif id in CLASS_T:
        w.ints((data, data2))
        w.str(text)
        w.point(pt)
    else:
        w.ints((data, data2))


# Script helpers: each returns one command.
def text(body, face=-1, cell=0):
    return cmd(EV_TEXT, face, cell, body)


def switch_on(n):
    return cmd(EV_SWITCH_ON, n)


def switch_off(n):
    return cmd(EV_SWITCH_OFF, n)


def select(*choices_and_branches, at=(160, 400)):
    """EV_SELECT, then per choice EV_SEL_BREAK(label) and its commands, then EV_SEL_END."""
    out = [cmd(EV_SELECT, pt=at)]
    for label, branch in choices_and_branches:
        out.append(cmd(EV_SEL_BREAK, text=label))
        out += branch
    out.append(cmd(EV_SEL_END))
    return out


def judge(judge_id, data=-1):
    return cmd(EV_SET_JUDGE_FLAG, data, -1, pt=(0, judge_id))


def label(name):
    return cmd(EV_LABEL, text=name)


def move(map_name, x, y):
    """EV_MOVE: Point = destination, Text = map ('' = this map), view left-up -1 = centred."""
    return cmd(EV_MOVE, -1, -1, map_name, (x, y))


def se(key):
    return cmd(EV_PLAY_SE, 0, -1, key)


def bgm(key):
    return cmd(EV_PLAY_BGM, 0, -1, key)


def shop(goods, weapons):
    """EV_SHOPPING: Data = count, Data2 = weapon shop * 1000 + price %, Text = "id,id,...,"."""
    return cmd(EV_SHOPPING, len(goods), (1000 if weapons else 0) + 100,
               ''.join('%d,' % i for i in goods))


# ---------------------------------------------------------------------------------------------
# Records of Data/game
# ---------------------------------------------------------------------------------------------

def action(target=0, value=0, hit=100, se_key='', effect='', msgs=('', '', '')):
    return dict(target=target, value=value, hit=hit, se=se_key, effect=effect, msgs=msgs)


EMPTY_ACTION = action()


def write_action(w, a):
    # Action.Load: Target, Value, ValueRand, HitPer, RDP, Continue; SE, fSE; EffectName, Effect;
    # Cell, Effect point, Scale, Wait; three messages.
    w.ints((a['target'], a['value'], 0, a['hit'], 0, 0))
    w.str(a['se'])
    w.float(0.0)
    w.str('')
    w.str(a['effect'])
    w.point((1, 1))
    w.point((-1, -1) if a['effect'] else (0, 0))   # -1: the effect is drawn mid-screen
    w.int(100)
    w.float(0.08 if a['effect'] else 0.03)
    for m in a['msgs']:
        w.str(m)


def item(name, type=5, buy=0, sale=0, use=0, equip=0, icon=-1, act=EMPTY_ACTION, comment=''):
    return dict(name=name, type=type, buy=buy, sale=sale, use=use, equip=equip, icon=icon,
                act=act, comment=comment)


EMPTY_ITEM = item('')


def write_item(w, it):
    # Item.Load: Action; Name; Type, Note, EquipData, Buy, Sale, Use, Point, SPD, LV;
    # MoneyLV1, MoneyLV2; Icon; Comment.
    write_action(w, it['act'])
    w.str(it['name'])
    w.ints((it['type'], 0, it['equip'], it['buy'], it['sale'], it['use'], 0, 0, 0))
    w.double(0.0)
    w.double(0.0)
    w.int(it['icon'])
    w.str(it['comment'])


def skill(name, tp, icon, act, comment):
    return dict(name=name, tp=tp, icon=icon, act=act, comment=comment)


EMPTY_SKILL = dict(name='', tp=0, icon=-1, act=EMPTY_ACTION, comment='')


def write_skill(w, sk):
    # Skill.Load: Action; Name; Type, TP, Charge, Use, Icon; Comment.
    write_action(w, sk['act'])
    w.str(sk['name'])
    w.ints((0, sk['tp'], 0, 1, sk['icon']))
    w.str(sk['comment'])


# The enemy command string: collider, floor, weak point, guard, counter target, balloon, rush
# timing, mass, drag, start index and the moves (EnemyAction.SetCmd). The values are those the
# code itself starts with (EnemyAction.cs:180), with English balloon words.
ENEMY_CMD = ('cl2.7,3.05,0,0,b1.6,w-0.44,0.39,g-0.42,-0.02,0,ct-0.43,-0.07,'
             'l0.5,-0.0,Hop,Hop,at10,ac1,m0.1,d1,s2,'
             '/10,20,1.5/*3/0,0,1/-10,20,1.5/*3/0,0,1/')


def enemy(name, file, hp, ap, dp, rdp, spd, exp, money, drop, drop_per, drop2, drop2_per, kind,
          lv, skills=()):
    return dict(name=name, file=file, hp=hp, ap=ap, dp=dp, rdp=rdp, spd=spd, exp=exp,
                money=money, drop=drop, drop_per=drop_per, drop2=drop2, drop2_per=drop2_per,
                kind=kind, lv=lv, skills=skills)


EMPTY_ENEMY = dict(name='', file='', hp=0, ap=0, dp=0, rdp=0, spd=0, exp=0, money=0, drop=-1,
                   drop_per=0.0, drop2=-1, drop2_per=0.0, kind=0, lv=0, skills=())


def enemy_skill(name, act):
    # EnemySkill.Load after its Action: Name, UseNum, EmergePtn (0: at full TP, by EmergeHitPer),
    # EmergeHitPer, Emerge, Emerge2.
    return dict(name=name, act=act, use=1, ptn=0, per=100)


def write_enemy(w, e):
    # Enemy.Load
    cmd_str = ENEMY_CMD if e['name'] else ''
    w.str(e['name'])
    w.str(e['file'])
    w.str(cmd_str)
    for _ in range(5):
        w.str('')
    w.ints((100, e['hp'], 0, e['ap'], e['dp'], e['rdp'], e['spd'], e['exp'], e['money'],
            e['drop']))
    w.double(e['drop_per'])
    w.int(e['drop2'])
    w.double(e['drop2_per'])
    w.point((0, 0))
    w.ints([0] * 10)
    # Kind, LV, Former, SelDP, ValueDP, SelHP, ValueHP, TurnNum, RushTime, DamageType
    w.ints((e['kind'], e['lv'], 0, 0, 0, 0, 0, 0, 0, 0))
    w.double(0.0)
    w.ints((0, 0, 0, 0))
    w.int(len(e['skills']))
    for s in e['skills']:
        write_action(w, s['act'])
        w.str(s['name'])
        w.ints((s['use'], s['ptn'], s['per'], 0, 0))
    for _ in range(4):
        w.point((0, 0))


# ---------------------------------------------------------------------------------------------
# Event block (EventCtr.Load), used by the map files and the common events
# ---------------------------------------------------------------------------------------------

def page(chara=-1, dir=DOWN, emerge=ALWAYS, boot=TALK, type=NORMAL, emerge_data=0, type_data=0,
         commands=()):
    return dict(chara=chara, dir=dir, emerge=emerge, boot=boot, type=type,
                emerge_data=emerge_data, type_data=type_data, commands=list(commands))


def event(number, x, y, *pages):
    return dict(number=number, pos=(x, y), pages=pages)


def write_events(w, events):
    w.int(len(events))
    for ev in events:
        w.int(ev['number'])
        w.point(ev['pos'])
        w.int(0)                    # m_nType: 0 NORMAL
        w.int(0)                    # m_nData (REFER target)
        w.point((0, 0))             # m_ptModify
        w.ints([0] * 6)             # m_nReserved, m_nWork[5]
        w.int(len(ev['pages']))
        for p in ev['pages']:
            w.ints((p['chara'], p['dir'], p['emerge'], p['boot'], p['type'], p['emerge_data'],
                    p['type_data']))
            w.point((0, 0))         # TypeData2
            w.int(len(p['commands']))
            for c in p['commands']:
                write_command(w, c)
    w.int(2000)                     # terminator


# ---------------------------------------------------------------------------------------------
# The content
# ---------------------------------------------------------------------------------------------

# Switches
SW_STARTED, SW_TALKED, SW_BEAST_GONE, SW_ALLY_JOINED, SW_SAGE_GIFTS = 0, 1, 2, 3, 4
SWITCH_NAMES = {SW_STARTED: 'opening done', SW_TALKED: 'talked to Mira',
                SW_BEAST_GONE: 'giant rabbit beaten', SW_ALLY_JOINED: 'Rob in the party',
                SW_SAGE_GIFTS: 'sage gave the charm and radio'}

# Characters in Chip/chara (12 x 8 cells: 3 frames x 4 directions each, 4 characters a row band)
HERO, MIRA, MERCHANT, CRYSTAL, GIANT, ROB, SAGE, ELDER = range(8)

# Face 0 = Face/faces: cell 0 Mira, 1 Mira smiling, 2 elder, 3 sage
FACE = 0

# Items
POTION, SMOKE_BALL, WARP_WING, ESCAPE_ROPE, SEEK_LENS, RABBIT_FUR = 0, 1, 2, 3, 4, 5
SHORT_BOW, LONG_BOW, WOOD_SHIELD, IRON_SHIELD, LEATHER_CAP, LEATHER_VEST, LUCKY_CHARM = range(6, 13)
POWER_RING = 13
BOW_GEM, ARMOR_GEM, PRISM_GEM = 500, 501, 502

# Item effects (Eff, compared with Item.Target; Chara.TARGET)
INC_HP, INC_DEF, HP_SLIP, ENEMY_RUNAWAY, BOSS_RECOVERY = 20, 23, 28, 60, 90
INC_ATK = 22
WARP_MAP, WARP_FLOAT, TRE_SEEK = 50, 51, 52
STR_TO_BASE, STR_TO_LEG, STR_TO_ADD = 100, 101, 102
# Item.m_nUse: 0 anywhere, 1 battle only (USE_NG_MAP_1), 2 map and battle, 3 nowhere (USE_NG_MAP_3)
USE_ANY, USE_BATTLE, USE_BOTH, USE_NONE = 0, 1, 2, 3
# Item.m_nType: 0 bow, 1 shield, 2 head, 3 body, 4 accessory, 5 tool, 6 material (sell-all)
WEAPON, SHIELD, HEAD, BODY, ACCESSORY, TOOL, MATERIAL = range(7)

ITEMS = {
    POTION: item('Potion', TOOL, 10, 5, USE_BOTH, icon=0,
                 act=action(INC_HP, 30, msgs=('%n drinks a potion.', 'HP restored.', '')),
                 comment='Restores 30 HP.'),
    SMOKE_BALL: item('Smoke Ball', TOOL, 30, 15, USE_BATTLE, icon=1,
                     act=action(ENEMY_RUNAWAY, msgs=('%n throws a smoke ball!', '', '')),
                     comment='Drives an enemy away. Battle only.'),
    WARP_WING: item('Warp Wing', TOOL, 40, 20, icon=2, act=action(WARP_MAP),
                    comment='Flies to a warp point you have found.'),
    ESCAPE_ROPE: item('Escape Rope', TOOL, 20, 10, icon=3, act=action(WARP_FLOAT),
                      comment='Leads you out of the field.'),
    SEEK_LENS: item('Seek Lens', TOOL, 30, 15, icon=4, act=action(TRE_SEEK),
                    comment='Shows the closed chests of this place.'),
    RABBIT_FUR: item('Rabbit Fur', MATERIAL, 0, 8, USE_NONE, icon=5, comment='Sells well.'),
    SHORT_BOW: item('Short Bow', WEAPON, 50, 25, equip=8, icon=6, comment='Attack 8.'),
    LONG_BOW: item('Long Bow', WEAPON, 120, 60, equip=14, icon=7, comment='Attack 14.'),
    WOOD_SHIELD: item('Wood Shield', SHIELD, 40, 20, equip=3, icon=8, comment='Defence 3.'),
    IRON_SHIELD: item('Iron Shield', SHIELD, 100, 50, equip=6, icon=9, comment='Defence 6.'),
    LEATHER_CAP: item('Leather Cap', HEAD, 40, 20, equip=2, icon=10, comment='Defence 2.'),
    LEATHER_VEST: item('Leather Vest', BODY, 80, 40, equip=4, icon=11, comment='Defence 4.'),
    LUCKY_CHARM: item('Lucky Charm', ACCESSORY, 60, 30, icon=12, act=action(INC_DEF, 2),
                      comment='Defence +2.'),
    POWER_RING: item('Power Ring', ACCESSORY, 60, 30, icon=12, act=action(INC_ATK, 2),
                     comment='Attack +2.'),
    BOW_GEM: item('Bow Gem', TOOL, 50, 25, icon=13, act=action(STR_TO_BASE),
                  comment='Enhances your bow.'),
    ARMOR_GEM: item('Armor Gem', TOOL, 50, 25, icon=14, act=action(STR_TO_LEG),
                    comment='Enhances a shield or armour.'),
    PRISM_GEM: item('Prism Gem', TOOL, 80, 40, icon=15, act=action(STR_TO_ADD),
                    comment='Enhances any equipment.'),
}
ITEM_SHOP = [POTION, SMOKE_BALL, WARP_WING, ESCAPE_ROPE, SEEK_LENS, BOW_GEM, ARMOR_GEM, PRISM_GEM]
WEAPON_SHOP = [LONG_BOW, IRON_SHIELD, LEATHER_CAP, LEATHER_VEST, LUCKY_CHARM, POWER_RING]

# Skills, learnt at levels 1-3. Action.Value picks the battle effect (Battle.TickEffect):
# 0 hawk eye, 5 three arrows, 10 heal.
SKILLS = {
    0: skill('Hawk Eye', 30, 0, action(0, 0, msgs=('%n takes aim...', '', '')),
             'Shows the weak point.'),
    1: skill('Triple Shot', 60, 1, action(0, 5, msgs=('%n nocks three arrows!', '', '')),
             'Fires three arrows at once.'),
    2: skill('First Aid', 100, 2, action(0, 10, se_key='se030', effect='heal',
                                         msgs=('%n tends the wounds.', 'HP restored.', '')),
             'Heals half your HP.'),
}
SKILL_AT_LEVEL = {1: 0, 2: 1, 3: 2}
TRAITS = {0: ('Keen Eye', 35, 10, 'Hawk eye chance +10%.')}   # Target 35 = HAWK_EYE
TRAIT_AT_LEVEL = {3: 0}

WILD_RABBIT, GIANT_RABBIT = 0, 1
ENEMIES = {
    WILD_RABBIT: enemy('Wild Rabbit', 'rabbit.png', hp=24, ap=10, dp=4, rdp=2, spd=5, exp=12,
                       money=8, drop=RABBIT_FUR, drop_per=50.0, drop2=POTION, drop2_per=10.0,
                       kind=0, lv=1),
    # The last boss: file "boss" gives it two paws with HP of their own (EnemyAction.cs:305-350);
    # its skills 0 and 1 are the paws' attacks, 2 regrows a lost paw (Battle.LastBossHandSkill);
    # after the paws the highest slot with a chance is its own skill (Battle.EnemySkill): 3 poisons.
    GIANT_RABBIT: enemy('Giant Rabbit', 'boss.png', hp=60, ap=14, dp=6, rdp=4, spd=6, exp=40,
                        money=50, drop=POTION, drop_per=100.0, drop2=-1, drop2_per=0.0,
                        kind=2, lv=3,
                        # An enemy skill on target 20 takes the hero's HP (Battle.cs:2644)
                        skills=(enemy_skill('Right Paw', action(INC_HP, -6, se_key='se034',
                                                                msgs=('The right paw swipes!',
                                                                      '', 'It missed.'))),
                                enemy_skill('Left Paw', action(INC_HP, -6, se_key='se034',
                                                               msgs=('The left paw swipes!',
                                                                     '', 'It missed.'))),
                                enemy_skill('Regrow', action(BOSS_RECOVERY,
                                                             msgs=('A paw grows back!', '',
                                                                   ''))),
                                # Target 28 with a minus value: poisoned, 2 HP lost every 5 s
                                enemy_skill('Poison Bite', action(HP_SLIP, -2, se_key='se034',
                                                                  msgs=('The giant rabbit bites!',
                                                                        '%n is poisoned.',
                                                                        'It missed.'))))),
}

# Encounter group 0 of EmergeCtr table 0: percent per step past the threshold, enemy ids.
EMERGE_GROUPS = {0: (25, [WILD_RABBIT])}

# Treasure slots: (item id or -3 money, amount)
TREASURES = {0: (POTION, 0), 1: (-3, 100), 2: (LEATHER_CAP, 0), 3: (RABBIT_FUR, 0)}

SAVE_POINTS = {0: ('Town Crystal', 'town', (7, 8), 'The crystal in the square.')}
REVIVAL_POINTS = {0: ('town', (5, 8)),      # after a lost battle
                  1: ('town', (5, 11))}     # the escape rope's destination
WARPS = {0: ('Willow Town', 'town', (3, 4)), 1: ('North Field', 'field', (5, 11))}

START_MAP, START_POS = 'town', (5, 8)


def ability(lv):
    """Ability tables (the same for all four rows): HP, TP, STR, TGH, RES, SPD, EXP, NeedCount."""
    return dict(hp=30 + 5 * lv, tp=0, str=10 + 2 * lv, tgh=5 + lv, res=5 + lv, spd=5 + lv,
                exp=10 * (lv - 1) * lv if lv >= 1 else 0, need=0)


# Scenes: 0 the sage's tale (EV_SET_TOPIC 0), 3 played after a lost battle (Battle.cs:3162).
STEP_TOPIC, STEP_KEY_WAIT, STEP_FILTER = 0, 1, 2
TOPIC_AREA = (70, 200, 470, 500)
DIM = (STEP_FILTER, ((0, 0, 540, 960), 50, 0xFF000000))
SCENES = {
    0: [DIM, (STEP_TOPIC, 'story0.png'), (STEP_KEY_WAIT, None),
        (STEP_TOPIC, 'story1.png'), (STEP_KEY_WAIT, None)],
    3: [DIM, (STEP_TOPIC, 'lose.png'), (STEP_KEY_WAIT, None)],
}


def common_events():
    # 5: the warp wing's destination (Rpg.MenuPages.cs:108-121); 6: the escape rope (Rpg.ShopAndItems.cs:609);
    # 9: a tap on the radio (Rpg.Input.cs:96). Child 0 of each runs.
    back_to_town_revival = cmd(EV_SET_REVIVAL_SPOT, 0x100 | DOWN, 0)
    return [
        event(5, 5, 0, page(commands=[se('se026'), cmd(EV_REVIVAL), back_to_town_revival])),
        event(6, 6, 0, page(commands=[cmd(EV_SET_REVIVAL_ESCAPE), se('se026'), cmd(EV_REVIVAL),
                                      cmd(EV_RESET_ESCAPE), back_to_town_revival])),
        event(9, 9, 0, page(commands=[se('se021'), cmd(EV_SWITCH_PT)])),
    ]


COMMON_EVENT_NAMES = {5: 'warp', 6: 'escape', 9: 'radio'}


# ---- Maps ------------------------------------------------------------------------------------

# Chip ids of Chip/tiles (walkable: grass, tall grass, path, pad)
GRASS, TREE, TALL_GRASS, PATH, WATER, WALL, PAD, STONE = range(8)
WALKABLE = {GRASS, TALL_GRASS, PATH, PAD}
CHIP_COUNT = 8
CHARA_CELLS = (12, 8)


def grid(rows):
    legend = {'.': GRASS, 'T': TREE, ',': TALL_GRASS, '=': PATH, '~': WATER, '#': WALL,
              'o': PAD, 'S': STONE}
    return [[legend[ch] for ch in row] for row in rows]


TOWN_ROWS = [
    'TTTTTTTTTTT',
    'T.........T',
    'T.........T',
    'T~~S......T',
    'T.~.......T',      # (1, 4): a grass islet in the pond that no route reaches
    'T~...=....T',
    'T....=....T',
    'T....=....T',
    'T=========T',
    'T....=....T',
    'T....=....T',
    'To...=....T',
    'TTTTToTTTTT',
]

FIELD_ROWS = [
    'TTTTTTTTTTT',
    'T.........T',
    'T....=....T',
    'T....=....T',
    'T....=....T',
    'T.,,,,,,,.T',
    'T.,,,,,,,.T',
    'T.,,,,,,,.T',
    'T.,,,,,,,.T',
    'T.,,,,,,,.T',
    'T....=....T',
    'T....=....T',
    'TTTTToTTTTT',
]


def town_events():
    mira = [
        cmd(EV_EVENT_TURN, 0),
        judge(JG_SWITCH_ON, SW_TALKED),
        cmd(EV_JUDGE_JUMP, text='again'),
        text('Welcome to Willow, traveller!\nMay I ask your name?$Mira', FACE, 0),
        cmd(EV_NAME_PAD),
        text('%n... what a fine name!$Mira', FACE, 1),
        cmd(EV_EMOTION, 1, 0, pt=(1200, 200)),
        text('Shall I tell you about the field?$Mira', FACE, 0),
        *select(('Yes', [text('Wild rabbits hide in the tall grass.\n'
                              'A giant one blocks the north.$Mira', FACE, 0)]),
                ('No', [text('Come back any time.$Mira', FACE, 1)])),
        switch_on(SW_TALKED),
        cmd(EV_JUMP, text='end'),
        label('again'),
        text('Good luck, %n!$Mira', FACE, 1),
        label('end'),
    ]
    # The banner hidden while he speaks; then the full-screen ad, one per 300 s (Rpg.EventScenes.cs:1067-1073).
    elder_waiting = [
        cmd(EV_EVENT_TURN, 0),
        cmd(EV_BANNER_AD_HIDE),
        text('A giant rabbit roams the north field.\nPlease drive it away, %n.$Elder', FACE, 2),
        cmd(EV_BANNER_AD_SHOW),
        cmd(EV_FULL_AD_SHOW),
    ]
    elder_thanks = [
        cmd(EV_EVENT_TURN, 0),
        text('You drove the giant rabbit away!\nWillow is safe. Thank you.$Elder', FACE, 2),
        text('Will you end your journey here?$Elder', FACE, 2),
        *select(('Yes', [cmd(EV_SAVE, 0), cmd(EV_ENDING)]),
                ('No', [text('Then rest well, hunter.$Elder', FACE, 2)])),
    ]
    sage = [
        cmd(EV_EVENT_TURN, 0),
        text('Listen to the tale of our town.$Sage', FACE, 3),
        cmd(EV_SET_TOPIC, 0),
        cmd(EV_LOAD_IMAGE, 0, 20, 'crest.png'),
        cmd(EV_SET_IMAGE, 0, -1, '0', (270, 300)),
        cmd(EV_FADE_IMAGE, 0, 1, pt=(100, 1000)),
        text('This crest guards Willow.$Sage', FACE, 3),
        cmd(EV_FADE_IMAGE, 0, 1, pt=(0, 500)),
        cmd(EV_ERASE_IMAGE, 0),
        text('Take this charm: tap it to hurry time.\n'
             'And this radio: tap it to walk as my twin.$Sage', FACE, 3),
        cmd(EV_SET_TOGGLE, 0, 0, 'toggle', (490, 110)),
        cmd(EV_SET_ELSE_PT, SAGE, -1, pt=(8, 2)),
        cmd(EV_SET_RADIO, 330, 110, 'radio', (410, 110)),
        switch_on(SW_SAGE_GIFTS),
    ]
    sage_after = [
        cmd(EV_EVENT_TURN, 0),
        text('Use the charm and the radio well.$Sage', FACE, 3),
    ]
    rob = [
        cmd(EV_EVENT_TURN, 0),
        text("I'm Rob, a hunter too.\nShall I come along?$Rob"),
        *select(('Yes', [cmd(EV_JOIN_PARTY, ROB), switch_on(SW_ALLY_JOINED),
                         text('Rob joined the party!')]),
                ('No', [text('Maybe later.$Rob')])),
    ]
    rob_leaves = [
        text("I'll wait here for you.$Rob"),
        cmd(EV_OUT_PARTY),
        switch_off(SW_ALLY_JOINED),
    ]
    opening = [
        cmd(EV_CHANGE_CHARA_ID, -2),
        bgm('bgm000'),
        cmd(EV_CHANGE_MONEY, 200),
        cmd(EV_SKILL_OK),
        cmd(EV_RAPID_OK),
        cmd(EV_COUNTER_OK),
        cmd(EV_MELD_OK),
        cmd(EV_SET_PURPOSE, text='Drive the giant rabbit out of the north field.'),
        switch_on(SW_STARTED),
        text('You have come to the town of Willow.\nTalk to the people here.'),
    ]
    return [
        event(0, 5, 8,
              page(dir=LEFT, boot=AUTO, commands=opening),
              page(emerge=SWITCH, emerge_data=SW_STARTED)),
        event(1, 3, 6, page(MIRA, commands=mira)),
        event(2, 5, 2,
              page(ELDER, commands=elder_waiting),
              page(ELDER, emerge=SWITCH, emerge_data=SW_BEAST_GONE, commands=elder_thanks)),
        event(3, 2, 10, page(MERCHANT, RIGHT, commands=[
            cmd(EV_EVENT_TURN, 0),
            text('Welcome! Take a look.$Merchant'),
            shop(ITEM_SHOP, weapons=False)])),
        event(4, 8, 10, page(MERCHANT, LEFT, commands=[
            cmd(EV_EVENT_TURN, 0),
            text('The finest bows in town.$Smith'),
            shop(WEAPON_SHOP, weapons=True)])),
        event(5, 7, 8, page(CRYSTAL, type=SAVE_POINT, commands=[
            text('A save crystal glows.\nRecord your journey?'),
            *select(('Yes', [cmd(EV_RECOVER), cmd(EV_SAVE, 0),
                             text('Your journey was recorded.')]),
                    ('No', []))])),
        event(6, 1, 1, page(type=TREASURE, type_data=0)),
        event(7, 9, 1, page(type=TREASURE, type_data=1)),
        event(8, 3, 3, page(commands=[
            text('An old warp stone hums.\nA Warp Wing can now bring you here.'),
            se('se026'),
            cmd(EV_WARP_ON, 0),
            text('The stone shows you a map of the town.'),
            cmd(EV_MINI_MAP)])),
        event(9, 9, 5,
              page(SAGE, LEFT, commands=sage),
              page(SAGE, LEFT, emerge=SWITCH, emerge_data=SW_SAGE_GIFTS, commands=sage_after)),
        event(10, 7, 4,
              page(ROB, commands=rob),
              page(emerge=SWITCH, emerge_data=SW_ALLY_JOINED, boot=STEP, commands=rob_leaves)),
        event(11, 1, 11, page(boot=STEP, commands=[se('se026'), move('', 9, 2)])),
        # The field's entrance tile (5, 11) is a step-on event too: it runs when this one ends.
        event(12, 5, 12, page(boot=STEP, commands=[
            se('se019'),
            move('field', 5, 11),
            bgm('bgm004'),
            cmd(EV_LOAD_ENEMY)])),
    ]


def field_events():
    giant = [
        text('Grrrr!$Giant Rabbit'),
        cmd(EV_BATTLE, GIANT_RABBIT, -1, pt=(0, 110)),   # type 0; hawk eye and counter allowed
        judge(JG_BATTLE_WIN),
        cmd(EV_JUDGE_NOT_JUMP, text='lost'),
        switch_on(SW_BEAST_GONE),
        text('The giant rabbit runs off into the hills!\nTell the elder.'),
        cmd(EV_AUTO_SAVE),
        cmd(EV_JUMP, text='end'),
        label('lost'),
        cmd(EV_RECOVER),
        text('You stagger back, bruised but alive.'),
        label('end'),
    ]
    return [
        event(0, 5, 12, page(boot=STEP, commands=[
            se('se019'),
            cmd(EV_RESET_ESCAPE),
            move('town', 5, 11),
            bgm('bgm000')])),
        event(1, 5, 2,
              page(GIANT, commands=giant),
              page(emerge=SWITCH, emerge_data=SW_BEAST_GONE)),
        event(2, 9, 1, page(type=TREASURE, type_data=2)),
        # A material, the only one found without a battle: what the shops' sell-all buys.
        event(4, 1, 11, page(type=TREASURE, type_data=3)),
        # The entrance, where the town gate and the Warp Wing put the hero: after either, the step
        # check at the end of the script (Rpg.SaveAndEvents.cs:1232) runs it. The escape rope leads back to
        # revival point 1; the Warp Wing does not work while an escape point is set.
        event(3, 5, 11, page(boot=STEP, commands=[
            cmd(EV_SET_ESCAPE, 1, UP),
            cmd(EV_WARP_ON, 1)])),
    ]


MAPS = {
    'town': dict(area='Willow Town', bgm='bgm000', rows=TOWN_ROWS, free=(0, 0),
                 encounter=set(), events=town_events),
    'field': dict(area='North Field', bgm='bgm004', rows=FIELD_ROWS, free=(4, 10),
                  encounter={TALL_GRASS}, events=field_events),
}


# ---------------------------------------------------------------------------------------------
# File writers
# ---------------------------------------------------------------------------------------------

def write_game():
    w = Writer()

    # Header, start map and position, hero character index
    w.ints((0, 0, 0, 0))
    w.str(START_MAP)
    w.point(START_POS)
    w.point((-1, -1))
    w.int(HERO)
    w.bool(False)

    # Ability tables, interleaved per row
    for row in range(4):
        for key in ('hp', 'tp', 'str', 'tgh', 'res', 'spd', 'exp', 'need'):
            w.ints(ability(lv)[key] for lv in range(100))
    w.ints([0] * 200)                       # m_nEquipData
    w.ints(range(1000))                     # m_nSwitchID

    # EnemyCtr
    w.ints(range(256))
    enemies = [ENEMIES.get(i, EMPTY_ENEMY) for i in range(256)]
    for e in enemies:
        write_enemy(w, e)

    # ItemCtr
    w.ints(range(512))
    items = [ITEMS.get(i, EMPTY_ITEM) for i in range(512)]
    for it in items:
        write_item(w, it)

    # SkillCtr
    w.ints(range(64))
    skills = [SKILLS.get(i, EMPTY_SKILL) for i in range(64)]
    for sk in skills:
        write_skill(w, sk)

    # CharaticCtr
    w.ints(range(50))
    for i in range(50):
        name, target, value, comment = TRAITS.get(i, ('', 0, 0, ''))
        w.str(name)
        w.ints((target, value, 0))
        w.str(comment)

    # TreasureCtr
    w.int(len(TREASURES))
    for slot, (item_id, amount) in sorted(TREASURES.items()):
        w.ints((slot, item_id, amount))
        w.bool(True)                        # closed
    w.int(2000)

    # EmergeCtr: identity ids, then table 0 and table 1 (unused)
    w.ints(range(200))
    for table in range(2):
        for i in range(200):
            per, ids = EMERGE_GROUPS.get(i, (0, [])) if table == 0 else (0, [])
            w.ints((per, len(ids)))
            w.ints((ids + [0] * 5)[:5])
            w.ints([0] * 5)

    # FaceCtr
    w.ints(range(100))
    faces = ['faces.png'] + [''] * 99
    for name in faces:
        w.str(name)

    # SavePointCtr
    for i in range(50):
        name, map_name, pos, comment = SAVE_POINTS.get(i, ('', '', (0, 0), ''))
        w.str(name)
        w.str(map_name)
        w.point(pos)
        w.point((-1, -1))
        w.str(comment)

    # RevivalPointCtr
    for i in range(100):
        map_name, pos = REVIVAL_POINTS.get(i, ('', (0, 0)))
        w.str(map_name)
        w.point(pos)
        w.point((-1, -1))

    # WarpCtr: the id table is used (GetRealWarpID), so identity
    w.ints(range(30))
    for i in range(30):
        name, map_name, pos = WARPS.get(i, ('', '', (0, 0)))
        w.str(name)
        w.str(map_name)
        w.point(pos)
        w.point((-1, -1))

    # CommonEventCtr: event block, then 50 names
    write_events(w, common_events())
    names = [COMMON_EVENT_NAMES.get(i, '') for i in range(50)]
    for name in names:
        w.str(name)

    # Start character: part A (Chara.InitialLoad), part B (Chara.Load)
    w.ints([0] * 5)                         # SelHP, SelSTR, SelTGH, SelRES, SelSPD: row 0
    w.ints(SKILL_AT_LEVEL.get(lv, -1) for lv in range(101))
    w.ints(TRAIT_AT_LEVEL.get(lv, -1) for lv in range(101))

    write_chara(w)

    # The throw-away second character ("キャラ3")
    write_chara(w)

    # Scenes, scene ids, 50 dropped strings
    for i in range(50):
        write_scene(w, SCENES.get(i, []))
    w.ints(range(50))
    for _ in range(50):
        w.str('')

    # Effect stock
    for _ in range(100):
        write_action(w, EMPTY_ACTION)

    # Switch names: Text(1000)
    w.int(1000)
    names = [SWITCH_NAMES.get(i, '') for i in range(1000)]
    for name in names:
        w.str(name)

    return w.buf


def write_chara(w):
    """Chara.Load: the hero Robin at level 1 with potions, a short bow and a wood shield."""
    name = 'Robin'
    w.bool(True)                            # Normal
    w.int(0)                                # ID
    w.bool(True)                            # Male
    w.str(name)
    w.ints((1, 0, 0, 0, 0, 0, 0, 0, 0, 0))  # LV 1; the rest comes from SetAdjustStatus
    own = {0: (POTION, 3)}
    for i in range(100):
        item_id, num = own.get(i, (-1, 0))
        w.ints((item_id, num, 0))
    equip = {WEAPON: SHORT_BOW, SHIELD: WOOD_SHIELD}
    for slot in range(6):
        w.ints((equip[slot], 1, 0) if slot in equip else (-1, 0, 0))
    w.ints([0] * 64)                        # skills gained
    w.ints([0] * 50)                        # traits gained
    w.ints([-1] * 5)                        # SetItemTbl
    w.ints([-1] * 5)                        # SetSkillTbl


def write_scene(w, steps):
    # Scene.Load: Type, Turn, Key, step count, steps (Step.Load: Type, Data, payload)
    w.ints((0, 0))
    w.str('')
    w.int(len(steps))
    for kind, payload in steps:
        w.ints((kind, 0))
        if kind == STEP_TOPIC:
            # Topic.Load: Image, Area, Type, no texts, no pictures
            w.str(payload)
            w.rect(TOPIC_AREA)
            w.ints((0, 0, 0))
        elif kind == STEP_FILTER:
            # Filter.Load: Area, Per, colour, Bore, Type, Bore rect, Band, Round
            area, per, argb = payload
            w.rect(area)
            w.int(per)
            w.color(argb)
            w.bool(False)
            w.int(0)
            w.rect((0, 0, 0, 0))
            w.ints((0, 0))


def write_map(name):
    m = MAPS[name]
    chips = grid(m['rows'])
    cy, cx = len(chips), len(chips[0])
    events = m['events']()

    w = Writer()
    w.double(1.0)
    w.str(m['area'])
    w.str(m['bgm'])
    w.color(0xFF000000)
    names = ('tiles.png', 'tiles_up.png', 'chara.png', '')
    for s in names:
        w.str(s)
    w.point((CHIP_COUNT, 1))                # m_sizeMapCell (unused)
    w.point((2, 1))                         # m_sizeMapCell2 (unused)
    w.point(CHARA_CELLS)                    # character sheet columns, rows
    w.ints((1, 1))                          # 3-frame characters
    w.int(0)                                # m_nChrArea
    w.point((cx, cy))

    # Chip grid: int16 [2cy, 2cx]; only [2y, 2x] is read, all four are filled.
    for y2 in range(cy * 2):
        for x2 in range(cx * 2):
            w.raw(struct.pack('<h', chips[y2 // 2][x2 // 2]))
    w.raw([255] * (cx * cy))                # upper layer: none
    w.ints(m['free'])                       # encounter step window
    w.raw(0 if chips[y][x] in m['encounter'] else 255 for y in range(cy) for x in range(cx))
    w.raw([0] * (cx * cy))                  # mini-map area 0 everywhere
    write_events(w, events)
    w.int(50)                               # Text(50), discarded
    for _ in range(50):
        w.str('')

    return w.buf


def write_move():
    w = Writer()
    w.ints(1 if i in WALKABLE else 0 for i in range(1024))
    w.int(1)                                # one battle background
    backgrounds = ('plain.png', '', '', '', '')
    for s in backgrounds:
        w.str(s)
    w.ints([0] * 5)
    w.raw([0] * 1024)                       # every chip fights on background 0
    w.raw([0] * 4096)
    return w.buf


def write_move_up():
    w = Writer()
    w.ints([0] * 256)                       # no upper chips are placed
    return w.buf


def save(path, data):
    full = os.path.join(HERE, path)
    os.makedirs(os.path.dirname(full), exist_ok=True)
    with open(full, 'wb') as f:
        f.write(data)
    print('%-22s %7d bytes' % (path, len(data)))


def main():
    save('Data/game.bytes', write_game())
    for name in MAPS:
        save('Data/%s.bytes' % name, write_map(name))
    save('Move/tiles.bytes', write_move())
    save('Move/tiles_up.bytes', write_move_up())


if __name__ == '__main__':
    main()
