/*
 * Keeps two copies of a player's equipment, one orb and five character slots: one received as
 * EquipData and a local working copy that the equip and unequip methods edit. GetEquipData fills
 * the first, and OpenEquipment places item prefabs from ItemManager.itemList into its empty slots,
 * then reseeds the local copy through InitLocalEquipment. Each local change rewrites localOrb or
 * localCharacterList and calls OpenLocalEquipment, which destroys every local slot object and
 * rebuilds both bags from those fields. Character lists are read back from the slot objects, so
 * they must be rebuilt before OpenLocalEquipment clears the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class EquipmentManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Start, so it stays null until a component's Start has run; if several instances
    /// start, the last one is kept.
    /// </summary>
    public static EquipmentManager Instance = null;

    /// <summary>
    /// Equipment as received: the orb and the character slot types, filled by GetEquipData.
    /// </summary>
    public ItemData orb;
    public List<ItemData> characterList;

    public InventoryBag[] characterBag;
    public InventoryBag[] orbBag;

    /// <summary>
    /// Set true by OpenEquipment when every character slot, counted from slot 0, holds an object;
    /// only InitEquip resets it.
    /// </summary>
    public bool isFullCharacterBag;

    /// <summary>
    /// InitLocalEquipment points these at the same ItemData objects as orb and characterList, so a
    /// field change on one shows in the other until a rebuild replaces the entries.
    /// </summary>
    public ItemData localOrb;
    public List<ItemData> localCharacterList;

    public InventoryBag[] localCharacterBag;
    public InventoryBag[] localOrbBag;

    public bool isFullLocalCharacterBag;
    //서버에서 가지고 있는 정보           
    //로컬에서 로드되어진 정보                                                                                                                                                


    void Start () {
        Instance = this;
	}

    /// <summary>
    /// Fills only slots whose obj is null, so a slot that already holds an item keeps it even if
    /// characterList changed; InitEquip empties the slots so the next call redraws all of them.
    /// </summary>
    public void OpenEquipment()
    {
        // Slot 0 gets an instance of the prefab for the orb's type, marked as equipped and centred
        // in its parent; a NONE orb leaves it empty.
        if(orbBag[0].obj == null && orb.item != Item.ItemType.NONE)
        {
            orbBag[0].obj = Instantiate(ItemManager.itemList[orb.item], Vector2.zero, Quaternion.identity, orbBag[0].transform);
            orbBag[0].obj.GetComponent<Item>().data.equipState = Item.EquipState.EQUIP;
            var tempItemRect = orbBag[0].obj.GetComponent<RectTransform>();            
                tempItemRect.anchoredPosition = Vector2.zero;
        }

        int coBagCount = 0;
        for (int i =0; i< characterList.Count; i++)
        {           
            // The length check keeps i inside characterBag; list entries past the last bag are not
            // placed.
            if(characterBag.Length > i && characterBag[i].obj == null)
            {
                if (characterList[i].item != Item.ItemType.NONE)
                {
                    characterBag[i].obj = Instantiate(ItemManager.itemList[characterList[i].item], Vector2.zero, Quaternion.identity, characterBag[i].transform);
                    characterBag[i].obj.GetComponent<Item>().data.equipState = Item.EquipState.EQUIP;
                    // equipNumber is the 1-based slot number, so index 0 becomes 1.
                    characterBag[i].obj.GetComponent<Item>().data.equipNumber = i + 1;
                    var tempItemRect = characterBag[i].obj.GetComponent<RectTransform>();                   
                        tempItemRect.anchoredPosition = Vector2.zero;                                
                }
            }
            // coBagCount counts the run of filled slots from slot 0 and stops at the first empty
            // one: with slots [A, empty, B, C, D] it stays at 1. The bag is therefore reported
            // full only when all slots are filled in order.
            if(characterBag[coBagCount].obj == null)
            {                
                // 비어있음
            }
            else
            {
                coBagCount++;
            }
            if(coBagCount == characterList.Count)
            {
                isFullCharacterBag = true;
            }
        }
        // The local copy is reseeded from this data on every open, discarding any local equip
        // changes.
        InitLocalEquipment();
    }

    /// <summary>
    /// Clears only the slot objects and the full flag; the orb and characterList data are
    /// untouched.
    /// </summary>
    public void InitEquip()
    {
        isFullCharacterBag = false;
        for (int i = 0; i < characterBag.Length; i++)
        {
            if(characterBag[i].obj != null)
            {
                Destroy(characterBag[i].obj);
                // Object.Destroy takes effect only at the end of the frame, so obj is nulled here
                // to make the slot read as empty at once.
                characterBag[i].obj = null;
            }
        }
        for (int i = 0; i < orbBag.Length; i++)
        {
            if (orbBag[i].obj != null)
            {
                Destroy(orbBag[i].obj);
                orbBag[i].obj = null;
            }
        }
    }

    /// <summary>
    /// Appends one entry per character slot, in order, to whatever characterList already holds;
    /// InitLocalEquipment reads only indices 0 to 4.
    /// </summary>
    public void GetEquipData(EquipData _data)
    {
        orb = new ItemData(_data.orb);
        characterList.Add(new ItemData(_data.character1));
        characterList.Add(new ItemData(_data.character2));
        characterList.Add(new ItemData(_data.character3));
        characterList.Add(new ItemData(_data.character4));
        characterList.Add(new ItemData(_data.character5));
    }


    #region 로컬정보
    /// <summary>
    /// Needs characterList to hold at least five entries, as GetEquipData provides; with fewer, the
    /// list indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public void InitLocalEquipment()
    {
        localCharacterList.Clear();
        localOrb = orb;
        localCharacterList.Add(characterList[0]);
        localCharacterList.Add(characterList[1]);
        localCharacterList.Add(characterList[2]);
        localCharacterList.Add(characterList[3]);
        localCharacterList.Add(characterList[4]);

        OpenLocalEquipment();
    }

    /// <summary>
    /// localOrb now refers to the given item's own data; the rebuild replaces whatever sat in the
    /// orb slot with a fresh instance of that type.
    /// </summary>
    public void EquipOrb(Item item, InventoryBag bag)
    {
        localOrb = item.data;

        OpenLocalEquipment();
    }

    /// <summary>
    /// Sets the orb to NONE and destroys the given slot's object, so the rebuild leaves the orb
    /// slot empty.
    /// </summary>
    public void UnEquipOrb(Item item , InventoryBag bag)
    {
        if (localOrb != null)
        {
            localOrb = new ItemData(Item.ItemType.NONE);
            Destroy(bag.obj);
        }
        OpenLocalEquipment();
    }
    /// <summary>
    /// Places the new item in the first empty slot and keeps the rest in place: slots [A, empty,
    /// empty, B, empty] give [A, item, NONE, B, NONE]. With no empty slot, the item is not added
    /// and the list only mirrors the current slots.
    /// </summary>
    public void EquipCharacter(Item item, InventoryBag bag)
    {

        localCharacterList.Clear();
        bool isEquip = false;
        for (int i = 0; i < localCharacterBag.Length; i++)
        {
            if (localCharacterBag[i].obj == null && isEquip == false)
            {
                localCharacterList.Add(item.data);
                isEquip = true;
            }
            else if(localCharacterBag[i].obj != null)
            {
                // Data is read from the slot objects here, before OpenLocalEquipment destroys
                // them.
                localCharacterList.Add(localCharacterBag[i].obj.GetComponent<Item>().data);
            }
            else
            {
                localCharacterList.Add(new ItemData(Item.ItemType.NONE));
            }
        }
        
        OpenLocalEquipment();
    }

    public void UnEquipCharacter(Item item , InventoryBag bag)
    {
        for (int i =0; i < localCharacterBag.Length; i++)
        {
            // Matches the slot by reference; obj is nulled after Destroy because the object
            // survives until frame end, and RefreshLocal must see the slot as empty.
            if (localCharacterBag[i] == bag)
            {
                Destroy(localCharacterBag[i].obj);
                localCharacterBag[i].obj = null;
            }
        }
        RefreshLocal();
    }
   
    /// <summary>
    /// Turns the slot contents into localCharacterList with NONE for each empty slot, keeping
    /// positions, so an unequipped slot stays a gap instead of shifting later items up.
    /// </summary>
    public void RefreshLocal()
    {
        localCharacterList.Clear();
        for (int i = 0; i < localCharacterBag.Length; i++)
        {
            if (localCharacterBag[i].obj != null)
            {
                localCharacterList.Add(localCharacterBag[i].obj.GetComponent<Item>().data);
            }
            else
            {
                localCharacterList.Add(new ItemData(Item.ItemType.NONE));
            }
        }
        OpenLocalEquipment();
    }

    /// <summary>
    /// Destroys every local slot object first, so each call redraws both bags entirely from
    /// localOrb and localCharacterList.
    /// </summary>
    public void OpenLocalEquipment()
    {
        isFullLocalCharacterBag = false;
        for (int i = 0; i < localCharacterBag.Length; i++)
        {
            if (localCharacterBag[i].obj != null)
            {
                Destroy(localCharacterBag[i].obj);
                localCharacterBag[i].obj = null;
            }
        }
        for (int i = 0; i < localOrbBag.Length; i++)
        {
            if (localOrbBag[i].obj != null)
            {
                Destroy(localOrbBag[i].obj);
                localOrbBag[i].obj = null;
            }
        }
        // Needs localOrb to be non-null and localOrbBag to have at least one slot.
        if (localOrbBag[0].obj == null && localOrb.item != Item.ItemType.NONE)
        {
            localOrbBag[0].obj = Instantiate(ItemManager.itemList[localOrb.item], Vector2.zero, Quaternion.identity, localOrbBag[0].transform);
            localOrbBag[0].obj.GetComponent<Item>().data.equipState = Item.EquipState.EQUIP;
            var tempItemRect = localOrbBag[0].obj.GetComponent<RectTransform>();
            tempItemRect.anchoredPosition = Vector2.zero;
        }
        int coBagCount = 0;
        for (int i = 0; i < localCharacterList.Count; i++)
        {
            if (localCharacterBag.Length > i && localCharacterBag[i].obj == null)
            {
                
                if (localCharacterList[i].item != Item.ItemType.NONE)
                {
                    localCharacterBag[i].obj = Instantiate(ItemManager.itemList[localCharacterList[i].item], Vector2.zero, Quaternion.identity, localCharacterBag[i].transform);
                    localCharacterBag[i].obj.GetComponent<Item>().data.equipState = Item.EquipState.EQUIP;
                    localCharacterBag[i].obj.GetComponent<Item>().data.equipNumber = i + 1;
                    var tempItemRect = localCharacterBag[i].obj.GetComponent<RectTransform>();
                    tempItemRect.anchoredPosition = Vector2.zero;
                }
            }
            // Uses the same leading-run count as OpenEquipment; with the flag reset at the top, it
            // ends true only when slots 0 to localCharacterList.Count - 1 are all filled.
            if (localCharacterBag[coBagCount].obj == null)
            {
                // 비어있음
            }
            else
            {
                coBagCount++;
            }
            if (coBagCount == localCharacterList.Count)
            {
                isFullLocalCharacterBag = true;
            }
        }
    }
    #endregion
}
