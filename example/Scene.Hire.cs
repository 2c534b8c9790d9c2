// The host's part: hiring a character and entering the tower. The gacha panel
// (GameManager.selectCharacterGotcha: pay tiers of CharacterManager.payStatus, the envelope, the
// paper prefab with SelectCharacter, CharacterDesc and StatusText rows, the anchor prefab), the go
// button, the loading bar of the walk-in and the check-start stamp of the local bag.
using UnityEngine;
using UnityEngine.UI;
using Epic = CharacterManager.EpicType;

public partial class Scene
{
    partial void BuildHire()
    {
        // Fills CharacterManager's pay tiers, then builds the gacha panel, the walk-in loading bar
        // and the local bag's start controls. It reads gm, chars and inv, which BuildManagers
        // creates, so it has to run after that method.
        chars.payStatus = new[]
        {
            PayTier(100, CharacterManager.PayType._100G, "용병 1~2명, 대부분 평범한 용병",
                new[] { Epic.Normal, Epic.Magic, Epic.Stronger }, new[] { 80f, 15, 5 }, new[] { 70f, 30 }),
            PayTier(250, CharacterManager.PayType._250G, "용병 1~3명, 마법사와 강자가 더 자주",
                new[] { Epic.Normal, Epic.Magic, Epic.Stronger, Epic.Legend }, new[] { 50f, 30, 15, 5 }, new[] { 40f, 40, 20 }),
            PayTier(500, CharacterManager.PayType._500G, "용병 2~4명, 전설과 영웅도 나온다",
                new[] { Epic.Normal, Epic.Magic, Epic.Stronger, Epic.Legend, Epic.Honor }, new[] { 20f, 35, 25, 15, 5 }, new[] { 0f, 50, 35, 15 }),
        };

        GameObject panel = gm.selectCharacterGotchaPanel = Make("selectCharacterGotchaPanel", gm.uiPanel, typeof(Image));
        SelectCharacterGotcha scg = gm.selectCharacterGotcha = Make<SelectCharacterGotcha>("selectCharacterGotcha", panel.transform);
        // Bottom goes under the prefabs holder rather than the panel. Its SpringJoint2D can
        // connect to the Rigidbody2D that PaperPrefab puts on each paper.
        scg.Bottom = Make("Bottom", prefabs.transform, typeof(SpringJoint2D));
        scg.paper = PaperPrefab();
        scg.envelope = Make("envelope", scg.transform, typeof(Image)).transform;
        scg.envelopeTop = Make("envelopeTop", scg.envelope, typeof(Image)).transform;
        // The hire, close and paper arrow buttons bound below are not assigned in this method, so
        // their binding comes after Fill(scg).
        Fill(scg);
        Bind(Make("payLeft", scg.transform, typeof(Image)), scg.Left);
        Bind(Make("payRight", scg.transform, typeof(Image)), scg.Right);
        Bind(scg.hireButton, scg.Hire);
        Bind(scg.closeButton, gm.CloseSelectCharacterGotcha);
        Bind(scg.paperLeft, scg.PaperLeft).gameObject.SetActive(false);
        Bind(scg.paperRight, scg.PaperRight).gameObject.SetActive(false);
        scg.envelope.gameObject.SetActive(false);
        // The go button sits on the panel, not on the gacha object, and calls gm.gameTest.
        gm.goButton = Bind(Make("goButton", panel.transform, typeof(Image)), gm.gameTest);
        gm.goButton.gameObject.SetActive(false);
        // Children hidden above keep their own inactive state when the panel is shown later.
        panel.SetActive(false);

        // The walk-in bar lives on the map panel, not the gacha panel, and starts hidden.
        TextTTT bar = gm.loadingBar = Make<TextTTT>("loadingBar", gm.mapPanel);
        bar.txt = Make<Text>("txt", bar.transform);
        bar.img = Make<Image>("img", bar.transform);
        bar.str = "";
        bar.gameObject.SetActive(false);

        // The stamp that starts the run from the local bag (InventoryManager.CheckStart).
        inv.checkStartButton = Bind(Make("checkStartButton", inv.transform, typeof(Image)), inv.CheckStart);
        inv.checkStartConfim = Make<Image>("checkStartConfim", inv.transform);
        inv.checkConfirm = Make<Image>("checkConfirm", inv.transform);
        inv.closeLocal = Bind(Make("closeLocal", inv.transform, typeof(Image)), gm.CloseLocalInventory);
        // A Component array lets the buttons and images be hidden in one loop through each one's
        // GameObject.
        foreach (Component c in new Component[] { inv.checkStartButton, inv.checkStartConfim, inv.checkConfirm, inv.closeLocal }) c.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds one tier. Epic entries pair epics[i] with epicChances[i], so epicChances needs at
    /// least as many entries as epics: a shorter array throws IndexOutOfRangeException, and extra
    /// entries are ignored.
    /// </summary>
    static CharacterManager.PayStatus PayTier(int amount, CharacterManager.PayType type, string desc, Epic[] epics, float[] epicChances, float[] countChances)
    {
        CharacterManager.PayStatus pay = new CharacterManager.PayStatus { amount = amount, type = type, desc = desc,
            typePercentages = new CharacterManager.CharacterPercentage[epics.Length], numPercantage = new CharacterManager.CharacterNumPercantage[countChances.Length] };
        for (int i = 0; i < epics.Length; i++) pay.typePercentages[i] = new CharacterManager.CharacterPercentage { type = epics[i], percent = epicChances[i] };
        // The count is the index plus one. For the 500G tier, countChances { 0, 50, 35, 15 } gives
        // 1 at 0%, 2 at 50%, 3 at 35% and 4 at 15%.
        for (int i = 0; i < countChances.Length; i++) pay.numPercantage[i] = new CharacterManager.CharacterNumPercantage { number = i + 1, percent = countChances[i] };
        return pay;
    }

    /// <summary>A paper: the character's picture, name, description with a row a skill, five stat
    /// rows, the stamp, its select and close buttons; a Rigidbody2D for the anchor's spring.</summary>
    GameObject PaperPrefab()
    {
        SelectCharacter paper = Make<SelectCharacter>("paper", prefabs.transform);
        paper.gameObject.AddComponent<Image>();
        paper.gameObject.AddComponent<Rigidbody2D>();
        CharacterDesc desc = paper.characterDesc = paper.gameObject.AddComponent<CharacterDesc>();
        desc.descPanel = Make("descPanel", paper.transform).transform;
        desc.desc = Make<Text>("desc", desc.descPanel);
        desc.SkillGrid = Make<GridLayoutGroup>("SkillGrid", desc.descPanel);
        CharacterSkillDesc skill = Fill(Prefab<CharacterSkillDesc>("Skill"));
        desc.Skill = skill.gameObject;
        paper.statusListGroup = Make<GridLayoutGroup>("statusPanel", paper.transform);
        paper.statusPanel = paper.statusListGroup.gameObject;
        // Five rows, where index i takes StatusText.Type value i for both its object name and its
        // type. A value with no enum name appears as its number in the name.
        paper.statusText = new StatusText[5];
        for (int i = 0; i < 5; i++)
        {
            StatusText row = paper.statusText[i] = Fill(Make<StatusText>("statusText" + (StatusText.Type)i, paper.statusPanel.transform));
            row.type = (StatusText.Type)i;
        }
        paper.characterImg = Make<Image>("characterImg", paper.transform);
        paper.characterName = Make<Text>("characterName", paper.transform);
        paper.stamp = Make("stamp", paper.transform, typeof(Image)).transform;
        paper.stamp.gameObject.SetActive(false);
        paper.selectButton = Bind(Make("selectButton", paper.transform, typeof(Image)), paper.Select);
        paper.closeButton = Bind(Make("closeButton", paper.transform, typeof(Image)), paper.Close);
        return paper.gameObject;
    }
}
