/*
 * Routes string-coded events from senders to the MonoBase listeners registered for each code,
 * calling Execute on each with an optional argument object. Listeners are kept per code in lists
 * that RegisterEvent and RemoveEvent grow and shrink, and ClearEvents empties every list at once.
 * StartTalkArgs is an argument object carrying a talk ID and a list of actions.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartTalkArgs
{
    public TalkID talkID;

    public List<System.Action> ChosableFinishAction = new List<System.Action>();
}



/// <summary>
/// 事件管理器，负责处理各个模块之间的通讯
/// </summary>
public class EventManager : MonoBehaviour
{
    private Dictionary<string, List<MonoBase>> registedEvents;



    public static EventManager Instance = null;

    public EventManager()
    {
    }

    public void Init()
    {
        // A second EventManager destroys its own component but still goes on to create its table
        // below, and the static Instance keeps pointing at the first one.
        if (Instance != this && Instance != null)
        {


            Destroy(this);
        }
        else
        {
            Instance = this;
        }
        registedEvents = new Dictionary<string, List<MonoBase>>();
    }

    /// <summary>
    /// 清空所有监听器
    /// </summary>
    public void ClearEvents()
    {
        registedEvents.Clear();
    }

    /// <summary>
    /// 注册单个监听器
    /// </summary>
    /// <param name="eventCode">监听对象</param>
    /// <param name="mono">要注册的Mono类</param>
    public void RegisterEvent(string eventCode, MonoBase mono)
    {
        if (registedEvents.ContainsKey(eventCode))
        {
            List<MonoBase> monos = registedEvents[eventCode];

            // Registering the same listener twice for one code logs an error and keeps a single
            // entry, so that listener is executed once per send.
            if (monos.Contains(mono))
            {
                Debug.LogError(mono.name + "'event" + eventCode + "has been registed");
                return;
            }


            monos.Add(mono);
            return;

        }
        else
        {
            registedEvents.Add(eventCode, new List<MonoBase>() { mono });
            return;
        }


    }

    /// <summary>
    /// 注册多个监听器
    /// </summary>
    /// <param name="eventCodes">监听目标</param>
    /// <param name="mono">要注册的Mono类</param>
    public void RegisterEvent(string[] eventCodes, MonoBase mono)
    {

        foreach (var code in eventCodes)
        {
            RegisterEvent(code, mono);
        }
    }

    /// <summary>
    /// 移除单个监听器
    /// </summary>
    /// <param name="code">对于的事件类型编号</param>
    /// <param name="mono">要移除事件的目标物体</param>
    public void RemoveEvent(string code, MonoBase mono)
    {

        if (!registedEvents.ContainsKey(code))
        {
            Debug.LogError("No Such Event");
            return;
        }

        List<MonoBase> monos = registedEvents[code];
        // When the listener is the only one left, the whole entry for the code is removed.
        if (monos.Count == 1 && monos.Contains(mono))
        {
            registedEvents.Remove(code);
            return;
        }
        else
        {
            // Removing a listener that is not in the list does nothing. If the only listener left
            // is a different one, it stays and the entry remains.
            monos.Remove(mono);
        }


    }

    public void RemoveEvent(string[] codes, MonoBase mono)
    {
        foreach (var code in codes)
        {
            RemoveEvent(code, mono);
        }
    }

    /// <summary>
    /// 发送特定类型的事件
    /// </summary>
    /// <param name="code">事件类型的编号</param>
    /// <param name="args">参数</param>
    public void OnSendEvent(string code, object args = null)
    {

        // Codes with no listeners are ignored without a log. Listeners run in registration order.
        // A listener that registers or removes a listener for this same code inside Execute
        // changes the list during the foreach, which throws InvalidOperationException.
        if (registedEvents.ContainsKey(code))
        {
            Debug.Log("Event " + code + " Has been sent to EventManager");

            List<MonoBase> monos = registedEvents[code];



            foreach (MonoBase mono in monos)
            {
                mono.Execute(code, args);
            }

        }


    }
}
