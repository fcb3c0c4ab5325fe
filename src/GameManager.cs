/*
 * Holds global game state and drives scene setup. Init picks the data folder, then creates the
 * event manager, the database loads, game data and scene control, and subscribes to sceneLoaded.
 * Each later scene load resets the event listeners and initialises that scene's UI. The game scene
 * then either loads saved data or starts from tempDataBlock. LoadScene, GameWin and GameLose are
 * the exits that trigger those loads.
 */
#region Header
using UnityEngine;
using UnityEngine.SceneManagement;
#endregion

/// <summary>
/// 全局游戏管理者，用于处理游戏状态
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public Platform platform;
    private SceneControl sceneControl;

    private UIManager uimanager;
    private UIManager_StartMenu uIManager_StartMenu;
    private GameMode gameMode;
    /// <summary>
    /// 游戏进度数据
    /// </summary>
    [SerializeField]
    private GameData gameData;
    
    public GameData GameData
    {
        get
        {
            return gameData;
        }

        set
        {
            gameData = value;
        }
    }
    
    /// <summary>
    /// 与选择菜单传递的数据
    /// </summary>
    public TempDataBlock tempDataBlock;


    private SaveLoadManager saveLoadManager;

    public GameMode GameMode
    {
        get
        {
            return gameMode;
        }
    }
    private bool isLoading;

    public string dataPathHead;
    protected override void Awake()
    {


        base.Awake();
        // Init runs only when Instance equals this object after base.Awake.
        if (Instance == this)
        {


            Init();
        }
    }

    void UponLoadInMenuScene()
    {
        ClearEvents();

        uIManager_StartMenu = GameObject.Find("Canvas").GetComponent<UIManager_StartMenu>();
        uIManager_StartMenu.Init();

        
        Sound.Instance.PlayBgMusic("开场");
    }


    void UponLoadInGameScene()
    {
        ClearEvents();

        gameData.Init();

        // LoadScene sets isLoading before the load. LoadData restores the save and then resets the
        // flag to false, so a later load without a save request starts fresh from tempDataBlock.
        if (isLoading)
        {
            LoadData();
        }
        else
        {
            gameData.CurrentDay = tempDataBlock.startDay;
            gameData.MainPlotCurrentSeg = tempDataBlock.currentMainPlotSeg;
        }

        uimanager = GameObject.Find("Canvas").GetComponent<UIManager>();

        uimanager.Init();

        var blackScreen = GameObject.Find("Canvas_Overlay").GetComponentInChildren<BlackScreenCtrl>(true);
        blackScreen.Init();


        // Sent after the event table was cleared above and after the UI and black screen were
        // initialised, so only listeners registered since the clear receive it.
        SendEvent(EventCode.EnterGameScene, null);


        Sound.Instance.PlayBgMusic("Eastern");
        tempDataBlock.IsMetEnemy = false;
    }

    public void ClearEvents()
    {
        EventManager.Instance.ClearEvents();
    }

    public void LoadData()
    {
        saveLoadManager.LoadData();
        isLoading = false;

    }

    public void SaveData()
    {
        saveLoadManager.SaveData();
    }

    public bool SaveDataExisted()
    {
        return saveLoadManager.SaveDataExisted();
    }


    public override void Init()
    {
        base.Init();

        if (platform == Platform.PC)
        {
            // dataPathHead must be set before DataBaseAccess.Init below, since each loader builds
            // its file path from it.
            dataPathHead = StaticData.streamAssetFolder_PC;
        }
        else
        {
            dataPathHead = StaticData.streamAssetFolder_Android;
        }



        saveLoadManager = this.GetComponent<SaveLoadManager>();
        this.transform.localScale = Vector2.one;
        EventManager eventManager = this.gameObject.AddComponent<EventManager>();
        eventManager.Init();

        GetComponent<DataBaseAccess>().Init();
        gameData = new GameData();

        // An existing tempDataBlock is kept, and a new one is made only when the field is null.
        if (tempDataBlock == null)
        {
            tempDataBlock = new TempDataBlock();
        }

        sceneControl = new SceneControl();

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Build index 0 is treated as the start menu, and every other scene goes through
        // game-scene setup.
        if (scene.buildIndex == 0)
        {
            UponLoadInMenuScene();
        }
        else
        {
            UponLoadInGameScene();
        }

    }


    public void ChangeGameMode(GameMode _gameMode)
    {
        Debug.Log("GameMode Change To" + _gameMode.ToString());
        this.gameMode = _gameMode;
    }

    public void GameWin()
    {
        ChangeGameMode(global::GameMode.Over);

        // Sets mode Over and shows the ending text over a black screen. When the black screen
        // finishes, it returns to the start menu with isLoading false.
        BlackScreenCtrl.Instance.ShowBlackScreen_WithText(StaticData.EndGameBlackSceneTime, StaticData.blackScreenFadingTime, "未完待续", () => { LoadScene(SceneControl.SceneName.StartMenu, false); });

    }

    public void GameLose()
    {
        ChangeGameMode(global::GameMode.Over);

        BlackScreenCtrl.Instance.ShowBlackScreen_WithText(StaticData.EndGameBlackSceneTime, StaticData.blackScreenFadingTime, "壮志未酬身先死\n长使英雄泪满襟", () => { LoadScene(SceneControl.SceneName.StartMenu, false); });
    }

    public void LoadScene(SceneControl.SceneName sceneName, bool isLoading)
    {
        this.isLoading = isLoading;
        // Only the Main scene waits for the black screen (blackScreenNextDayDuration) and loads
        // from its callback. Other scenes load at once.
        if (sceneName == SceneControl.SceneName.Main)
        {
            BlackScreenCtrl.Instance.ShowBlackScreen_NoText(StaticData.blackScreenNextDayDuration,
              () =>
              {
                  sceneControl.LoadScene(sceneName);
              });
        }

        else
        {

            sceneControl.LoadScene(sceneName);
        }

    }
}
