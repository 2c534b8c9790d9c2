/*
 * Manages a reward chest. A ten-second countdown drains a fill image, and the chest opens by
 * itself when the countdown runs out, or earlier if Open is called. GetReward draws one item type
 * at random from BattleManager's pending list and empties the list. Unless the draw is SOLD_OUT,
 * it spawns the item into the reward panel, shows the item's details, and hands the item to
 * GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class RewardBox : MonoBehaviour
{
    public Image timerImg;
    IEnumerator timer;
    bool isOpen = false;
    public GameObject ItemPanel;
    void Start()
    {
        timer = TimerStart();
        StartCoroutine(timer);
        RectTransform rect = GetComponent<RectTransform>();
        rect.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Stops the countdown and plays the open animation; isOpen makes sure the animation plays only
    /// once, even when both the timer and a direct call reach this method.
    /// </summary>
    public void Open()
    {
        StopCoroutine(timer);
        if (!isOpen)
        {
            isOpen = true;
            GetComponent<Animator>().Play("Open");
        }
    }
   
    public void GetReward()
    {
        // The maximum in the integer Random.Range is exclusive, so with 4 items the index is
        // between 0 and 3.
        Item.ItemType data = BattleManager.instance.items[Random.Range(0, BattleManager.instance.items.Count)];
      
        // The list is emptied after a single draw, whichever type comes out.
        BattleManager.instance.items.Clear();
        
        if(data != Item.ItemType.SOLD_OUT)
        {
            var item_data = Instantiate(ItemManager.itemList[data], Vector3.zero, Quaternion.identity, BattleManager.instance.rewardPanel.itemLocation);
            // The panel needs the item and this chest before ConfirmReward reads the item's data
            // and before CloseAnimation later destroys the chest.
            BattleManager.instance.rewardPanel.item = item_data.GetComponent<Item>();
            BattleManager.instance.rewardPanel.chest = gameObject;
            BattleManager.instance.rewardPanel.ConfirmReward();
            RectTransform rect = item_data.GetComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            item_data.GetComponent<Image>().raycastTarget = false;
            // This adds the pulse animation, and it provides the Close method that RewardPanel
            // calls when the panel is dismissed.
            item_data.AddComponent<RewardItem>();
            GameManager.instance.GetItem(item_data.GetComponent<Item>());
        }
      
    }
    IEnumerator TimerStart()
    {
        float _time = 10f;
        float elsTime = 0f;
        while (true)
        {
            elsTime += Time.deltaTime;
            // The fill goes down in a straight line from 1 to 0; for example, 2.5 seconds into the
            // 10-second countdown it is 0.75.
            float amount = 1f - elsTime / _time;
            timerImg.fillAmount = amount;
            if (elsTime > _time)
            {
                Open();
                break;
            }
            yield return null;
        }
    }
}
