/*
 * Runs the reward screen. StartReward fades in a dark overlay and spawns a chest, and
 * ConfirmReward shows the item that RewardBox set in item. CloseAnimation destroys the chest,
 * closes the item, and fades the overlay out. ClosePanel then hides everything and ends the battle
 * or the stage, depending on GameManager's clear flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{
    public Image panel;
    public Transform rewardLocation;
    public GameObject rewardBox;
    public Image itemPanel;
    public Text descreption;
    public Text itemName;
    public Transform itemLocation;
    
    public Item item;
    public GameObject chest;
    bool isStart = false;
   public void StartReward()
    {
        // The fade and the chest spawn start in the same frame, and isStart allows a single
        // CloseAnimation to run afterwards.
        StartCoroutine(StartBackgroundAnimation());
        Instantiate(rewardBox, Vector3.zero, Quaternion.identity, rewardLocation);
        isStart = true;
    }
   IEnumerator StartBackgroundAnimation()
   {
        float time = 2f;
        float els = 0f;
        while(els < time)
        {
            els += Time.deltaTime;
            // Alpha goes up to about 0.5 over 2 seconds; at 1 second it is 0.25.
            panel.color = new Color(0, 0, 0, (els*0.5f) / time);
            yield return null;
        }
   }
    /// <summary>
    /// item must be set before this call, which RewardBox.GetReward does.
    /// </summary>
    public void ConfirmReward()
    {
        itemName.color = item.ItemColor();
        itemPanel.gameObject.SetActive(true);
        itemName.text = item.data.itemName;
        descreption.text = item.data.description;
        itemPanel.GetComponent<Animator>().Play("Confirm");
    }
    public void CloseAnimation()
    {
        // isStart makes sure that repeated close requests run the teardown only once for each
        // StartReward.
        if (isStart)
        {
            
            if (chest != null)
            {
                Destroy(chest);
            }
            itemPanel.GetComponent<Animator>().Play("Close");
            // The item must have a RewardItem component, which RewardBox adds when it spawns the
            // item.
            item.GetComponent<RewardItem>().Close();
            StartCoroutine(CloseBackgroundAnimation());
            isStart = false;
        }

    }
    IEnumerator CloseBackgroundAnimation()
    {
        float time = 1f;
        float els = 0f;
        while(els < time)
        {
            els += Time.deltaTime;
            // Alpha reaches 0 after 0.5 seconds and is kept at 0 from then on, but the loop
            // continues for the full second before ClosePanel runs.
            panel.color = new Color(0, 0, 0, 0.5f - els);
            if(panel.color.a < 0f)
            {
                panel.color = new Color(0, 0, 0, 0f);
            }
            yield return null;
        }
        ClosePanel();
        yield return null;
    }
    public void ClosePanel()
    {
        itemPanel.gameObject.SetActive(false);
        panel.gameObject.SetActive(false);
        // If the stage is not cleared, the battle ends because the monster died; otherwise
        // BattleManager closes the battle as cleared.
        if (GameManager.instance.clear == false)
        { 
            GameManager.instance.BattleEnd(BattleManager.BattleEndType.MONSTERDIE);
        }
        else
        {
            BattleManager.instance.BattleClose(BattleManager.BattleEndType.CLEAR);
        }
      
      
    }
    
}
