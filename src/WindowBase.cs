/*
 * Each window hides itself at Init, wires its Close child to OnClickHide, and listens for
 * OpenWindow events. It opens only when the event's WindowType equals thisWindowType. Init also
 * sets gd, which subclasses use to change game data.
 */
using UnityEngine;
using UnityEngine.UI;
public class WindowBase : MonoBase
{
    public WindowType thisWindowType;
    protected GameData gd;
    protected Button closeButton;
    public override void Init()
    {
        base.Init();
        gd = Singleton<GameManager>.Instance.GameData;
        gameObject.SetActive(false);
        closeButton = transform.Find("Close").GetComponent<Button>();
        closeButton.onClick.AddListener(OnClickHide);
        RegisterEvent(EventCode.OpenWindow);

    }
    public void OnClickHide()
    {
        // The close event goes out first, then the close sound plays, and the object is
        // deactivated last.
        SendEvent(EventCode.OnClickCloseWindow, null);
        Singleton<Sound>.Instance.PlayEffect("关闭窗口", false);
        gameObject.SetActive(false);
    }
    public virtual void OpenWindow()
    {
        gameObject.SetActive(true);
        Singleton<Sound>.Instance.PlayEffect("打开背包", false);
    }

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case EventCode.OpenWindow:
                {
                    // The unboxing cast requires a WindowType argument; windows of other types
                    // ignore the event.
                    if ((WindowType)args == thisWindowType)
                    {
                        OpenWindow();
                    }
                    break;
                }
            default:
                break;
        }
    }
}
