/*
 * Serializable record of a user's equipment: one orb and five character slots, each stored as an
 * item type.
 */
using UnityEngine;
[System.Serializable]
public class EquipData
{
    public string userId;

    public Item.ItemType orb;

    public Item.ItemType character1;
    public Item.ItemType character2;
    public Item.ItemType character3;
    public Item.ItemType character4;
    public Item.ItemType character5;
}
