/*
 * Maps each monster prefab under Resources "Monster/Prefabs" to its character. DataCome writes
 * incoming StatData into the Stats component inside the matching prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterManager : MonoBehaviour
{
    public static MonsterManager instance = null;
    public static Dictionary<StatData.Character, GameObject> monsterList = new Dictionary<StatData.Character, GameObject>();

    private void Start()
    {
        instance = this;
        var obj = Resources.LoadAll("Monster/Prefabs");
        foreach (GameObject item in obj)
        {
            // Keyed by the character of the Stats found in the prefab's children; a reloaded
            // scene's Start replaces the entries.
            monsterList[item.GetComponentInChildren<Stats>().data.character] = item;
        }
    }
    /// <summary>
    /// Characters with no loaded prefab are skipped. If one character appears twice in data, the
    /// later entry wins. The warning logs the name and attValue that were written.
    /// </summary>
    public void DataCome(StatData[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            var statData = data[i];
            if (monsterList.ContainsKey(statData.character))
            {
                monsterList[statData.character].GetComponentInChildren<Stats>().data = data[i];
                Debug.LogWarning( monsterList[statData.character].GetComponentInChildren<Stats>().data.characterName + " " + monsterList[statData.character].GetComponentInChildren<Stats>().data.attValue);
            }
        }
    }
}
