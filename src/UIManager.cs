/*
 * Builds the main game UI by initializing the base scene, the top panel, every location window,
 * the plot dialogue, the battle UI and the plot system, then listens for scene and battle events.
 * Entering the game scene fades in the background shader, then the base scene, and finally returns
 * to Normal mode and asks PlotSystem for a plot. Battle start and end switch the canvas scaler
 * between matching height and matching width.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBase
{
    private Material bgMat;

    private CanvasGroup baseScene;
    private TopMostPropertyPanel topMostPanel;

    private HanTanWindow hanTanWindow;

    private WuGuanWindow wuGuanWindow;
    private InventoryWindow inventoryWindow;
    private MarketWindow marketWindow;

    private CraftSystemWindow craftSystemWindow;

    private BarWindow barWindow;
    private DoctorWindow doctorWindow;
    private MilinWindow milinWindow;
    private BackMountWindow backMountWindow;
    private BlackSmithWindow blackSmithWindow;

    /// <summary>
    /// Assigned in the Inspector rather than found by name like the other children.
    /// </summary>
    [SerializeField] private BattleSceneUI battleSceneUI;

    private PlotTalk plotTalkSystem;
    private PlotSystem plotSystem;

    public override void Init()
    {
        base.Init();
        // Starts invisible so the fade after EnterGameScene reveals it.
        baseScene = transform.Find("BaseScene").GetComponent<CanvasGroup>();
        baseScene.alpha = 0;

        topMostPanel = transform.Find("TopMostProperties").GetComponent<TopMostPropertyPanel>();
        topMostPanel.Init();

        bgMat = transform.Find("BgImage").GetComponent<Image>().material;

        baseScene.GetComponent<BaseScene>().Init();

        InitWindows();

        // The true argument includes inactive children, so windows and the dialogue panel are
        // found even when disabled.
        plotTalkSystem = GetComponentInChildren<PlotTalk>(true);
        plotTalkSystem.Init();

        battleSceneUI.Init();

        plotSystem = transform.Find("PlotSystem").GetComponent<PlotSystem>();
        plotSystem.Init();

        RegisterEvent(EventCode.EnterGameScene);
        RegisterEvent(EventCode.StartBattle);
        RegisterEvent(EventCode.EndBattle);

        // A value of 0 scales the canvas to match screen width; battles switch it to 1, matching
        // height.
        GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
    }

    private void InitWindows()
    {
        hanTanWindow = GetComponentInChildren<HanTanWindow>(true);
        hanTanWindow.Init();

        wuGuanWindow = GetComponentInChildren<WuGuanWindow>(true);
        wuGuanWindow.Init();

        inventoryWindow = GetComponentInChildren<InventoryWindow>(true);
        inventoryWindow.Init();

        marketWindow = GetComponentInChildren<MarketWindow>(true);
        marketWindow.Init();

        craftSystemWindow = GetComponentInChildren<CraftSystemWindow>(true);
        craftSystemWindow.Init();

        barWindow = GetComponentInChildren<BarWindow>(true);
        barWindow.Init();

        doctorWindow = GetComponentInChildren<DoctorWindow>(true);
        doctorWindow.Init();

        milinWindow = GetComponentInChildren<MilinWindow>(true);
        milinWindow.Init();

        backMountWindow = GetComponentInChildren<BackMountWindow>(true);
        backMountWindow.Init();

        blackSmithWindow = GetComponentInChildren<BlackSmithWindow>(true);
        blackSmithWindow.Init();
    }

    private void FadeInBG()
    {
        // Tweens a local float from 0 to 1 over 2.5 seconds and writes it to the background
        // material's _ThreshHold on each update, keeping Anim mode until the tween ends and the
        // base scene is shown.
        float tempFloat = 0;
        GameManager.Instance.ChangeGameMode(GameMode.Anim);
        DOTween.To(() => tempFloat, 
            x => tempFloat = x, 1f, 2.5f)
            .OnComplete(() =>
            {
                ShowBaseScene();
                SendEvent(EventCode.GameStart);
            })
            .OnUpdate(() => {
                bgMat.SetFloat("_ThreshHold", tempFloat);
            });
    }

    private void ShowBaseScene()
    {
        baseScene.DOFade(1, 1f).OnComplete(() =>
        {
            // Only after the one-second base scene fade does the game return to Normal mode and
            // look for a plot with no window.
            GameManager.Instance.ChangeGameMode(GameMode.Normal);
            PlotSystem.Instance.TryRunPlot(WindowType.NULL);
        });
    }
    

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case EventCode.EnterGameScene:
                FadeInBG();
                break;
            case EventCode.StartBattle:
                GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
                break;
            case EventCode.EndBattle:
                GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
                break;
        }
    }
}
