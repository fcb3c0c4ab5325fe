/*
 * Base component that tracks the event codes it has registered with EventManager so they can be
 * removed together. Init must run before RegisterEvent, because it creates the list. Any codes
 * still registered are removed on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 处理Unityg类型的事件
/// </summary>
public class MonoBase : MonoBehaviour
{
    public List<string> eventLists;

    /// <summary>
    /// 重写注册事件方法
    /// </summary>
    /// <param name="eventcode"></param>
    protected virtual void RegisterEvent(params string[] eventcode)
    {
        eventLists.AddRange(eventcode);
        EventManager.Instance.RegisterEvent(eventcode, this);
    }

    //移除事件
    protected void UnRegister()
    {
        EventManager.Instance.RemoveEvent(eventLists.ToArray(), this);
        eventLists.Clear();
    }

    //销毁前解绑所有未解绑的事件
    protected virtual void OnDestroy()
    {
        if (eventLists == null || eventLists.Count <= 0)
            return;
        UnRegister();
    }

    /// <summary>
    /// Empty by default. Subclasses override it to act on event codes.
    /// </summary>
    public virtual void Execute(string eventcode, object args)
    {
    }

    public virtual void Init()
    {
        eventLists = new List<string>();
    }

    public virtual void SendEvent(string code, object args = null)
    {
        EventManager.Instance.OnSendEvent(code, args);
    }
}
