// The host's part: the scene's managers, one object each under the root canvas, and the screens
// of the boot, log-in, account creation, main menu, gold, alert, update, exit, loading and tips.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class Scene
{
    /// <summary>
    /// BuildManagers creates these sixteen managers. BuildHire, BuildInventory and BuildScreen
    /// dereference them, so BuildManagers has to run before those.
    /// </summary>
    public GameManager gm;
    public UIControl ui;
    public BattleManager bm;
    public InventoryManager inv;
    public EquipmentManager eq;
    public CharacterManager chars;
    public MonsterManager monsterManager;
    public ItemManager items;
    public CardManager cards;
    public BuffManager buffs;
    public MapAudio mapAudio;
    public Tips tips;
    public Tutorial tutorial;
    public TextManager textManager;
    public Gotcha gotcha;
    public GoogleAdManager ads;

    /// <summary>
    /// Makes one object per manager under the root and links three of them into GameManager. It
    /// then builds GameManager's screens, the tip panels and MapAudio's named clips.
    /// </summary>
    partial void BuildManagers()
    {
        Transform r = root.transform;
        gm = Make<GameManager>("GameManager", r);
        ui = Make<UIControl>("UIControl", r);
        bm = Make<BattleManager>("BattleManager", r);
        inv = Make<InventoryManager>("InventoryManager", r);
        eq = Make<EquipmentManager>("EquipmentManager", r);
        chars = Make<CharacterManager>("CharacterManager", r);
        monsterManager = Make<MonsterManager>("MonsterManager", r);
        items = Make<ItemManager>("ItemManager", r);
        cards = Make<CardManager>("CardManager", r);
        buffs = Make<BuffManager>("BuffManager", r);
        mapAudio = Make<MapAudio>("MapAudio", r);
        tips = Make<Tips>("Tips", r);
        tutorial = Make<Tutorial>("Tutorial", r);
        textManager = Make<TextManager>("TextManager", r);
        gotcha = Make<Gotcha>("Gotcha", r);
        ads = Make<GoogleAdManager>("GoogleAdManager", r);
        // All sixteen managers go into toFill, in the order they were made.
        toFill.AddRange(new Component[] { gm, ui, bm, inv, eq, chars, monsterManager, items, cards, buffs, mapAudio, tips, tutorial, textManager, gotcha, ads });
        // GameManager gets direct references to the battle, inventory and equipment managers. The
        // other managers are reached through this class's fields.
        gm.battleManager = bm;
        gm.inventoryManager = inv;
        gm.equipmentManager = eq;

        Transform g = gm.transform;
        // Unlike the other sections, the log-in section is made with Make rather than Panel, so it
        // is not hidden here and starts visible.
        gm.loginSection = Make("loginSection", g);
        Transform login = gm.loginSection.transform;
        gm.inputID = Make<InputField>("inputID", login);
        gm.inputPass = Make<InputField>("inputPass", login);
        gm.rememberID = Make<Toggle>("rememberID", login);
        gm.rememberID.isOn = false;
        gm.loginButton = MakeButton("loginButton", login, gm.Login);
        gm.createButton = MakeButton("createButton", login, gm.CreateID);

        gm.createSection = Panel("createSection", g);
        Transform create = gm.createSection.transform;
        gm.inputCreateID = Make<InputField>("inputCreateID", create);
        gm.inputCreatePass = Make<InputField>("inputCreatePass", create);
        gm.createConfirmButton = MakeButton("createConfirmButton", create, gm.CreateConfirm);
        gm.cancelCreateButton = MakeButton("cancelCreateButton", create, gm.CancelCreate);

        gm.mainMenu = Panel("mainMenu", g);
        Transform menu = gm.mainMenu.transform;
        gm.userIdText = Make<Text>("userIdText", menu);
        gm.locationText = Make<Text>("locationText", menu);
        gm.goldImage = Make<Image>("goldImage", menu);
        gm.goldText = Make<Text>("goldText", menu);
        // MakeButton returns the Button, and these fields keep its GameObject. The select-map and
        // change-map buttons both open gm.OpenSelectMap, but only the change-map one starts
        // hidden.
        gm.selectMapButton = MakeButton("selectMapButton", menu, gm.OpenSelectMap).gameObject;
        gm.startButton = MakeButton("startButton", menu, gm.OpenSelectCharacterGotcha).gameObject;
        // The start button carries its label as a child Text and starts hidden.
        Make<Text>("startText", gm.startButton.transform).text = "Enter Dungeon";
        gm.startButton.SetActive(false);
        gm.changeMapButton = MakeButton("changeMapButton", menu, gm.OpenSelectMap).gameObject;
        gm.changeMapButton.SetActive(false);
        gm.inventoryButton = MakeButton("inventoryButton", menu, gm.OpenInventory).gameObject;
        gm.editButton = MakeButton("editButton", menu, gm.OpenEditBattleInventory).gameObject;
        // A null action makes MakeButton return the Button without a binding. BuildScreen still
        // adds the click sound to it.
        gm.shopButton = MakeButton("shopButton", menu, null).gameObject;

        gm.updatePanel = Panel("updatePanel", g);
        MakeButton("updateButton", gm.updatePanel.transform, gm.GoPlayStore);
        gm.exitPanel = Panel("exitPanel", g);
        MakeButton("closeExitButton", gm.exitPanel.transform, gm.CloseExitPanel);
        MakeButton("endAppButton", gm.exitPanel.transform, gm.EndApp);
        gm.wifiCheckPanel = Panel("wifiCheckPanel", g);
        gm.wifiCheckPanel.AddComponent<WifiCheck>().wifi = Make<Image>("wifi", gm.wifiCheckPanel.transform);
        gm.loadingPanel = Panel("loadingPanel", g);
        // The spinner here is the loading panel's first. BuildScreen adds the bars and the other
        // spinners.
        Make("spinner", gm.loadingPanel.transform, typeof(Image), typeof(SimpleLoading));
        gm.alertPanel = Panel("alertPanel", g);
        gm.alertText = Make<Text>("alertText", gm.alertPanel.transform);
        MakeButton("closeAlertButton", gm.alertPanel.transform, gm.CloseAlert);

        tips.tipPanel = Make("tipPanel", tips.transform).GetComponent<RectTransform>();
        tips.tipObject = Make("tipObject", tips.tipPanel).GetComponent<RectTransform>();
        tips.title = Make<Text>("title", tips.tipObject);
        tips.desc = Make<Text>("desc", tips.tipObject);
        // Only the tip object is hidden; the tip panel and the location panel stay active.
        tips.tipObject.gameObject.SetActive(false);
        tips.locationPanel = Make("locationPanel", tips.transform).GetComponent<RectTransform>();
        tips.playerName = Make<Text>("playerName", tips.locationPanel);
        tips.location = Make<Text>("location", tips.locationPanel);

        // Reflection gives every public AudioClip field a new clip named after the field.
        // GetFields() returns public fields only, and the array fields are not of type AudioClip,
        // so they are set one by one below.
        foreach (var field in typeof(MapAudio).GetFields())
            if (field.FieldType == typeof(AudioClip)) field.SetValue(mapAudio, new AudioClip { name = field.Name });
        mapAudio.hireSound = new[] { new AudioClip { name = "hireSound" } };
        mapAudio.CardGetSound = new[] { new AudioClip { name = "CardGetSound" } };
        // Makes one SoundStruct per value of MapAudio.Sound, each clip named after its value, so a
        // new enum value gets an entry without changes here.
        mapAudio.soundStruct = Array.ConvertAll((MapAudio.Sound[])Enum.GetValues(typeof(MapAudio.Sound)),
            s => new MapAudio.SoundStruct { sound = s, clip = new AudioClip { name = s.ToString() } });
    }

    /// <summary>A panel that starts hidden.</summary>
    static GameObject Panel(string name, Transform parent)
    {
        // The Image is added with the object, and the panel is returned already inactive, so a
        // caller only has to activate it.
        GameObject panel = Make(name, parent, typeof(Image));
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Makes an object with an Image and a Button. With a null action it returns the unbound
    /// Button; otherwise it returns whatever Bind returns for the object.
    /// </summary>
    static Button MakeButton(string name, Transform parent, UnityAction action)
    {
        GameObject go = Make(name, parent, typeof(Image), typeof(Button));
        return action == null ? go.GetComponent<Button>() : Bind(go, action);
    }
}
