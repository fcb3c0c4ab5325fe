/*
 * Editor-created asset holding one enemy's data: id, name, description, health, art, base cards,
 * money, a bag string, a prefab and a losingBattle flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptableObjects/Enemy", fileName = "Enemy_Name")]
public class EnemyInfo : ScriptableObject
{
    public int id;

    public string name;

    public string des;

    public int health;

    public Sprite artWork;

    public List<BaseCard> baseCards;

    public int lootedMoney;

    public string possibleLootedBag;

    public GameObject monsterPrefab;

    public bool losingBattle;
}
