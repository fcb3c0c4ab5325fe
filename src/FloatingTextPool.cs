/*
 * Reuses Text objects for floating labels. ShowText takes one from the queue or creates one. When
 * its fade completes, the text is hidden and queued again. Init must run before any ShowText,
 * because it creates the queue.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗中飘起的文字（如“气盾”），用完回池重复使用。
/// </summary>
public class FloatingTextPool : MonoBehaviour
{
    Queue<Text> pool;

    public void Init()
    {
        pool = new Queue<Text>();
    }

    /// <summary>
    /// 在目标位置显示一段文字，上飘并淡出后回池
    /// </summary>
    public void ShowText(Color color, string content, Transform target)
    {
        Text text = pool.Count > 0 ? pool.Dequeue() : new GameObject("FloatingText").AddComponent<Text>();
        text.transform.SetParent(transform);
        text.gameObject.SetActive(true);
        text.transform.position = target.position;
        text.color = color;
        text.text = content;
        // Rises 80 units above the target over the same second as the fade, so both finish
        // together.
        text.transform.DOMoveY(target.position.y + 80, 1f);
        text.DOFade(0, 1f).OnComplete(() =>
        {
            text.gameObject.SetActive(false);
            pool.Enqueue(text);
        });
    }
}
