/*
 * Holds the player's run state (health, hunger, money, the neiLi and tiLi pools, day and action
 * counters, status stats, deck, recipes, owned items and plot progress) and the rules for changing
 * each value. Init seeds a new run and points static hooks at TakeDamage and GetStat. LoadData
 * then writes a save into that state and expects the stats object and the emptied collections from
 * Init to exist. Item changes go through GetItem and RemoveItem, which keep the ownedItems total
 * and the per-type tables for miji, food and medicine in step. Several change methods clamp to a
 * range, and changes that affect the UI send EventManager events or refresh StatUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class GameData
{
    #region cache
    /// <summary>
    /// ChangeHealth keeps this within 0..maxHealth, while ChangeMaxHealth shifts it together with
    /// the cap.
    /// </summary>
    private int health;
    private int maxHealth;

    /// <summary>
    /// ChangeHunger keeps this within 0..maxHunger.
    /// </summary>
    private int hunger;
    private int maxHunger;

    private int money;

    //特殊生存数值
    private int neiLi; 
    /// <summary>
    /// ChangeTili and ChangeNeili keep the two pools within 0..their caps, and each spent action
    /// point adds one to both.
    /// </summary>
    private int tiLi;
    private int maxNeili;
    private int maxTili;
    #endregion

    private int currentDay;
    /// <summary>
    /// UseActionPoint takes one from this, and NextDay refills it to maxAction.
    /// </summary>
    private int currentAction;

    private EntityStat stats;

    #region 配方列表
    //配方列表
    private List<String> acquiredRecipe = new List<string>();
    #endregion

    #region 战斗牌库
    //基础牌库
    private List<BaseCard> baseCards = new List<BaseCard>();
    #endregion



    #region 已获得物品解锁词条缓存
    //持有物品词条解锁
    private List<string> ownedMiji = new List<string>();
    /// <summary>
    /// Master count per item id across every type; ownedFood and ownedMedi mirror the counts for
    /// their type, and ownedMiji holds each miji id once.
    /// </summary>
    private Dictionary<string, int> ownedItems = new Dictionary<string, int>();
    private Dictionary<string, int> ownedFood = new Dictionary<string, int>();
    private Dictionary<string, int> ownedMedi = new Dictionary<string, int>();
    /// <summary>
    /// GetMiji no longer adds a miji to ownedMiji once it is in this list.
    /// </summary>
    private List<string> learnedMiji = new List<string>();
    #endregion

    #region 剧情解锁cache
    private int mainPlotCurrentSeg = 0;
    /// <summary>
    /// Series plots that have started but not finished, mapped to the index of the next segment to
    /// play; FinishPlot removes the entry.
    /// </summary>
    private Dictionary<PlotName, int> currentSegInSeriesPlot = new Dictionary<PlotName, int>();
    private List<PlotName> finishedPlot = new List<PlotName>();
    #endregion

    #region 常态解锁词条
    private List<WindowType> unlockedButtons;
    #endregion

    /// <summary>
    /// Init sets this to 5 and LoadData does not touch it, so a loaded game keeps the value from
    /// Init.
    /// </summary>
    private int maxAction;

    #region Attribute
    public int Health { get => health; set => health = value; }
    public int MaxHealth { get => maxHealth; set => maxHealth = value; }
    public int Hunger { get => hunger; set => hunger = value; }
    public int MaxHunger { get => maxHunger; set => maxHunger = value; }
    public int Money { get => money; set => money = value; }
    public int Neili { get => neiLi; set => neiLi = value; }
    public int Tili { get => tiLi; set => tiLi = value; }
    public List<BaseCard> BaseCards { get => baseCards; set => baseCards = value; }
    public int CurrentDay { get => currentDay; set => currentDay = value; }
    /// <summary>
    /// Read-only from outside; Init is the only place in this class that creates it.
    /// </summary>
    public EntityStat Stats => stats;
    public int CurrentAction => currentAction;
    public List<String> AcquiredRecipe => acquiredRecipe;
    public Dictionary<string, int> OwnedItems => ownedItems;
    public int MaxNeili { get => maxNeili; set => maxNeili = value; }
    public int MaxTili { get => maxTili; set => maxTili = value; }
    public int MainPlotCurrentSeg { get => mainPlotCurrentSeg; set => mainPlotCurrentSeg = value; }
    public Dictionary<PlotName, int> CurrentSegInSeriesPlot { get => currentSegInSeriesPlot; set => currentSegInSeriesPlot = value; }
    public List<WindowType> UnlockedButtons { get => unlockedButtons; set => unlockedButtons = value; }
    public List<string> LearnedMiji => learnedMiji;
    public List<PlotName> FinishedPlot => finishedPlot;
    #endregion


    public void Init()
    {
        maxHealth = 100;
        health = 50;

        maxHunger = 100;
        hunger = 50;

        money = 0;

        maxNeili = maxTili = 10;
        neiLi = tiLi = 4;

        mainPlotCurrentSeg = 0;
        maxAction = 5;
        currentAction = 0;
        currentDay = 1;
        stats = new EntityStat();
        stats.takePoisonDmgAct = TakeDamage;//谨记 只有在load或者初始化时候会调用这里 如果修改需要去load部分修改
        // Collections are cleared in place, and LoadData relies on this so that its Add calls,
        // such as on currentSegInSeriesPlot, don't run into keys left from an earlier run.
        baseCards.Clear();

        //测试:初始添加卡组
        baseCards.Add(new BaseCard { cardType = CardType.Attack, value = 10 });
        baseCards.Add(new BaseCard { cardType = CardType.Attack, value = 20 });
        baseCards.Add(new BaseCard { cardType = CardType.Defense, value = 20 });
        baseCards.Add(new BaseCard { cardType = CardType.Defense, value = 15 });

        // LoadData later appends the saved window ids to this new list.
        UnlockedButtons = new List<WindowType>();
        acquiredRecipe.Clear();
        currentSegInSeriesPlot.Clear();
        finishedPlot.Clear();
        learnedMiji.Clear();

        ownedMiji.Clear();
        ownedItems.Clear();
        ownedMedi.Clear();
        ownedFood.Clear();

        // Enemy card damage in battle goes through TakeDamage, which skips the health event while
        // the game is in Battle mode.
        BattleSceneUI.EnemyDealCardDmgAct = TakeDamage;
        RegisterAction();
    }

    /// <summary>
    /// Scalar fields are overwritten, but stats, learnedMiji, unlockedButtons, the plot tables and
    /// the item tables are added to, so they should be empty from Init beforehand. baseCards and
    /// acquiredRecipe get new lists instead.
    /// </summary>
    public void LoadData(SavedData data)
    {
        //数值部分
        health = data.health;
        maxHealth = data.maxHealth;

        hunger = data.hunger;
        maxHunger = data.maxHunger;

        money = data.money;

        neiLi = data.neiLi;
        tiLi = data.tiLi;
        maxNeili = data.maxNeili;
        maxTili = data.maxTili;

        currentDay = data.currentDay;
        currentAction = data.currentAction;

        #region 内功剧情配方解锁 细节
        mainPlotCurrentSeg = data.mainPlotCurrentSeg;


        /*保证在配方载入的时候内功不会被以配方读*/
        {
            // A new list, so recipes held before the load are dropped rather than merged.
            acquiredRecipe = new List<string>();
            // Every saved code must be a key in AllItems that holds a SupplyInfo, or the lookup or
            // cast throws. Only codes whose itemLevel is above white are kept as recipes.
            foreach (string code in data.acquiredRecipe)
            {
                SupplyInfo item = (SupplyInfo)Singleton<DataBaseAccess>.Instance.AllItems[code];
                if (item.itemLevel > ItemLevel.white)
                {
                    acquiredRecipe.Add(code);
                }
            }
        }

        foreach (var miji in data.learnedMiji)
        {
            learnedMiji.Add(miji);
        }
        #endregion


        #region 玩家数值部分
        // Saved stat ids are cast back to StatType and stacked onto the stats object made in Init.
        foreach (var savedStat in data.entityState)
        {
            stats.AddStat((StatType)savedStat.id, savedStat.numbers);
        }
        #endregion

        #region 战斗牌库部分
        baseCards = new List<BaseCard>();
        foreach (var savedCard in data.baseCards)
        {
            // Card types are stored as ints and cast back to CardType, and the saved order is
            // kept.
            baseCards.Add(new BaseCard { cardType = (CardType)savedCard.id, value = savedCard.numbers });
        }
        #endregion

        #region 物品,词条查看部分
        foreach (ItemIDAndNum itemidandnum in data.ownedItems)
        {
            // Passing isHint as false rebuilds the per-type tables without calling AddRecipe, so
            // loading neither shows recipe messages nor changes acquiredRecipe.
            GetItem(itemidandnum.id, itemidandnum.numbers, false);
        }
        #endregion


        #region  窗口解锁词条部分
        foreach (int id in data.unlockedButtons)
        {
            unlockedButtons.Add((WindowType)id);
        }
        #endregion



        #region 剧情解锁部分
        foreach (IntIDandNum idnums in data.currentSegInSeriesPlot)
        {
            // Dictionary.Add throws on a duplicate key, so each plot may appear once in the save
            // and the table must start empty.
            currentSegInSeriesPlot.Add((PlotName)idnums.id, idnums.numbers);
        }
        foreach (int id in data.finshedPlot)
        {
            finishedPlot.Add((PlotName)id);
        }
        #endregion
    }

    /// <summary>
    /// Points the static EventCode.PlayerGettingStat hook at this instance's GetStat, so the last
    /// GameData to run Init owns the hook.
    /// </summary>
    private void RegisterAction()
    {
        EventCode.PlayerGettingStat = GetStat;

    }

    #region 血量扣除
    /// <summary>
    /// Poison and enemy card damage arrive here as a positive amount, which is negated before it is
    /// applied.
    /// </summary>
    private void TakeDamage(int amount)
    {
        ChangeHealth(-amount);
        if (Singleton<GameManager>.Instance.GameMode != GameMode.Battle)
        {
            EventManager.Instance.OnSendEvent(EventCode.OnUpdateHealth, null);
        }
    }

    /// <summary>
    /// Die is checked before the clamp, so it sees the raw value. Health 5 with amount -8 gives -3,
    /// calls Die, then clamps to 0. In Battle mode Die returns at once and health simply stays at
    /// 0.
    /// </summary>
    public void ChangeHealth(int amount)
    {
        health += amount;
        if (health <= 0)
        {
            Die();
        }
        health = Mathf.Clamp(health, 0, maxHealth);
    }

    #endregion

    #region 剧情触发数据
    public void LearnMiji(string id)
    {
        if (!learnedMiji.Contains(id))
        {
            learnedMiji.Add(id);
        }
    }
    public void FinishPlot(PlotName thePlot)
    {
        if (!finishedPlot.Contains(thePlot))
        {
            finishedPlot.Add(thePlot);
        }
        if (currentSegInSeriesPlot.ContainsKey(thePlot))
        {
            currentSegInSeriesPlot.Remove(thePlot);
        }

    }
    #endregion

    #region 死亡判定
    private void Die()
    {
        if(Singleton<GameManager>.Instance.GameMode == GameMode.Battle) //防止自己打死自己
        {
            return;
        }
        // Outside battle, reaching zero health ends the run through GameManager.
        Singleton<GameManager>.Instance.GameLose();
    }
    #endregion

    #region 最大血量
    /// <summary>
    /// Cap and current health move together with no clamp: 50/100 with +20 becomes 70/120.
    /// </summary>
    public void ChangeMaxHealth(int amount)
    {
        health += amount;
        maxHealth += amount;
    }
    #endregion

    #region 饥饿度相关计算
    /// <summary>
    /// The warning fires on every call that leaves hunger at 0, including further negative changes
    /// while hunger is already empty.
    /// </summary>
    public void ChangeHunger(int amount)
    {
        hunger += amount;
        hunger = Mathf.Clamp(hunger, 0, maxHunger);

        if (hunger == 0)
        {
            WarningMsgManager.Instance.ShowMsg("过度饥饿,睡觉将会扣除气血值", WarningColor.Red);
        }
    }
    /// <summary>
    /// Cap and current move together, so 50/100 with +10 becomes 60/110.
    /// </summary>
    public void ChangeMaxHunger(int amount)
    {
        maxHunger += amount;
        hunger += amount;
    }
    #endregion

    #region 剧情模块相关计算
    /// <summary>
    /// Inserts a new entry or overwrites the existing next-segment index of a started series plot.
    /// </summary>
    public void PartFinished_SeriesPlot(PlotName plotName, int currentSeg)
    {
        if (!currentSegInSeriesPlot.ContainsKey(plotName))
        {
            currentSegInSeriesPlot.Add(plotName, currentSeg);
        }
        else
        {
            currentSegInSeriesPlot[plotName] = currentSeg;
        }
    }

    #endregion

    #region 配方添加
    /// <summary>
    /// Duplicate codes are ignored, and the message is shown only the first time. The message reads
    /// the item's Name from AllItems, so the code must be a key there.
    /// </summary>
    public void AddRecipe(string recipe)
    {
        if (!acquiredRecipe.Contains(recipe))
        {
            acquiredRecipe.Add(recipe);
            WarningMsgManager.Instance.ShowMsg("获得配方： " + Singleton<DataBaseAccess>.Instance.AllItems[recipe].Name, WarningColor.Recipe);
        }
    }
    #endregion

    #region 金钱修改
    /// <summary>
    /// The sound plays for any positive amount, and the total is floored at 0, so money 5 with -8
    /// ends at 0.
    /// </summary>
    public void ChangeMoney(int amount)
    {
        money += amount;
        if (amount > 0)
        {
            Singleton<Sound>.Instance.PlayEffect("获得金钱", false);
        }
        if (money < 0)
        {
            money = 0;
        }
    }
    #endregion

    #region 内力体力修改
    public void ChangeNeili(int amount)
    {
        neiLi += amount;
        neiLi = Mathf.Clamp(neiLi, 0, maxNeili);
    }

    public void ChangeTili(int amount)
    {
        tiLi += amount;
        tiLi = Mathf.Clamp(tiLi, 0, maxTili);
    }

    /// <summary>
    /// Cap and current move together and only the cap is floored at 0: 10/4 with +3 becomes 13/7.
    /// </summary>
    public void ChangeMaxTili(int amount)
    {
        maxTili += amount;
        tiLi += amount;
        if (maxTili < 0)
        {
            maxTili = 0;
        }
    }

    /// <summary>
    /// Same rule as ChangeMaxTili, applied to neiLi.
    /// </summary>
    public void ChangeMaxNeili(int amount)
    {
        maxNeili += amount;
        neiLi += amount;
        if (maxNeili < 0)
        {
            maxNeili = 0;
        }
    }
    #endregion

    #region 回合结束
    /// <summary>
    /// The day advances and actions refill before OnGoingToNextDay is sent, so listeners read the
    /// new values. The per-day visited windows and the enemy flag are then reset, and the game
    /// saves only in Normal mode.
    /// </summary>
    public void NextDay()
    {
        currentDay++;
        RefreshActionValue();
        EventManager.Instance.OnSendEvent(EventCode.OnGoingToNextDay, null);
        Singleton<GameManager>.Instance.tempDataBlock.visitedWindow.Clear();
        Singleton<GameManager>.Instance.tempDataBlock.IsMetEnemy = false;

        if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            Singleton<GameManager>.Instance.SaveData();
    }
    #endregion

    #region 行动值
    public void UseActionPoint()
    {
        // Each spent action returns one neiLi and one tiLi up to their caps, sends both update
        // events, then advances the stats' turn and redraws StatUI through the callback.
        currentAction--;
        ChangeNeili(1);
        ChangeTili(1);
        EventManager.Instance.OnSendEvent(EventCode.OnUpdateTili, null);
        EventManager.Instance.OnSendEvent(EventCode.OnUpdateNeili, null);
        stats.OnTurnOver(()=> { StatUI.OnUpdateStat(Stats, true); });
    }
    /// <summary>
    /// Values at or below maxAction become maxAction and higher values are kept; with maxAction 5,
    /// 2 becomes 5 and 7 stays 7.
    /// </summary>
    private void RefreshActionValue()
    {
        if (currentAction <= maxAction)
        {
            currentAction = maxAction;
        }
        EventManager.Instance.OnSendEvent(EventCode.OnUpdateActionValue, null);
    }
    #endregion

    #region 状态类数据相关计算
    /// <summary>
    /// Also reached through EventCode.PlayerGettingStat; every stat method here redraws StatUI
    /// after the change.
    /// </summary>
    public void GetStat(StatType stat, int stack)
    {
        stats.AddStat(stat, stack);
        StatUI.OnUpdateStat(stats, true);
    }
    public void LostStat(StatType stat, int stack)
    {
        stats.LostStat(stat,stack);
        StatUI.OnUpdateStat(stats, true);
    }

    public void RemoveStat(StatType stat)
    {
        stats.RemoveStat(stat);
        StatUI.OnUpdateStat(stats, true);
    }
    /// <summary>
    /// Only Weak and Poisoned are removed here.
    /// </summary>
    public void ClearNegativeStat()
    {
        stats.RemoveStat(StatType.Weak);
        stats.RemoveStat(StatType.Poisoned);
        StatUI.OnUpdateStat(stats, true);
    }
    public void ClearStat()
    {
        stats.ClearAllStats();
        StatUI.OnUpdateStat(stats, true);
    }
    #endregion

    #region 述物部分
    /// <summary>
    /// Adds to the master count first, then to the table for the item's type; items of any other
    /// type only update ownedItems. The id must be a key in AllItems, or the type lookup throws
    /// after the count has already changed.
    /// </summary>
    public void GetItem(string id, int number, bool isHint = true)
    {
        #region 物品列表总表
        if (!ownedItems.ContainsKey(id))
        {
            ownedItems.Add(id, number);
        }
        else
        {
            ownedItems[id] += number;
        }
        #endregion

        #region 分类表
        ItemType itemType = Singleton<DataBaseAccess>.Instance.AllItems[id].type;
        switch (itemType)
        {
            case ItemType.MiJi:
                GetMiji(id);
                break;
            case ItemType.Food:
                GetFood(id, number, isHint);
                break;
            case ItemType.Medicine:
                GetMedi(id, number, isHint);
                break;
        }
        #endregion
    }

    /// <summary>
    /// A miji is kept once however many copies arrive, and skipped if it is already learned.
    /// </summary>
    public void GetMiji(string id)
    {
        if (!ownedMiji.Contains(id) && !learnedMiji.Contains(id))
        {
            ownedMiji.Add(id);
        }
    }
    public void GetMedi(string id, int number, bool isHint)
    {
        if (!ownedMedi.ContainsKey(id))
        {
            ownedMedi.Add(id, number);
        }
        else
        {
            ownedMedi[id] += number;
        }

        // Only food or medicine above white, gained with isHint set, becomes a recipe.
        if (isHint && Singleton<DataBaseAccess>.Instance.AllItems[id].itemLevel > ItemLevel.white)
        {
            AddRecipe(id);
        }


    }
    public void GetFood(string id, int number, bool isHint)
    {
        if (!ownedFood.ContainsKey(id))
        {
            ownedFood.Add(id, number);
        }
        else
        {
            ownedFood[id] += number;
        }

        if (isHint && Singleton<DataBaseAccess>.Instance.AllItems[id].itemLevel > ItemLevel.white)
        {
            AddRecipe(id);
        }
    }



    /// <summary>
    /// Takes units from the master count, dropping the key when the count reaches exactly 0, then
    /// updates the table for the item's type. A missing id logs and returns before either table
    /// changes.
    /// </summary>
    public void RemoveItem(string id, int numbers)
    {
        if (!OwnedItems.ContainsKey(id))
        {
            Debug.LogError("要删除的物品不存在");
            return;
        }
        int curNum = OwnedItems[id];
        if (curNum < numbers)
        {
            Debug.LogError("存在的物品不够你删的");
        }
        if (curNum == numbers)
        {
            OwnedItems.Remove(id);
        }
        else
        {
            OwnedItems[id] -= numbers;
        }

        ItemType itemType = Singleton<DataBaseAccess>.Instance.AllItems[id].type;
        switch (itemType)
        {
            case ItemType.MiJi:
                RemoveMiji(id, numbers);
                break;
            case ItemType.Food:
                RemoveFood(id, numbers);
                break;
            case ItemType.Medicine:
                RemoveMedi(id, numbers);
                break;
        }
    }

    /// <summary>
    /// The miji leaves ownedMiji entirely, since it is stored only once.
    /// </summary>
    public void RemoveMiji(string id, int numbers)
    {
        if (ownedMiji.Contains(id))
        {
            ownedMiji.Remove(id);
        }
    }
    public void RemoveMedi(string id, int numbers)
    {
        if (!ownedMedi.ContainsKey(id))
        {
            Debug.LogError("No Such Medi");
        }
        else
        {
            ownedMedi[id] -= numbers;
            // An exact zero removes the key, so the table lists only medicine still held.
            if (ownedMedi[id] == 0)
                ownedMedi.Remove(id);
            else if (ownedMedi[id] < 0)
            {
                Debug.LogError("something wrong check mediCache");
            }
        }

    }
    public void RemoveFood(string id, int numbers)
    {
        if (!ownedFood.ContainsKey(id))
        {
            Debug.LogError("No Such food");
        }
        else
        {
            ownedFood[id] -= numbers;
            // An exact zero removes the key, so the table lists only food still held.
            if (ownedFood[id] == 0)
                ownedFood.Remove(id);
            else if (ownedFood[id] < 0)
            {
                Debug.LogError("something wrong check foodCache");
            }
        }

    }

    /// <summary>
    /// These return the live collections, not copies.
    /// </summary>
    public List<string> OwnedMiji => ownedMiji;
    public Dictionary<string, int> OwnedFood => ownedFood;
    public Dictionary<string, int> OwnedMedi => ownedMedi;


    #endregion

}
