/// <summary>
/// Enumerations used across the program for battle phases, card kinds, buffs and effects, character
/// and enemy names, game and input modes, item grades and types, plot and talk keys, effects,
/// warning colours and window kinds. DialogView casts a number to CharName and shows the member's
/// identifier, so the order of CharName fixes which index gives which name. In EnemyName, None is
/// the same value as Null, both 0; CardType's Null takes 3, and PlotName's 主线 is fixed at 20.
/// </summary>
public enum BattlePace
{
    StartTurn, BaseCard, Miji, FightAnim,TurnOver
}

public enum CardBuff
{
    LifeSteal,NeiliSteal,TiliSteal,Poisoned,Weaken,Shield
}

public enum CardSpecial
{
    None,DrawBlood,Cleanse
}


public enum CardType
{
    Attack = 0, Defense = 1, Miji = 2, Null,

}
public enum CharName
{
    凌无厌, 神秘老者, 唐门追兵, 干瘦老者, 红衣客商, 草药商人, 店小二, 官差, 小姑娘, 神秘声音, 中年乡绅, 曲班老板, 女子, 看客甲, 看客乙, 铁匠, 胭脂, 海孤帆,武者一,武者二,官差二,海夫人,孤儿小偷,炊饼店老板,皮货商人,药仙
}

public enum EnemyName
{
    Null,
    None = Null,
    受伤的豹子,
    毒蜂,
    妖兽鳄鱼,
    峨嵋灵猴,
    彩雪蛛,
    白羽之鹰,
    血猿王,
    黑鹭大师,
    唐门追兵,
    曲戏老板,
    孤儿小偷,
    放水的海铁匠
}
public enum GameMode {
    Anim,Normal,StartMenu,PauseMenu,Window,Over,Plot,Battle
}
public enum ItemLevel
{
    white,green,blue,purple
}

public enum ItemType
{
    Medicine,
    Food,
    MiJi,
    Speical,
}

public enum OperMode
{
    DragingCard,Normal,Reviewing
}
public enum Platform
{
    Android, PC
}

public enum PlotName { 
孤儿小偷,豹子皮,鲫鱼,药仙开启,铁匠试刀,铁匠单挑,主线=20
}
public enum StatType
{
    Weak,Strong,Filled,Couraged,Energetic,Poisoned,Shield
}

public enum TalkID {
    测试,初见铁拐李,第一章主角苏醒,第二章梦醒时分,第二章唐门追兵1,第二章唐门追兵2,第三章初遇花已老,第四章酒馆流言,第五章通缉榜,第六章久寻不见,第七章初遇花思子,第八章森林血战1,第八章森林血战2,第九章铁匠海孤帆,第十章胭脂姑娘,第十一章去武馆,第十二章武馆盯梢,第十三章真名海孤帆,第十四章中秋之夜,连续剧情_孤儿小偷_1,连续剧情_孤儿小偷_2,连续剧情_孤儿小偷_3,连续剧请_卖豹皮1,连续剧请_卖豹皮2,连续剧请_鲫鱼1,连续剧请_鲫鱼2,随机剧情_海铁匠之战1,随机剧情_海铁匠之战2,随机剧情_海铁匠锻刀,连续剧情_开启药仙1,连续剧情_开启药仙2,连续剧情_开启药仙3,连续剧情_开启药仙4
}

public enum VFXName
{
    Blade,
    Blood ,
    CraftingFlare
}


public enum WarningColor
{
    Red,Gold,Recipe,white,blue
}
public enum WindowType
{
    NULL,Market,Milin,WuGuan, HanTan,Inventory ,Crafting , BackTrail,Bar , BlackSmith ,Doctor ,Elder ,Sleep 
}
