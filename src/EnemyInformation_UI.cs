/*
 * Copies an enemy asset's name and description into two serialized text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInformation_UI : MonoBehaviour
{
    [SerializeField]
    Text name;

    [SerializeField]
    Text des;

    public void ShowInfo(EnemyInfo enemyInfo)
    {
        name.text = enemyInfo.name;
        des.text = enemyInfo.des;
    }
}
