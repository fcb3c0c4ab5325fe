using UnityEngine;
using UnityEngine.UI;

public class ElderWindow : WindowBase
{
}
