using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One pooled effect: ShowVFX plays it (fades its group out over duration), then hands it back to
/// the pool through VFXCollect.
/// </summary>
public class VFXController : MonoBehaviour
{
    /// <summary>
    /// Set by VFXManager; every effect returns itself through it when it has finished playing.
    /// </summary>
    public static Action<VFXController> VFXCollect;

    public VFXName vFXName;
    public float duration = 0.6f;

    private CanvasGroup canvasGroup;

    public void Init()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void ShowVFX()
    {
        canvasGroup.DOKill();
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, duration).SetEase(Ease.InQuad).OnComplete(() => VFXCollect(this));
    }
}
