/*
 * Serializable item description: equip slot and state, rarity, type, buff, value, duration, count,
 * skill and sell price.
 */
using UnityEngine;
using System;


[Serializable]
public class ItemData
{
    public string itemName;

    [Header("Equip")]
    public Item.EquipType equipType;
    public GameObject orbObject;
    public Item.EquipState equipState;
    public int equipNumber;

    [Header("Item")]
    public Item.Epic epic;
    public bool special;
    public Item.ItemType item;
    public Buff.BuffType buff;
    public float value;
    public float time;
    public int count;
    public string description;
    public Skill skill;
    public int sellGold;

    /// <summary>
    /// Sets only the item type and leaves the other fields at their defaults; new ItemData(NONE)
    /// marks an empty slot.
    /// </summary>
    public ItemData(Item.ItemType type)
    {
        item = type;
    }
}
