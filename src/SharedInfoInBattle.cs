/*
 * Passed by reference to the battle UI parts, which share its two fields.
 */
using UnityEngine;

public class SharedInfoInBattle
{
    public int strPoint;

    public bool isMouseHovered;
}
