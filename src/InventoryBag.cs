/*
 * One inventory slot in a UI grid. It holds an item object in obj, and a click either toggles the
 * slot's selection during inventory editing or opens the item's details. Start builds a
 * transparent overlay image that serves as the selection highlight. Selected items go into the
 * manager's shared clicked lists, which InventoryManager later hands to GameManager and then
 * clears. A click does nothing while obj is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryBag : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Which collection a slot belongs to. Only BATTLE and NORMAL slots respond to selection, and
    /// BATTLEEND changes which buttons the detail panel shows.
    /// </summary>
    public enum BagType
    {
        NORMAL, BATTLE, LOCAL, BATTLEEND,
    }
    public GameObject obj = null;
    public BagType type;
    public bool clicked;
    public Image clickImg;

    private void Start()
    {
        GameObject o = new GameObject();
        o.transform.SetParent(transform);
        o.transform.localScale = transform.localScale;
        RectTransform rt = o.AddComponent<RectTransform>();
        // Anchors spanning 0 to 1 with a zero sizeDelta stretch the overlay to exactly fill the
        // slot.
        rt.anchorMax = new Vector2(1, 1);
        rt.anchorMin = new Vector2(0, 0);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(0, 0);
        rt.anchoredPosition3D = Vector3.zero;

        clickImg = o.AddComponent<Image>();
        clickImg.color = new Color(0, 1, 0, 0);
        // With raycastTarget off, the overlay does not take clicks meant for this slot.
        clickImg.raycastTarget = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {

        if (obj != null)
        {
            if (GameManager.tutorial)
            {
                // Advances the tutorial whenever a filled slot is clicked, whether or not editing
                // is on.
                Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.ItemEdit_UpTouch);
            }
            Item item = obj.GetComponent<Item>();
            if (InventoryManager.instance.editInventory)
            {
                Debug.Log(item.data.item);
                switch (type)
                {
                    case BagType.BATTLE:
                        // The first click adds the item to the battle selection and shows a
                        // half-transparent green tint. SetAsLastSibling draws the tint above the
                        // item icon. A second click removes the item and hides the tint.
                        if (!clicked)
                        {
                            InventoryManager.instance.clickedBattleItem.Add(item);
                            clickImg.color = new Color(0, 1, 0, 0.5f);
                            clickImg.transform.SetAsLastSibling();
                            clicked = true;
                        }
                        else
                        {
                            InventoryManager.instance.clickedBattleItem.Remove(item);
                            clickImg.color = new Color(0, 1, 0, 0);
                            clicked = false;
                        }
                        break;
                    case BagType.NORMAL:
                        if (!clicked)
                        {
                            InventoryManager.instance.clickedItem.Add(item);
                            clickImg.color = new Color(0, 1, 0, 0.5f);
                            clickImg.transform.SetAsLastSibling();
                            clicked = true;
                        }
                        else
                        {
                            InventoryManager.instance.clickedItem.Remove(item);
                            clickImg.color = new Color(0, 1, 0, 0);
                            clicked = false;
                        }
                        break;
                    // Local slots ignore clicks while editing.
                    case BagType.LOCAL:
                        break;
                }

            }
            else
            {
                // Outside edit mode, the click goes to GameManager, which receives this slot along
                // with the item.
                GameManager.instance.ItemInformation(item, this);
            }
        }

    }

    /// <summary>
    /// Stops the item's image from catching pointer events, so clicks reach this slot instead. obj
    /// must already be set.
    /// </summary>
    public void NoRayCast()
    {
        obj.GetComponent<Image>().raycastTarget = false;
    }


}
