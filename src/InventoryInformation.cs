/*
 * Drives the item detail panel. ShowInformation fills in the name, colour, description and a copy
 * of the item's prefab, then chooses which action buttons to show from the slot type and the
 * item's equip type and state. It remembers the item and slot so the later button handlers can
 * pass them to InventoryManager or GameManager. InitInventory destroys the displayed copy.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryInformation : MonoBehaviour
{
    public GameObject informationPanel;
    public Text itemName;
    public Text description;
    public InventoryBag itemImage;

    public GameObject equipButton;
    public GameObject unEquipButton;
    public GameObject useButton;
    public GameObject buyButton;
    public GameObject dropButton;
    public GameObject closeButton;

    public GameObject yesButton;

    /// <summary>
    /// Set by ShowInformation and read by UseItem and DropItem. It stays null until the panel has
    /// been shown once.
    /// </summary>
    private Item currentItem;
    private InventoryBag currentBag;

    public void ShowInformation(Item item, InventoryBag bag)
    {
        informationPanel.SetActive(true);
        currentItem = item;
        currentBag = bag;

        itemName.color = item.ItemColor();
        itemName.text = item.data.itemName;

        // The prefab is looked up by the item's type in ItemManager.itemList and parented under
        // the image slot. Its raycasts are turned off so the copy does not receive clicks. A zero
        // anchoredPosition centres it relative to its anchors.
        itemImage.obj = Instantiate(ItemManager.itemList[item.data.item], Vector2.zero, Quaternion.identity, itemImage.transform);
        itemImage.obj.GetComponent<Image>().raycastTarget = false;
        RectTransform rtItemImage = itemImage.obj.GetComponent<RectTransform>();
        rtItemImage.anchoredPosition = Vector2.zero;

        description.text = item.data.description;
        // A BATTLEEND slot shows only the yes button and hides close, so confirming is the only
        // way out.
        if (bag.type == InventoryBag.BagType.BATTLEEND)
        {
            equipButton.SetActive(false);
            unEquipButton.SetActive(false);
            useButton.SetActive(false);
            buyButton.SetActive(false);
            dropButton.SetActive(false);
            yesButton.SetActive(true);
            closeButton.SetActive(false);
        }
        else
        {
            // For CHARACTER and Orb, the buttons depend only on equip state: equipped items offer
            // unequip and close, and unequipped ones offer equip, drop and close. USE items offer
            // use, drop and close. Buy is hidden in every listed case. An equip type or state not
            // listed here leaves the buttons as an earlier call set them.
            switch (item.data.equipType)
            {
                case Item.EquipType.CHARACTER:
                    switch (item.data.equipState)
                    {
                        case Item.EquipState.EQUIP:
                            equipButton.SetActive(false);
                            unEquipButton.SetActive(true);
                            useButton.SetActive(false);
                            buyButton.SetActive(false);
                            dropButton.SetActive(false);
                            yesButton.SetActive(false);
                            closeButton.SetActive(true);

                            break;
                        case Item.EquipState.UNEQUIP:
                            equipButton.SetActive(true);
                            unEquipButton.SetActive(false);
                            useButton.SetActive(false);
                            buyButton.SetActive(false);
                            dropButton.SetActive(true);
                            yesButton.SetActive(false);
                            closeButton.SetActive(true);

                            break;
                    }
                    break;
                case Item.EquipType.Orb:
                    switch (item.data.equipState)
                    {
                        case Item.EquipState.EQUIP:
                            equipButton.SetActive(false);
                            unEquipButton.SetActive(true);
                            useButton.SetActive(false);
                            buyButton.SetActive(false);
                            dropButton.SetActive(false);
                            yesButton.SetActive(false);
                            closeButton.SetActive(true);

                            break;
                        case Item.EquipState.UNEQUIP:
                            equipButton.SetActive(true);
                            unEquipButton.SetActive(false);
                            useButton.SetActive(false);
                            buyButton.SetActive(false);
                            dropButton.SetActive(true);
                            yesButton.SetActive(false);
                            closeButton.SetActive(true);

                            break;
                    }
                    break;
                case Item.EquipType.USE:
                    equipButton.SetActive(false);
                    unEquipButton.SetActive(false);
                    useButton.SetActive(true);
                    buyButton.SetActive(false);
                    dropButton.SetActive(true);
                    yesButton.SetActive(false);
                    closeButton.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Hides the panel even when no item is remembered. The use itself goes through
    /// InventoryManager to GameManager.
    /// </summary>
    public void UseItem()
    {
        if (currentItem != null)
        {
            InventoryManager.instance.UseItem(currentItem, currentBag);
        }
        informationPanel.SetActive(false);
    }

    /// <summary>
    /// Does nothing when no copy is displayed. Clearing obj afterwards keeps the slot from pointing
    /// at a destroyed object.
    /// </summary>
    public void InitInventory()
    {
        if (itemImage.obj != null)
        {
            Destroy(itemImage.obj);
            itemImage.obj = null;
        }
    }

    /// <summary>
    /// Passes only the slot type, not the slot, to GameManager. ShowInformation must have run
    /// first, because currentBag is dereferenced here.
    /// </summary>
    public void DropItem()
    {
        informationPanel.SetActive(false);
        GameManager.instance.DropItem(currentItem, currentBag.type);
    }

    public void CloseInformation()
    {
        informationPanel.SetActive(false);
    }
}
