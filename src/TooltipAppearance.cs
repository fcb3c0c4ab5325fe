using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The shared tooltip box. It shows one text beside the object that asked, with an optional
/// confirm button that runs the callback set last. It hides when the pointer leaves it.
/// </summary>
public class TooltipAppearance : MonoBehaviour, IPointerExitHandler
{
    private Text tipText;
    private Button confirmButton;
    private Action confirmCallBack;

    private void Awake()
    {
        tipText = transform.Find("Panel/Text").GetComponent<Text>();
        confirmButton = transform.Find("Panel/ConfirmButton").GetComponent<Button>();
        confirmButton.onClick.AddListener(OnClickConfirm);
        Hide();
    }

    /// <summary>
    /// Shows the tip next to the source object; the confirm button only when withButton is set.
    /// </summary>
    public void Show(string tip, GameObject source, bool withButton = true)
    {
        ShowText(tip);
        tipText.transform.parent.position = source.transform.position;
        confirmButton.gameObject.SetActive(withButton);
    }

    public void ShowText(string tip)
    {
        tipText.text = tip;
        tipText.transform.parent.gameObject.SetActive(true);
        confirmButton.gameObject.SetActive(false);
    }

    public void Hide()
    {
        tipText.transform.parent.gameObject.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Hide();
    }

    public void SetConfirmCallBack(Action callBack)
    {
        confirmCallBack = callBack;
    }

    private void OnClickConfirm()
    {
        Hide();
        confirmCallBack?.Invoke();
    }
}
