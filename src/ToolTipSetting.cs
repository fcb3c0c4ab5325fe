/*
 * Holds the tip text for one UI element and pushes it to the single shared TooltipAppearance found
 * on the ToolTipModule object in Awake, so Awake must run before any show, hide or callback call.
 */
using System;
using UnityEngine;

public class ToolTipSetting : MonoBehaviour
{
    private TooltipAppearance toolTip;
    private GameObject TooltipModule;
    [SerializeField]private string tipKey;
    private string lastFrameTipKey;
    public Action UseButtonAct = null;

    public string Tip
    {
        get
        {
            return tipKey;
        }
        set
        {
            tipKey = value;
        }
    }
    private void Awake()
    {
        TooltipModule = GameObject.Find("ToolTipModule");
        toolTip = TooltipModule.GetComponent<TooltipAppearance>();
    }

    public void UpdateTip(bool withButton=true)
    {
        toolTip.Show(tipKey,gameObject,withButton);
        lastFrameTipKey = tipKey;
    }

    public void UpdateTipText()
    {
        toolTip.ShowText(tipKey);
        lastFrameTipKey = tipKey;
    }

    public void Hide()
    {
        toolTip.Hide();
    }

    public void SetTip(string _tips)
    {
        tipKey = _tips;
    }
    /// <summary>
    /// The confirm callback is set on the shared tooltip, not stored on this component.
    /// </summary>
    public void SetTip(string _tips,Action OnClickConfirm)
    {
        tipKey = _tips;
        toolTip.SetConfirmCallBack(OnClickConfirm);
    }
}
