/*
 * Fills a row of map tiles with tower data and shows a panel for the chosen tower. Clicking a tile
 * records its data and passes it to GameManager; ShowInfo then shows either the owner of a cleared
 * tower, with fireworks and a clear banner, or the gold and item rewards with the challenge button
 * enabled. Clicking the panel background hides the info panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Clicking a map tile stores its data here as the tower looked at, then hands it to GameManager.
/// The chosen tower, GameManager.selectedMap, is set by the challenge (GameManager.MapSelectComplete).
/// </summary>
public class MapLump : MonoBehaviour, IPointerClickHandler {
    public MapData data;

    public static MapData tempSelectMap = null;

    public void OnPointerClick(PointerEventData eventData) {
        tempSelectMap = data;
        GameManager.instance.SelectMapData(data);
        if(GameManager.tutorial)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.TowerSelect_TowerState);
        }
    }
}

public class SelectMap : MonoBehaviour, IPointerClickHandler
{
    public MapLump[] map;
    public GameObject mapInfo;
    public GameObject challengeButton;
    public Text text;

    #region MapLump
    /// <summary>
    /// Every call first clears all tiles. In the tutorial tile i gets md[i] up to the tile count;
    /// otherwise entries with towerId 0 are skipped and the rest packed from the first tile, so ids
    /// 0, 5, 7 on two tiles fill them with 5 and 7.
    /// </summary>
    public void ShowSelectMap(MapData[] md) {
        if (GameManager.tutorial)
        {
            InitSelectmap();
            for (int i = 0; i < md.Length; i++)
            {
                if (map.Length > i)
                {
                    map[i].gameObject.SetActive(true);
                    map[i].data = md[i];
                }
            }
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.TowerSelect_ThisisTowerMap);
        }
        else
        {
            InitSelectmap();
            int index = 0;
            for (int i = 0; i < md.Length; i++)
            {
                if (map.Length > index)
                {
                    if (md[i].towerId == 0)
                    {
                        continue;
                    }
                    map[index].gameObject.SetActive(true);
                    map[index].data = md[i];
                    index++;
                }
            }
        }
    }

    public void InitSelectmap() {
        for (int i = 0; i < map.Length; i++)
        {
            map[i].data = null;
            map[i].gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// A cleared tower can't be challenged; the fireworks and clear banner held by GameManager are
    /// switched off again when an uncleared one is shown.
    /// </summary>
    public void ShowInfo(MapData data)
    {
        mapInfo.SetActive(true);
        if (data.clear)
        {
            challengeButton.GetComponent<Button>().interactable = false;
            text.text = data.towerName + "\n주인 : " + data.clearId;

            GameManager.instance.fireWork.SetActive(true);
            GameManager.instance.mapClear.SetActive(true);
            GameManager.instance.clearId.text = data.clearId;
        }
        else
        {
            if (GameManager.instance.fireWork.activeSelf || GameManager.instance.mapClear.activeSelf)
            {
                GameManager.instance.fireWork.SetActive(false);
                GameManager.instance.mapClear.SetActive(false);
            }
            challengeButton.GetComponent<Button>().interactable = true;
            if (data.rewardItem != 0)
            {
                // rewardItem is cast to Item.ItemType to look up the item prefab whose name is
                // shown; 0 means no item.
                text.text = data.towerName + "\n보상금 : " + data.rewardGold + "\n보상아이템 : " + ItemManager.itemList[(Item.ItemType)data.rewardItem].GetComponent<Item>().data.itemName;
            }
            else
            {
                text.text = data.towerName + "\n보상금 : " + data.rewardGold;
            }
        }
    }

    /// <summary>
    /// A click that reaches this object closes an open info panel.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (mapInfo.activeSelf)
        {
            mapInfo.SetActive(false);
        }
    }
}
