/*
 * Declares an empty plain class with no members or behaviour.
 */
using UnityEngine;
using static GameManager;

public class StorySeg
{
    

}
