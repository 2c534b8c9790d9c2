/*
 * Loads every item prefab under Resources "Items/Prefabs" at Start and builds static lookup
 * tables. These map item type to prefab, rarity to the list of non-special item types, and
 * character grade to per-rarity chances copied from the inspector's chances array. instance points
 * to whichever ItemManager started last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ItemManager : MonoBehaviour
{
    public static ItemManager instance = null;
    /// <summary>
    /// These maps are static; Start clears and refills them, so a reloaded scene uses its own prefabs.
    /// </summary>
    public static Dictionary<Item.ItemType, GameObject> itemList = new Dictionary<Item.ItemType, GameObject>();
    public static Dictionary<Item.Epic, List<Item.ItemType>> epicList = new Dictionary<Item.Epic, List<Item.ItemType>>();
    [Serializable]
    public struct CharacterGradeChance
    {
        public StatData.CharacterGrade grade;
        public ItemEpicChance[] chances;
    }
    [Serializable]
    public struct ItemEpicChance
    {
        public Item.Epic epicType;
        public float chance;
    }
    public CharacterGradeChance[] chances;
    public static Dictionary<StatData.CharacterGrade, ItemEpicChance[]> gradeChance = new Dictionary<StatData.CharacterGrade, ItemEpicChance[]>();
    private void Start()
    {
        instance = this;
        var obj = Resources.LoadAll("Items/Prefabs");
        // The static tables outlive the scene; a reloaded scene's Start fills them afresh.
        itemList.Clear();
        epicList.Clear();
        gradeChance.Clear();
        foreach (GameObject item in obj)
        {
            var it = item.GetComponent<Item>();
            // Dictionary.Add throws if two prefabs share an item type. The same applies to
            // duplicate grades in gradeChance.
            itemList.Add(it.data.item, item);
            // Special items are left out of the rarity lists, so they can only be found through
            // itemList.
            if(it.data.special == false)
            {
                // The first item of a rarity creates that rarity's list. Later items are appended
                // to it.
                if (!epicList.ContainsKey(it.data.epic))
                {
                    epicList.Add(it.data.epic, new List<Item.ItemType>());
                    epicList[it.data.epic].Add(it.data.item);
                }
                else
                {
                    epicList[it.data.epic].Add(it.data.item);
                }
            }
        }
        foreach (var chance in chances)
        {
            gradeChance.Add(chance.grade, chance.chances);
        }
    }
}
