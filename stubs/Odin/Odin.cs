// Plain stand-in for the Odin inspector attributes and SerializedMonoBehaviour for this headless
// build: editor-only markers with no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
    [AttributeUsage(AttributeTargets.All)] public class EnumToggleButtonsAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class ButtonAttribute : Attribute { public ButtonAttribute(string name = null) { } }
}
