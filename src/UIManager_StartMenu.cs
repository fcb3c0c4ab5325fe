/*
 * Runs the start menu: it wires the new game, continue and quit buttons, fades in the background
 * shader, then slides the buttons in one after another and enables them. New game and continue
 * both load the Main scene, differing only in the flag passed to LoadScene. Continue is enabled
 * only when save data exists.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIManager_StartMenu : MonoBehaviour
{
    public Button startGameButton;
    public Button LoadButton;
    public Button quitButton;

    private Vector2 buttonStartPos;
    private Image image;
    private float xValueCache;

    public void Init()
    {
        startGameButton = transform.Find("StartGame").GetComponent<Button>();
        LoadButton = transform.Find("Continue").GetComponent<Button>();
        quitButton = transform.Find("Exit").GetComponent<Button>();
        image = transform.Find("Panel").GetComponent<Image>();
        transform.Find("BlackPanel").GetComponent<BlackScreenCtrl>().Init();


        buttonStartPos = transform.Find("buttonStartPos").localPosition;

        startGameButton.onClick.AddListener(() =>
        {
            GameManager.Instance.LoadScene(SceneControl.SceneName.Main, false);
           Sound.Instance.PlayEffect("点选标签");
        });
        LoadButton.onClick.AddListener(() =>
        {
            GameManager.Instance.LoadScene(SceneControl.SceneName.Main, true);
            Sound.Instance.PlayEffect("点选标签");
        });

        quitButton.onClick.AddListener(() =>
        {
            Application.Quit();
        });
        // All buttons stay disabled until the slide-in finishes.
        quitButton.interactable = LoadButton.interactable = startGameButton.interactable = false;


        // Remembers the laid-out x before FadeInBG moves the buttons, and uses it as the slide-in
        // target; all three buttons share this one x.
        xValueCache = startGameButton.transform.localPosition.x;

        FadeInBG();
    }

    private void FadeInBG()
    {
        Material bgMat = image.material;
        float tempFloat = 0;
        startGameButton.transform.localPosition = startGameButton.transform.localPosition.With(buttonStartPos.x);
        LoadButton.transform.localPosition = LoadButton.transform.localPosition.With(buttonStartPos.x);
        quitButton.transform.localPosition = quitButton.transform.localPosition.With(buttonStartPos.x);

        // Anim mode lasts for the 2.5-second shader fade, after which the slide-in starts and the
        // mode becomes StartMenu.
        GameManager.Instance.ChangeGameMode(GameMode.Anim);
        DOTween.To(() => tempFloat,
            x => tempFloat = x, 1f, 2.5f)
            .OnComplete(() => {
                StartCoroutine(SlideInButtons());

                GameManager.Instance.ChangeGameMode(GameMode.StartMenu);
            })
            .OnUpdate(()=> {
                bgMat.SetFloat("_ThreshHold", tempFloat);

            });
    }

    private IEnumerator SlideInButtons()
    {
        // Each button starts 0.1 seconds after the previous one and moves for one second with an
        // overshooting ease, so the last one ends about 1.2 seconds after the start, just as the
        // final wait ends.
        startGameButton.transform.DOLocalMoveX(xValueCache, 1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        LoadButton.transform.DOLocalMoveX(xValueCache, 1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        quitButton.transform.DOLocalMoveX(xValueCache, 1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1f);
        startGameButton.interactable = quitButton.interactable = true;
        if (GameManager.Instance.SaveDataExisted())
        {
            LoadButton.interactable = true;
        }
    }

    
}
