/*
 * A component that holds an item's ItemData, plus enums for equip state, slot kind, item kind and
 * rarity. Awake fills the placeholder words in the description with numbers. For orb items these
 * come from the orb prefab's first skill casting; for other items they come from the item data.
 * ItemColor maps rarity to a tint. Use applies potions to a Stats, and Equip and UnEquip add and
 * remove the item's buff.
 */
using UnityEngine;


public class Item : MonoBehaviour
{
    public enum EquipState
    {
        UNEQUIP,
        EQUIP
    }
    public enum EquipType
    {
        USE,
        Orb,
        CHARACTER,
        BUY,
    }
    public enum ItemType
    {
        NONE,
        HPPORTION,
        MTPORTION,
        FROZENSIENTIST,
        STONE,
        BASEOFSURVIVE,
        BLUEORB,
        REDORB,
        DRUG,
        WOODARMOR,
        EYEATTACKER,
        DIVIOUS,
        METALARMOR,
        DEXHAND,
        WINTERORB,
        TRIPLEORB,
        STRONGBODY,
        SCARMAKE,
        GLUEARMOR,
        WINTERCLOTH,
        FIREARMOR,
        PURPLELIQUID,
        SOLD_OUT,
    }

    public enum Epic
    {
        Normal,
        Magic,
        Rare,
        Power,
    }
    public ItemData data;

    private void Awake()
    {
        // string.Replace is ordinal and case-sensitive, so "value" does not touch "buffValue", and
        // any ordinary word containing these placeholders is replaced too. For example, a value of
        // 0.25 shows "25" for "percent". "count" shows actionCount + 1, the number of hits that
        // actually triggers the orb.
        if(data.equipType == EquipType.Orb) 
        {
            var orb = data.orbObject.GetComponentInChildren<Orb>();
            
            data.description = data.description.Replace("value", orb.mySkill[0].casting[0].value.ToString());
            data.description = data.description.Replace("buffValue", orb.mySkill[0].casting[0].buffValue.ToString());
            data.description = data.description.Replace("percent", (orb.mySkill[0].casting[0].value * 100f).ToString());
            data.description = data.description.Replace("time", orb.actionTime.ToString());
            data.description = data.description.Replace("count", (orb.actionCount + 1).ToString());
        }
        else 
        {
            data.description = data.description.Replace("value", data.value.ToString());
            data.description = data.description.Replace("percent", (data.value * 100f).ToString());
            data.description = data.description.Replace("count", data.count.ToString());
            data.description = data.description.Replace("time", data.time.ToString());
        
        }
    }
    /// <summary>
    /// White is the default and is also returned for any rarity not listed in the switch.
    /// </summary>
    public Color ItemColor()
    {
        Color col = new Color(1, 1, 1);
        switch (data.epic)
        {
            case Epic.Normal:
                col = new Color(1, 1, 1);
                break;
            case Epic.Power:
                col = new Color(1, 0, 0);
                break;
            case Epic.Magic:
                col = new Color(0, 0, 1);
                break;
            case Epic.Rare:
                col = new Color(0.5f, 0.5f, 1);
                break;
        }

        return col;
    }

    /// <summary>
    /// Only HPPORTION and MTPORTION have an effect here. Every other item type falls through and
    /// does nothing.
    /// </summary>
    public void Use(Stats stats)
    {
        switch (data.item)
        {
            case ItemType.NONE:
                break;
            case ItemType.HPPORTION:
                stats.RecoveryHP(data.value);
                break;
            case ItemType.MTPORTION:
                stats.RecoveryMT(data.value);
                break;

        }
    }
    /// <summary>
    /// The buff is applied using the item's time, value and count, with the player's own name
    /// passed as the source. NORMAL means the item has no buff.
    /// </summary>
    public void Equip(Stats player)
    {
        if (data.buff != Buff.BuffType.NORMAL)
        {
            player.GetBuff(data.buff, player.data.characterName, data.time, data.value, data.count);
        }
    }
    /// <summary>
    /// The buff is removed only when the player currently holds it, with 0 passed as DeActiveBuff's
    /// second argument.
    /// </summary>
    public void UnEquip(Stats player)
    {
        if(data.buff != Buff.BuffType.NORMAL)
        {
            if (player.myBuff.ContainsKey(data.buff)) 
            {
                player.DeActiveBuff(data.buff, 0);
            }
        }
    }

}
