/*
 * Execute ignores every event code and argument it receives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElderWindow : WindowBase
{
    public override void Execute(string eventcode, object args)
    {
    }
}
