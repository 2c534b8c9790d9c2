// The host's part: after a battle (shared/jobs.md §11, §12). The reward panel (BattleManager.rewardPanel:
// its dark overlay, the box prefab whose "Open" clip fires GetReward, the item panel that a tap
// closes), the check stamp of the local bag, the go-on/go-home selection, the result panel (texts,
// dead stamp, ad rescue, the result bag) and the tower-clear banner.
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
    partial void BuildAfterBattle()
    {
        Transform at = root.transform;
        RewardPanel reward = bm.rewardPanel = Make<RewardPanel>("rewardPanel", at);
        reward.panel = reward.gameObject.AddComponent<Image>();
        reward.rewardLocation = Make("rewardLocation", reward.transform).transform;
        reward.itemPanel = Make<Image>("itemPanel", reward.transform);
        reward.itemPanel.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(TimedClip("Confirm"), TimedClip("Close"));
        reward.itemName = Make<Text>("itemName", reward.itemPanel.transform);
        reward.descreption = Make<Text>("descreption", reward.itemPanel.transform);
        reward.itemLocation = Make("itemLocation", reward.itemPanel.transform).transform;
        Bind(reward.itemPanel, reward.CloseAnimation).gameObject.SetActive(false);
        RewardBox box = Make<RewardBox>("rewardBox", prefabs.transform);
        box.gameObject.AddComponent<Image>();
        box.timerImg = Make<Image>("timerImg", box.transform);
        box.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(TimedClip("Open", "GetReward"));
        reward.rewardBox = Bind(box, box.Open).gameObject;
        reward.gameObject.SetActive(false);

        if (inv.checkButton == null) inv.checkButton = Bind(Make("checkButton", inv.transform, typeof(Image)), inv.Check);
        inv.checkButton.gameObject.SetActive(false);

        SelectionPanel selection = gm.selectionPanel = Make<SelectionPanel>("selectionPanel", at);
        selection.gameObject.AddComponent<Image>();
        selection.selectionGrid = Make("selectionGrid", selection.transform, typeof(GridLayoutGroup));
        selection.selectionText = new Text[2];
        for (int i = 0; i < selection.selectionText.Length; i++)
        {
            selection.selectionText[i] = Make<Text>("selectionText" + i, selection.selectionGrid.transform);
            selection.selectionText[i].gameObject.AddComponent<SelectionLump>();
            selection.selectionText[i].gameObject.SetActive(false);
        }
        selection.selectionTimer = Make<Image>("selectionTimer", selection.transform);
        selection.selectionTimer.gameObject.SetActive(false);
        selection.gameObject.SetActive(false);

        // The result panel: its Image is the backdrop; the texts are filled at the end (toFill). Its
        // clips need no events: BattleResult ends its close itself after the fade (CloseResultEnd).
        gm.battleResultPanel = Make("battleResultPanel", at, typeof(Image));
        BattleResult result = gm.battleResult = Make<BattleResult>("battleResult", gm.battleResultPanel.transform);
        result.bg = gm.battleResultPanel.GetComponent<Image>();
        result.animator = result.gameObject.AddComponent<Animator>();
        result.animator.runtimeAnimatorController = new RuntimeAnimatorController(TimedClip("Open"), TimedClip("Close"));
        result.deadStamp = Make("deadStamp", result.transform, typeof(Image)).transform;
        result.adButton = Bind(Make("adButton", result.transform, typeof(Image)), result.Closead).transform;
        result.adImage = Make("adImage", result.transform, typeof(Image)).transform;
        result.adText = Make("adText", result.transform, typeof(Text)).transform;
        result.adText.GetComponent<Text>().text = "광고 보고 절반 지키기";
        foreach (Transform t in new[] { result.deadStamp, result.adButton, result.adImage, result.adText }) t.gameObject.SetActive(false);
        Bind(Make("closeResultButton", result.transform, typeof(Image)), result.CloseResultPanel);
        toFill.Add(result);
        // The result bag (built with the other bags) is shown in the result panel.
        inv.resultInventorySpace[0].transform.parent.SetParent(result.transform);
        gm.battleResultPanel.SetActive(false);

        if (gm.battleClear == null)
        {
            gm.battleClear = Make("battleClear", at, typeof(Image), typeof(ClearControll), typeof(Animator));
            gm.battleClear.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(TimedClip("CloseClear", "Close"));
            Make<Text>("battleClearText", gm.battleClear.transform).text = "탑 클리어!";
            gm.battleClear.SetActive(false);
        }
    }

    /// <summary>A half-second clip, with an event at its end when a method is named.</summary>
    static AnimationClip TimedClip(string name, string endEvent = null)
    {
        return new AnimationClip { name = name, length = 0.5f,
            events = endEvent == null ? new AnimationEvent[0] : new[] { new AnimationEvent { time = 0.5f, functionName = endEvent } } };
    }
}
