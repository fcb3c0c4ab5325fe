using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types a string into a Text a few characters per frame. Each Text keeps its own target string,
/// so finishing or checking is asked per Text.
/// </summary>
public class TypingAnim : MonoBehaviour
{
    public static TypingAnim instance;

    private Dictionary<Text, string> targets = new Dictionary<Text, string>();
    private Dictionary<Text, Coroutine> typings = new Dictionary<Text, Coroutine>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Starts typing content into the text at speed characters per second, replacing any typing
    /// still running on it.
    /// </summary>
    public void TypeString(Text text, string content, float speed)
    {
        StopTyping(text);
        targets[text] = content;
        typings[text] = StartCoroutine(Type(text, content, speed));
    }

    private IEnumerator Type(Text text, string content, float speed)
    {
        float shown = 0;
        text.text = string.Empty;
        while (shown < content.Length)
        {
            yield return null;
            shown += speed * Time.deltaTime;
            text.text = content.Substring(0, Mathf.Min(content.Length, (int)shown));
        }
        typings.Remove(text);
    }

    /// <summary>
    /// Shows the whole string at once.
    /// </summary>
    public void InstanceFinishTyping(Text text)
    {
        StopTyping(text);
        if (targets.ContainsKey(text))
        {
            text.text = targets[text];
        }
    }

    public bool IsFinishedTyping(Text text)
    {
        return !targets.ContainsKey(text) || text.text == targets[text];
    }

    private void StopTyping(Text text)
    {
        if (typings.ContainsKey(text))
        {
            StopCoroutine(typings[text]);
            typings.Remove(text);
        }
    }
}
