/*
 * Runs the client's main scene: login and account creation, picking a tower map, a timed gold
 * counter, sending game state to the socket client, turning comma-separated event states into
 * effects on tower sections, starting and ending battles, and routing inventory and equipment
 * actions. Most player actions only send a request through SqlManager.Instance. Methods such as
 * MakeSelectMap, ShowItemInInventory, RefreshEquip or BattleStart take the returned arrays or JSON
 * text and build the UI from them. The static instance, userId, selectedMap, time and tutorial are
 * shared with other classes. Start must run first, because it claims instance, creates the
 * SocketClient and SqlManager singletons and fills eventDictionary, which EventCallBack and
 * SectionCheck index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
    [Header("User State In Game")]
    static public string version;
    /// <summary>
    /// Set to the typed ID in Login. It is compared with GameData.userId and targetId to tell this
    /// player's own events from other players' events.
    /// </summary>
    static public string userId;
    /// <summary>
    /// Takes the same typed ID as userId in Login.
    /// </summary>
    static public string userName;
    /// <summary>
    /// Null means no tower has been chosen. SetUI, CloseSelectMap and MapDeselect branch on it.
    /// MapSelectComplete copies it from MapLump.tempSelectMap.
    /// </summary>
    static public MapData selectedMap;
    /// <summary>
    /// Time of the last gold payout, as "yyyy-MM-dd HH:mm:ss" text. goldTime parses it with
    /// DateTime.Parse every frame, so it must hold a parseable time before goldChange is called.
    /// </summary>
    static public string time;

    /// <summary>
    /// Holds a lambda that reruns SocketStart for the tower picked in SelectMapData, with the same
    /// GameData and the "loginComplete" style.
    /// </summary>
    public UnityAction socketFunction;
    public UnityAction battleNextFunction;

    [Header("Camera, Canvas, LoadingBar")]
    public Transform mapCamera;
    public GameObject canvas;
    public Transform mapPanel;
    public Transform uiPanel;
    public GameObject map;
    public Camera cam;
    public TextTTT loadingBar;
    public GameObject loadingPanel;
    public GameObject wifiCheckPanel;
    public GameObject updatePanel;

    public RaycastHit2D ray;
    public Vector2 point;

    [Header("Clear")]
    public GameObject battleClear;
    public GameObject mapClear;
    public Text clearId;
    public GameObject fireWork;
    /// <summary>
    /// Set true in CloseBattleClear and reset by the GOHOME or CLEAR end of a run in BattleEnd.
    /// </summary>
    public bool clear;

    [Header("Tower, loading boolean")]
    public bool isExistTower = false;
    /// <summary>
    /// Guards item actions: UseItem does nothing while it is true. InvenToBattle, BattleToInven and
    /// LocaltoBattle set it before their requests and do not clear it themselves.
    /// </summary>
    public bool loading = false;
    /// <summary>
    /// While true, several methods hand off to Tutorial.instance steps, OpenLocalInventory does
    /// nothing, and InvenToBattle fills the bags from fixed data instead of asking the server.
    /// </summary>
    public static bool tutorial = true;

    [Header("Shop")]
    public int gold;
    public Text goldText;
    public Image goldImage;

    [Header("Equipment")]
    public EquipmentManager equipmentManager;
    public GameObject equipment;
    public GameObject localEquipment;

    [Header("Inventory")]
    public InventoryManager inventoryManager;
    public GameObject inventory;
    public GameObject battleInventory;
    public GameObject localInventory;
    public GameObject inventoryCloseButton;

    [Header("Battle")]
    public BattleManager battleManager;
    public GameObject battleCanvas;
    public Stats playerStats;
    public SelectionPanel selectionPanel;
    public StageAlarm stageAlarm;

    [Header("Battle Result")]
    public GameObject battleResultPanel;
    public BattleResult battleResult;
    public string deadReason;
    public string towerName;

    [Header("Login")]
    public InputField inputID;
    public InputField inputPass;
    public GameObject loginSection;
    public Button loginButton;
    public Button createButton;

    public InputField inputCreateID;
    public InputField inputCreatePass;
    public GameObject createSection;
    public Button createConfirmButton;
    public Button cancelCreateButton;
    public Toggle rememberID;

    // 캐릭터 선택
    [Header("Select Character")]
    public GameObject selectCharacterGotchaPanel;
    public SelectCharacterGotcha selectCharacterGotcha;

    // 메인메뉴
    [Header("Main Menu")]
    public Text userIdText;
    public Text locationText;
    public GameObject mainMenu;

    // 버튼들
    [Header("Button")]
    public GameObject startButton;
    public GameObject selectMapButton;
    public GameObject inventoryButton;
    public GameObject editButton;
    public GameObject shopButton;
    public GameObject changeMapButton;
    public Button goButton;
    public Button mapSizeButton;

    [Header("Alert")]
    public GameObject alertPanel;
    public Text alertText;

    public GameObject exitPanel;

    [Header("Map Effect")]
    public GameObject healEffect;
    public GameObject attackEffect;


    public SectionInfoPanel sectionInfoPanel;

    [Header("Select Map")]
    public SelectMap selectMap;
    /// <summary>
    /// Claimed in Start by the first GameManager to run. Later copies leave it unchanged.
    /// </summary>
    public static GameManager instance;

    [Header("Evenet")]
    // 이벤트접근 딕셔너리
    public Dictionary<string, eventType> eventDictionary = new Dictionary<string, eventType>();
    //이벤트 종류
    public enum eventType
    {
        /// <summary>
        /// These names are also the tokens in the comma-separated state strings that EventCallBack
        /// and SectionCheck split.
        /// </summary>
        NORMAL,
        FIRE,
        FROZEN,
        BATTLE,
        EXPLOSION,
        STEAL,
        HEAL,
        DARKNESS
    }

    // 이벤트의 대상
    public enum EventDistrict
    {
        /// <summary>
        /// In TowerEventStart, FLOOR, DOWN, UP and CURRENT are worked out from playerStats' floor
        /// and section. TARGETSECTION, SECTIONRANDOMTARGET and TARGET use the section passed in.
        /// </summary>
        FLOOR,
        DOWN,
        UP,
        TARGETSECTION,
        CURRENT,
        SECTIONRANDOMTARGET,
        TARGET
    }

    /// <summary>
    /// In Map, Immediately skips the effect animation. In EventCallBack, only Immediately changes a
    /// section for FIRE, FROZEN, DARKNESS and EXPLOSION, while this player's own SendAttack is
    /// resent as Immediately.
    /// </summary>
    public enum EventSend
    {
        SendAttack,
        SendPositive,
        Immediately
    }

    /// <summary>
    /// Passed to PlayerDieRequest: Die after the player's death, GOHOME after leaving or clearing a
    /// run.
    /// </summary>
    public enum DieRequest
    {
        Die,
        GOHOME
    }

    /// <summary>
    /// NEED makes TowerEventStart merge each section's stored state through SectionCheck first.
    /// NOTNEED sends the bare event name.
    /// </summary>
    public enum DB
    {
        NOTNEED,
        NEED
    }




    // Use this for initialization
    void Start()
    {
        // Only the first GameManager takes the static slot that the rest of the code reaches
        // through GameManager.instance.
        if(!instance)
        {
            instance = this;
        }
        // A sleepTimeout of -1 is Unity's SleepTimeout.NeverSleep, so the screen does not dim
        // during play.
        Screen.sleepTimeout = -1;
        // Both singletons are created here, before SqlManager.Instance or SocketClient.Instance is
        // used below or by any later method.
        SocketClient.create();
        SqlManager.create();
        AudioListener.volume = 0.5f;
        version = Application.version;
        SqlManager.Instance.VersionCheckRequest();
        
        // A saved ID fills the login field and ticks the remember toggle. IDRead returns null when
        // there is no file, which leaves both as the scene set them.
        string idCheck = IDRead();
        if (idCheck != null)
        {
            inputID.text = idCheck;
            rememberID.isOn = true;
        }
            

        // The cast from the index relies on the enum values running 0 to 7 in declaration order,
        // as nothing assigns explicit numbers. For example, i = 1 gives FIRE and the key "FIRE".
        Array enumArray = Enum.GetValues(typeof(eventType));
        for (int i = 0; i < enumArray.Length; i++)
        {
            eventType e = (eventType)i;
            eventDictionary.Add(e.ToString(), e);
        }
    }

    public void UpdatePlease()
    {
        updatePanel.SetActive(true);
    }

    //게임종료
    public void OpenExitPanel()
    {
        exitPanel.SetActive(true);
    }
    public void CloseExitPanel()
    {
        exitPanel.SetActive(false);
    }
    public void EndApp()
    {
        Application.Quit();
    }

    public void GoPlayStore()
    {
        Application.OpenURL("market://details?id=com.example.dungeon");
    }
    // 로딩
    public void LoadingStart()
    {
        loadingPanel.SetActive(true);
    }

    public void LoadingEnd()
    {
        loadingPanel.SetActive(false);
    }

    public void WifiCheckStart()
    {
        wifiCheckPanel.SetActive(true);
    }

    public void WifiCheckEnd()
    {
        wifiCheckPanel.SetActive(false);
    }

    // 로그인
    public void Login()
    {
        // With either field empty the method does nothing and shows no alert.
        if (inputID.text != string.Empty && inputPass.text != string.Empty)
        {
            bool badLetter = false;
            // Each character code must be A–Z (65–90), a–z (97–122) or 0–9 (48–57). For "abc_1",
            // '_' is 95, so badLetter turns true and an alert is shown instead of a request. The
            // loop keeps scanning after a bad character.
            foreach (int c in inputID.text)
            {
                if((c >= 65 && c <= 90) || (c >= 97 && c <= 122) || (c >= 48 && c <= 57))
                {

                }
                else
                {
                    badLetter = true;
                }
            }
            if (badLetter == false)
            {
                // The ID file is written or deleted before the request goes out, so the remember
                // choice sticks even if the login itself then fails.
                if (rememberID.isOn)
                    RememberID(inputID.text);
                else
                    DoNotRemeberID();
                // Both buttons are locked against a second request. SetUI turns loginButton back
                // on.
                loginButton.interactable = false;
                createButton.interactable = false;
                userId = inputID.text;
                userName = inputID.text;

                // Only the password travels with the request. The ID is already in the static
                // userId.
                SqlManager.Instance.LoginRequest(inputPass.text);
            }
            else
            {
                GameManager.instance.Alert("잘못된 문자가 있습니다.");
            }
        }
    }

    public void DoNotRemeberID()
    {
        // Removes the saved ID file under persistentDataPath. If there is no file, nothing
        // happens.
        if (System.IO.File.Exists(Application.persistentDataPath + "/loginData.dat"))
        {
            System.IO.File.Delete(Application.persistentDataPath + "/loginData.dat");
        }
    }

    public void RememberID(string str)
    {
        // Overwrites the whole file with the ID as plain text.
        System.IO.File.WriteAllText(Application.persistentDataPath + "/loginData.dat", str);
    }

    public string IDRead()
    {
        // Stays null when there is no file. An empty file gives an empty string instead, which
        // Start still treats as a saved ID.
        string data = null;
        if (System.IO.File.Exists(Application.persistentDataPath + "/loginData.dat"))
        {
            data = System.IO.File.ReadAllText(Application.persistentDataPath + "/loginData.dat");
        }

        return data;
    }

    public void CreateID()
    {
        // Switches to the account form and clears the login fields, so a typed password does not
        // stay in them.
        loginSection.SetActive(false);
        createSection.SetActive(true);

        inputID.text = string.Empty;
        inputPass.text = string.Empty;
    }

    public void CreateConfirm()
    {
        // Uses the same empty-field and letter/digit rule as Login. Unlike Login, it does not
        // touch the remember file or set userId.
        if (inputCreateID.text != string.Empty && inputCreatePass.text != string.Empty)
        {
            bool badLetter = false;
            foreach (int c in inputCreateID.text)
            {
                if ((c >= 65 && c <= 90) || (c >= 97 && c <= 122) || (c >= 48 && c <= 57))
                {

                }
                else
                {
                    badLetter = true;
                }
            }
            if (badLetter == false)
            {
                // Both buttons stay locked once the request is sent. Nothing in this method
                // unlocks them.
                createConfirmButton.interactable = false;
                cancelCreateButton.interactable = false;
                SqlManager.Instance.CreateRequest(inputCreateID.text, inputCreatePass.text);
            }
            else
            {
                GameManager.instance.Alert("잘못된 문자가 있습니다.");
            }
        }
    }

    public void CancelCreate()
    {
        // Returns to the login form and clears the account form's fields.
        loginSection.SetActive(true);
        createSection.SetActive(false);

        inputCreateID.text = string.Empty;
        inputCreatePass.text = string.Empty;
    }

    public void gameTest()
    {
        // Locks the main menu buttons and closes the character panel, which also closes the
        // inventory panels, before asking the server to start the game. BattlePanelClose unlocks
        // the buttons again.
        Tips.instance.TipStart();
        SetButtonActive(false);
        CloseSelectCharacterGotcha();


        SqlManager.Instance.StartGameRequest();

    }

    // 버튼 활성화 비활성화
    public void SetButtonActive(bool active)
    {
        // Only the five menu buttons change. selectMapButton, goButton and mapSizeButton are left
        // as they are. Each object must carry a Button component, or GetComponent returns null and
        // the call throws.
        if (active)
        {
            startButton.GetComponent<Button>().interactable = true;
            inventoryButton.GetComponent<Button>().interactable = true;
            editButton.GetComponent<Button>().interactable = true;
            shopButton.GetComponent<Button>().interactable = true;
            changeMapButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            startButton.GetComponent<Button>().interactable = false;
            inventoryButton.GetComponent<Button>().interactable = false;
            editButton.GetComponent<Button>().interactable = false;
            shopButton.GetComponent<Button>().interactable = false;
            changeMapButton.GetComponent<Button>().interactable = false;
        }
    }

    public void MakeSelectMap(MapData[] md)
    {
        selectMap.ShowSelectMap(md);
    }

    public void SelectMapData(MapData data)
    {
        // The GameData holds only the user and the tower. It is kept in socketFunction's closure,
        // so a later rerun sends the same object.
        GameData g = new GameData();
        g.userId = userId;
        g.towerId = data.towerId;
        //접속할 맵 소켓통신 등록
        socketFunction = () => { SocketStart(g, "loginComplete"); };
        // Connects to the chosen tower, asks the server to build its castle, and then opens that
        // map's detail view.
        SocketStart(g, "loginComplete");
        //간접 접속해서 맵 세팅
        Make(data);
        //맵 상세정보 화면 열기
        selectMap.ShowInfo(data);
    }
    //맵 선택시리즈
    public void OpenSelectMap()
    {
        // Asks for the map list before showing the panel. MakeSelectMap hands the list to
        // selectMap once it arrives.
        SqlManager.Instance.MapInfoRequest();
        selectMap.gameObject.SetActive(true);
    }
    
    public void CloseSelectMap()
    {
        selectMap.mapInfo.SetActive(false);
        selectMap.gameObject.SetActive(false);
        // With no committed map, the previewed tower is destroyed, the socket is left and the
        // location text is reset to the no-tower message.
        if (selectedMap == null)
        {
            Tower.Instance.DestroyTower();
            SocketClient.Instance.Out();
            SetUI(new GameData());
        }
            
        else if (selectedMap != null && selectedMap != MapLump.tempSelectMap)
        {
            GameData data = new GameData();
            data.userId = userId;
            data.towerId = selectedMap.towerId;
            SocketStart(data, "loginComplete");
            Make(selectedMap);
            
            
        }
        
    }

    public void MapSelectComplete()
    {
        // Commits the previewed map. SetUI is then called with an empty GameData, whose floor is
        // 0, so the start button's label is left alone.
        selectedMap = MapLump.tempSelectMap;
        selectMapButton.SetActive(false);
        startButton.SetActive(true);
        changeMapButton.SetActive(true);
        SetUI(new GameData());
        selectMap.mapInfo.SetActive(false);
        selectMap.gameObject.SetActive(false);
        mainMenu.SetActive(true);

        if(tutorial)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Challenge_Information);
        }
    }

    public void MapDeselect()
    {
        // selectedMap is cleared before CloseSelectMap runs, so that call takes its null branch:
        // it destroys the tower and leaves the socket.
        selectedMap = null;
        selectMapButton.SetActive(true);
        startButton.SetActive(false);
        changeMapButton.SetActive(false);
        SetUI(new GameData());
        CloseSelectMap();
        mainMenu.SetActive(true);
    }

   
    //골드시리즈
    public void goldChange()
    {
        // Each call starts its own goldTime loop. That loop never returns, so it runs until
        // stopped or until this object goes away.
        StartCoroutine(goldTime());
    }

    IEnumerator goldTime()
    {
        // One payout of 100 gold per whole minute since time, capped at 500. gainMilliSec is
        // 60000, the period used by the fill bar.
        int gainMinute = 1;
        int maxGold = 500;
        float gainMilliSec = gainMinute * 60 * 1000;
        if (gold < maxGold)
        {
            // Catch-up for time that passed before the loop started. Example: time 10:00:00, now
            // 10:03:30, gold 200: whole minutes = 3, index = 300, d = 10:03:00, gold = 500. time
            // becomes 10:03:00 and GainGoldRequest gets -300.
            if ((DateTime.Now - DateTime.Parse(time)).TotalMinutes > gainMinute)
            {
                int index = 0;
                // The cast truncates, so 3.5 minutes counts as 3. The leftover 30 seconds stays in
                // the gap between d and now.
                index = 100 * ((int)(DateTime.Now - DateTime.Parse(time)).TotalMinutes / gainMinute);
                DateTime d = DateTime.Parse(time).AddMinutes((int)(DateTime.Now - DateTime.Parse(time)).TotalMinutes / gainMinute);
                gold += index;
                // Cap example: gold 450 with 3 minutes earned gives index 300 and gold 750. index
                // becomes 300 - 750 + 500 = 50 and gold 500. Since 300 - 50 = 250 ≥ 100, the saved
                // time becomes five minutes before now instead of d.
                if (gold > maxGold)
                {
                    int temp = index;
                    index += -gold + maxGold;
                    gold = maxGold;

                    if (temp - index >= 100)
                    {
                        d = DateTime.Now.AddMinutes(-5);
                    }
                }
                time = d.ToString("yyyy-MM-dd HH:mm:ss");
                // The server request gets the gained amount negated.
                SqlManager.Instance.GainGoldRequest(-index);
            }
        }

        while (true)
        {
            goldText.text = "x " + gold;
            // Mathf.Lerp clamps its factor to 0..1, so the bar is full at or past one period.
            // Example: 30 s since time gives 30000 / 60000 = 0.5.
            goldImage.fillAmount = Mathf.Lerp(0, 1, (float)(DateTime.Now - DateTime.Parse(time)).TotalMilliseconds / gainMilliSec);
           
            if (gold < maxGold)
            {
                // The check runs every frame, but it can pay out at most once per period, because
                // the saved time moves forward when it does. A gap longer than a minute while the
                // coroutine runs pays 100 for every whole minute, as the catch-up above does.
                if ((float)(DateTime.Now - DateTime.Parse(time)).TotalMilliseconds / gainMilliSec >= 1)
                {
                    // Example: time 10:00:00, now 10:01:10: d = 10:01:00 and index = 100 × 1 =
                    // 100.
                    DateTime d = DateTime.Parse(time).AddMinutes((int)((DateTime.Now - DateTime.Parse(time)).TotalMinutes / gainMinute));
                    int index = 100 * (int)(d - DateTime.Parse(time)).TotalMinutes;
                    gold += index;
                    // Example: gold 450 + 100 = 550, so index = 100 + 500 - 550 = 50 and gold =
                    // 500.
                    if (gold > maxGold)
                    {
                        index += maxGold - gold;
                        gold = maxGold;
                    }
                    time = d.ToString("yyyy-MM-dd HH:mm:ss");
                    SqlManager.Instance.GainGoldRequest(-index);
                }
            }
            yield return null;
        }
    }

    //Socket관련 컨텍스트
    public void Make(MapData data)
    {   
        // Asks the server to build the castle for the given map. MakeTowerUI passes a floor number
        // and its towers straight on to UIControl.
        SqlManager.Instance.MakeCastleRequest(data);
    }

    public void MakeTowerUI(int _floor, TowerData[] td)
    {
        UIControl.Instance.MakeTower(_floor, td);
    }

    public void SetUI(GameData _data)
    {
        // Re-enables the login button that Login locked.
        loginButton.interactable = true;

        // Without a map, the location line shows the no-tower message with the floor and section,
        // and the tutorial goes to its first step. With a map, the tip panel shows the player and
        // location, and towerName is stored for BattleResultStart.
        if (selectedMap == null)
        {
            locationText.text = "선택한 타워가 없습니다 , " + _data.floor + " - " + _data.section;
            if(tutorial)
            {
                Tutorial.instance.TutorialOper(Tutorial.TutorialOrder._0);
            }
        }

        else
        {
            
            locationText.text = selectedMap.towerName + " , " + _data.floor + " - " + _data.section;

            Tips.instance.tipPanel.gameObject.SetActive(true);
            Tips.instance.playerName.text = userId;
            Tips.instance.location.text = _data.floor + " - " + _data.section;

            towerName = selectedMap.towerName;
        }
        // Floor 0 means the player is not in the dungeon. On any other floor, a label still saying
        // "Enter Dungeon", set after a death in BattleEnd, first re-enables the start button. Then
        // the label becomes "Start Battle".
        if (_data.floor != 0)
        {
            if (startButton.GetComponentInChildren<Text>().text == "Enter Dungeon")
                instance.startButton.GetComponent<Button>().interactable = true;

            startButton.GetComponentInChildren<Text>().text = "Start Battle";
        }
    }
    
    public void SetBuffer(string data)
    {
        // Queues the raw text on UIControl's shared static gameBuffer.
        UIControl.gameBuffer.Enqueue(data);
    }

    // json data로 만들어 서버로 전송 + 통신방식에 대한 정보 전달
    public void SetSocket(string _data, string _style)
    {
        try
        {
            // Parses one GameData, stamps the style, and wraps it in a one-element array, so the
            // JSON has the same array shape as SetSockets and SocketStart send.
            GameData _gameData = JsonUtility.FromJson<GameData>(_data);

            _gameData.style = _style;
            List<GameData> temp = new List<GameData>();
            temp.Add(_gameData);

            string info = JsonHelper.ToJson<GameData>(temp.ToArray());
            Debug.Log("Game Socket : " + info);
            SocketClient.Instance.sendGameStyle(info);
        }
        catch
        {
            Debug.Log("Set Socket style ERROR");
        }
    }

    public void SetSockets(string _data, string _style)
    {
        try
        {
            // Every element of the incoming array gets the same style. Any exception is logged and
            // nothing is sent.
            GameData[] gds = JsonHelper.FromJson<GameData>(_data);
            List<GameData> temp = new List<GameData>();
            foreach(GameData g in gds)
            {
                g.style = _style;
                temp.Add(g);
            }
            
            string info = JsonHelper.ToJson<GameData>(temp.ToArray());
            Debug.Log("Set Socket : " + info);
            SocketClient.Instance.sendGameStyle(info);
        }
        catch
        {
            Debug.Log("Set Socket Event ERROR");
        }
    }

    public void SocketStart(GameData _data, string _style)
    {
        // Starts the socket thread through threadStart instead of sendGameStyle. There is no
        // try/catch, so exceptions reach the caller.
        _data.style = _style;
        List<GameData> temp = new List<GameData>();
        temp.Add(_data);

        string info = JsonHelper.ToJson<GameData>(temp.ToArray());
        Debug.Log("Start Socket : " + info);
        SocketClient.Instance.threadStart(info);
    }

    //플레이어 캐릭터가 처음 생성될 때 정보 입력
    public void SetPlayerSet(GameObject playerCharacter, GameData _data)
    {
        Stats playerSet = playerCharacter.GetComponentInChildren<Stats>();

        // Only the first character of this user becomes playerStats. Later calls for the same user
        // do not replace it until InitPlayer sets it back to null.
        if (this.playerStats == null && _data.userId == GameManager.userId)
        {
            this.playerStats = playerSet;
        }
        // Copies tower, user and the 1-based floor and section onto the character's Stats, which
        // TowerEventStart and the battle methods then read.
        playerSet.towerId = _data.towerId;
        playerSet.userId = _data.userId;
        playerSet.curFloor = _data.floor;
        playerSet.curSection = _data.section;
    }

    public void InitPlayer()
    {
        // Clearing this also lets the waiting coroutine started by MapClear finish.
        playerStats = null;
    }


    // 전투 시작 시 재생
    public void BattleRequest()
    {
        SqlManager.Instance.BattleStartRequest();
    }

    
    public void BattleStart(string playerData)
    {
        // Marks the player's current section as BATTLE with no stored merge, sent as Immediately.
        // CURRENT reads playerStats, so it must already be set.
        TowerEventStart(eventType.BATTLE, EventDistrict.CURRENT, DB.NOTNEED, EventSend.Immediately);

        this.battleManager.gameObject.SetActive(true);
        this.battleCanvas.SetActive(true);
        this.mainMenu.SetActive(false);

        // The player is built from the given StatData JSON before monster kinds are set and the
        // battle starts, in that order.
        StatData dt = JsonUtility.FromJson<StatData>(playerData);

        battleManager.MakePlayer(dt);
        battleManager.MonsterKindSet();
        battleManager.StartBattle();
    }

    public void BattleStart()
    {
        // Same start as above, but MakePlayer gets no stat data. The stage banner shows the
        // position as floor - section, for example "3 - 2".
        TowerEventStart(eventType.BATTLE, EventDistrict.CURRENT, DB.NOTNEED, EventSend.Immediately);

        battleManager.gameObject.SetActive(true);
        battleCanvas.SetActive(true);
        mainMenu.SetActive(false);

        battleManager.MakePlayer();
        battleManager.MonsterKindSet();
        stageAlarm.StartStage(playerStats.curFloor+" - "+playerStats.curSection);
        Tips.instance.location.text = playerStats.curFloor + " - " + playerStats.curSection;
        // Outside the tutorial, the view is forced to the large battle layout.
        if(!tutorial)
            MapSizeChange(true, true);

    }

    public void BattleNext()
    {
        // Section 4 is the last of a floor, as TowerEventStart counts four sections per floor. So
        // instead of asking for another fight, the player is offered the GOHOME choice.
        if (playerStats.curSection == 4)
        {
            //인벤토리 열기
            SetSelection(SelectionPanel.SelectionType.GOHOME);
            return;
        }

        SqlManager.Instance.BattleEndRequest();
        
    }


    public void BattleEnd(BattleManager.BattleEndType state)
    {
        Tips.instance.TipStart();
        // After a death, equipment is closed and the map view is forced back. The menu returns,
        // the start label becomes "Enter Dungeon", and the result panel is filled as a death
        // before the server is told Die.
        if (state == BattleManager.BattleEndType.PLAYERDIE)
        {
            inventoryManager.CloseEquipmentWhenBattleEnd();
            MapSizeChange(false, true);
            battleManager.gameObject.SetActive(false);
            battleCanvas.SetActive(false);
            mainMenu.SetActive(true);
            startButton.GetComponentInChildren<Text>().text = "Enter Dungeon";

            // isDead is set before BattleResultStart fills the panel.
            battleResult.isDead = true;
            BattleResultStart();

            SqlManager.Instance.PlayerDieRequest(DieRequest.Die);

        }
        else if (state == BattleManager.BattleEndType.MONSTERDIE)
        {
            // Clearing the last floor counts only on section 4. clear stops the clear screen from
            // showing a second time; the run's end (GOHOME or CLEAR below) resets it.
            if(selectedMap.maxFloor == playerStats.curFloor && playerStats.curSection == 4 && !clear)
            {
                BattleClear();
            }
            else
            {
                // A won fight that is not the final one restarts the map music, shrinks the battle
                // view and opens the between-fight inventory with the end-of-battle check.
                MapAudio.instance.StartBGM(MapAudio.soundDic[MapAudio.Sound.Drum1]);
                MapSizeChange(false, true);
                OpenBattleNextInventory(false);
            }
        }
        else if (state == BattleManager.BattleEndType.GOHOME || state == BattleManager.BattleEndType.CLEAR)
        {
            inventoryManager.CloseEquipmentWhenBattleEnd();
            battleManager.gameObject.SetActive(false);
            battleCanvas.SetActive(false);
            mainMenu.SetActive(true);

            // Leaving or clearing fills the result as not dead, and resets clear so a later run
            // can show the clear screen again.
            battleResult.isDead = false;
            clear = false;
            BattleResultStart();

            // Sends an EquipData whose orb and five character slots are all NONE before telling
            // the server GOHOME.
            EquipData ed = new EquipData();
            ed.orb = Item.ItemType.NONE;
            ed.character1 = Item.ItemType.NONE;
            ed.character2 = Item.ItemType.NONE;
            ed.character3 = Item.ItemType.NONE;
            ed.character4 = Item.ItemType.NONE;
            ed.character5 = Item.ItemType.NONE;

            SqlManager.Instance.EquipItemRequest(ed);
            SqlManager.Instance.PlayerDieRequest(DieRequest.GOHOME);

        }
    }

    //전투패널(결과창 
    public void BattlePanelClose()
    {
        // Unlocks the menu buttons and drops playerStats, so the next SetPlayerSet for this user
        // takes the new Stats.
        SetButtonActive(true);

        InitPlayer();
    }

    public void SelectionSelect(SelectionLump.Result result)
    {
        // GO asks for the next battle, as BattleNext does below section 4. HOME ends through
        // battleManager with GOHOME. Other results do nothing.
        switch (result)
        {
            case SelectionLump.Result.GO:
                SqlManager.Instance.BattleEndRequest();
                break;
            case SelectionLump.Result.HOME:
                battleManager.BattleClose(BattleManager.BattleEndType.GOHOME);
                break;
        }
    }

    public void BattleCloseReward(bool reward)
    {
        // Without a reward, the flow goes straight to the MONSTERDIE ending.
        if (reward)
            battleManager.SetReward();
        else
            BattleEnd(BattleManager.BattleEndType.MONSTERDIE);

    }

    public void BattleResultStart()
    {
        battleResultPanel.SetActive(true);
        // Reads playerStats and BattleManager.instance.playerST, so both must still be set. This
        // is why BattlePanelClose, which clears playerStats, runs only after this.
        battleResult.TextSet(playerStats, towerName, playerStats.curFloor, playerStats.curSection, BattleManager.instance.playerST.data.level, deadReason);

        inventoryManager.InitResultInventory();
    }

    // 서버랑 이벤트 통신하는 이벤트
    public void Map(Transform parent, Transform target, GameObject obj, GameData data)
    {
        // If either transform is null, nothing happens, not even the callback.
        if (target != null && parent != null)
        {
            if (data.send != EventSend.Immediately)
            {
                GameObject eve = Instantiate(obj, map.transform);
                // Projects the parent's world position to the screen, then into the map's local
                // space, and places the effect there. It is then shifted by half the parent's rect
                // size and pulled to z -20. Example: a 100×60 parent shifts it by (50, 30, -20).
                Vector3 temp = Camera.main.WorldToScreenPoint(parent.position);
                Vector2 pos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(map.GetComponent<RectTransform>(), temp, Camera.main, out pos);
                eve.transform.localPosition = pos;
                eve.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(parent.GetComponent<RectTransform>().rect.width / 2, parent.GetComponent<RectTransform>().rect.height / 2, -20f);
                //target의 state값이 바뀌고
                eve.GetComponent<MapEffect>().TargetAnimation(target, EventCallBack, data);
            }
            else
            {
                // Immediately events skip the animation and apply at once.
                EventCallBack(data);
            }
        }
    }

    public void EventCallBack(GameData data)
    {
        // Each non-empty token is handled in turn. For example, "FIRE,DARKNESS" runs two cases,
        // and ChangeState gets the token's index, 0 or 1. Floors and sections are 1-based: floor
        // 2, section 3 is Tower.floor[1].sections[2].
        string[] states = data.state.Split(',');

        if (states.Length > 0)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i] == string.Empty)
                    continue;
                eventType e = eventDictionary[states[i]];
                switch (e)
                {
                    case eventType.FIRE:
                        // This player's own SendAttack is resent as a stored Immediately event on
                        // the same section, and the effect appears when that version is handled.
                        // This break leaves the switch, not the loop. SendAttack events from other
                        // users change nothing here.
                        if (data.userId == userId && data.send == EventSend.SendAttack)
                        {
                            TowerEventStart(e, EventDistrict.TARGETSECTION, DB.NEED, EventSend.Immediately, Tower.floor[data.floor - 1].sections[data.section - 1]);
                            break;
                        }
                        if (data.send == EventSend.Immediately)
                        {
                            Tower.floor[data.floor - 1].sections[data.section - 1].FireInSection();
                            Tower.floor[data.floor - 1].sections[data.section - 1].ChangeState(e.ToString(), i);
                        }
                        break;
                    case eventType.FROZEN:
                        if (data.userId == userId && data.send == EventSend.SendAttack)
                        {
                            TowerEventStart(e, EventDistrict.TARGETSECTION, DB.NEED, EventSend.Immediately, Tower.floor[data.floor - 1].sections[data.section - 1]);
                            break;
                        }
                        if (data.send == EventSend.Immediately)
                        {
                            Tower.floor[data.floor - 1].sections[data.section - 1].FrozenInSection();
                            Tower.floor[data.floor - 1].sections[data.section - 1].ChangeState(e.ToString(), i);
                            
                        }
                        break;

                    case eventType.DARKNESS:
                        if (data.userId == userId && data.send == EventSend.SendAttack)
                        {
                            TowerEventStart(e, EventDistrict.TARGETSECTION, DB.NEED, EventSend.Immediately, Tower.floor[data.floor - 1].sections[data.section - 1]);
                            break;
                        }
                        if (data.send == EventSend.Immediately)
                        {
                            Tower.floor[data.floor - 1].sections[data.section - 1].DarkInSection();
                            Tower.floor[data.floor - 1].sections[data.section - 1].ChangeState(e.ToString(), i);

                        }
                        break;

                    // BATTLE starts the section's battle whatever the send type or sender.
                    case eventType.BATTLE:
                        Tower.floor[data.floor - 1].sections[data.section - 1].BattleStart();
                        break;
                    case eventType.EXPLOSION:
                        if (data.userId == userId && data.send == EventSend.SendAttack)
                        {
                            TowerEventStart(e, EventDistrict.TARGETSECTION, DB.NEED, EventSend.Immediately, Tower.floor[data.floor - 1].sections[data.section - 1]);
                            break;
                        }
                        if (data.send == EventSend.Immediately)
                        {
                            
                            Tower.floor[data.floor - 1].sections[data.section - 1].ExplosionStart();
                            // Damage applies only if the local player stands in the exploded
                            // section. Every character there that is not dead takes 80 damage,
                            // gets an explosion particle at its own origin, and gets a FIRE buff.
                            if(playerStats != null && playerStats.curFloor == data.floor && playerStats.curSection == data.section)
                            {
                                List<Stats> stats = BattleManager.instance.FindAllCharacter();
                                Debug.LogWarning("GameManager : " + stats.Count);
                                foreach (Stats s in stats)
                                {
                                    if(s.condition != Stats.Condition.Die)
                                    {
                                        s.Damaged(80.0f, null, false);
                                        GameObject g = Instantiate(BattleManager.instance.explosionParticle, s.transform);
                                        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                                        s.GetBuff(Buff.BuffType.FIRE,"폭발", 0,0);
                                    }
                                }
                            }
                            
                        }
                        break;
                    case eventType.STEAL:
                        // Only the robbed client acts, and only if the thief's character and its
                        // Stats are found. The local player loses data.value and gets a STEAL buff
                        // tagged with the thief's id. Then a HEAL of the same value is sent, aimed
                        // at the thief in the thief's section.
                        if (data.targetId == userId)
                        {
                            if (UIControl.Instance.characterManager[data.userId] != null && UIControl.Instance.characterManager[data.userId].GetComponentInChildren<Stats>() != null)
                            {
                                Stats steal = UIControl.Instance.characterManager[data.userId].GetComponentInChildren<Stats>();
                                BattleManager.instance.playerST.Damaged(data.value, null, true);
                                BattleManager.instance.playerST.GetBuff(Buff.BuffType.STEAL, data.userId, 0,0);

                                TowerEventStart(eventType.HEAL, EventDistrict.TARGET, DB.NOTNEED, EventSend.SendPositive, Tower.floor[steal.curFloor - 1].sections[steal.curSection - 1], data.value, data.userId);
                            }
                        }
                        break;
                    case eventType.HEAL:
                        // Only the targeted player, while a battle player exists, recovers the
                        // value.
                        if (data.targetId == userId && BattleManager.instance.playerST != null)
                        {
                            BattleManager.instance.playerST.RecoveryHP(data.value);
                        }
                        break;
                    default:
                        // NORMAL and any other name without its own case just set that token as
                        // the section's state at index i.
                        Tower.floor[data.floor - 1].sections[data.section - 1].ChangeState(e.ToString(), i);
                        break;
                }
            }
        }
    }

    public void ShowSectionInfo(Section section)
    {
        // Old rows are removed first, so reopening the panel does not pile up entries. Each direct
        // child with Stats in its subtree adds one row, using the first Stats found.
        sectionInfoPanel.DestroyAllElements();

        sectionInfoPanel.gameObject.SetActive(true);
        sectionInfoPanel.section = section;
        for (int i = 0; i < section.transform.childCount; i++)
        {
            if (section.transform.GetChild(i).gameObject.GetComponentInChildren<Stats>() != null)
            {
                Stats stat = section.transform.GetChild(i).gameObject.GetComponentInChildren<Stats>();
                sectionInfoPanel.CreateElements(stat.userId, stat);
            }
        }
    }

    //span, character state checker
    public string SectionCheck(Section section, eventType sendType)
    {
        // Merges an incoming event into the section's stored state. Examples: "FIRE" plus FROZEN
        // removes both, leaving empty, so it returns NORMAL. "NORMAL" plus FIRE gives "FIRE".
        // "DARKNESS" plus FIRE gives "DARKNESS,FIRE". "FIRE" plus FIRE gives "FIRE,FIRE", as equal
        // names are not merged.
        string sectionState = section.data.state;
        string inputType = sendType.ToString();
        string[] sectionStates = sectionState.Split(',');
        Debug.LogWarning("Info : " + sectionState);
        if (sectionStates.Length > 0)
        {
            for (int i = 0; i < sectionStates.Length; i++)
            {
                eventType target = eventDictionary[sectionStates[i]];
                switch (target)
                {
                    case eventType.FIRE:
                        if (sendType == eventType.FROZEN)
                        {
                            // Replace removes every occurrence of the name from the whole string,
                            // and clearing inputType means the incoming event is not added.
                            sectionState = sectionState.Replace(target.ToString(), string.Empty);
                            inputType = string.Empty;//span됨
                        }
                        break;
                    case eventType.FROZEN:
                        if (sendType == eventType.FIRE)
                        {
                            sectionState = sectionState.Replace(target.ToString(), string.Empty);
                            inputType = string.Empty;//span됨
                        }
                        break;
                    case eventType.NORMAL:
                        sectionState = sectionState.Replace(target.ToString(), string.Empty);
                        break;
                }
            }
        }

        // Blanks left behind by Replace are dropped when the tokens are rejoined below, and an
        // empty result becomes NORMAL.
        sectionState = sectionState + "," + inputType;
        string[] finalCheck = sectionState.Split(',');
        bool flasg = true;
        string tempState = string.Empty;

        for (int i = 0; i < finalCheck.Length; i++)
        {
            if (finalCheck[i] == string.Empty)
                continue;
            if (flasg)
            {
                flasg = false;
                tempState = finalCheck[i];
            }
            else
            {
                tempState += "," + finalCheck[i];
            }
        }

        if (tempState == string.Empty)
        {
            tempState = eventType.NORMAL.ToString();
        }

        Debug.LogWarning("Result : " + tempState);
        return tempState;
    }


    public void TowerEventStart(eventType state, EventDistrict district, DB isNeedDB, EventSend send, Section targetSection = null, int value = 0, string targetID = null)
    {
        //이벤트를 처리하기 위한 리스트
        List<Section> sectionList = new List<Section>();
        List<string> eventList = new List<string>();
        string targetUserId = string.Empty;
        int valueSet = value;

        //eventDistrict에 따라 대상 바꿈
        switch (district)
        {
            case EventDistrict.DOWN:
                // DOWN covers every floor below the player. Example: on floor 3, i runs 1 then 0,
                // so floors 2 and 1 with four sections each, 8 entries.
                for (int i = playerStats.curFloor - 2; i >= 0; i--)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        sectionList.Add(Tower.floor[i].sections[j]);
                        eventList.Add(state.ToString());
                    }
                }
                //처리할 리스트 만들기
                break;
            case EventDistrict.UP:
                // UP covers the player's floor and every floor above it, through index 49, so
                // Tower.floor must hold 50 floors.
                for (int i = playerStats.curFloor - 1; i < 50; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        sectionList.Add(Tower.floor[i].sections[j]);
                        eventList.Add(state.ToString());
                    }
                }
                //처리할 리스트 만들기
                break;
            case EventDistrict.FLOOR:
                for (int i = 0; i < 4; i++)
                {
                    sectionList.Add(Tower.floor[playerStats.curFloor - 1].sections[i]);
                    eventList.Add(state.ToString());
                }
                break;
            case EventDistrict.TARGETSECTION:
                sectionList.Add(targetSection);
                eventList.Add(state.ToString());
                break;
            case EventDistrict.CURRENT:
                sectionList.Add(Tower.floor[playerStats.curFloor - 1].sections[playerStats.curSection - 1]);
                eventList.Add(state.ToString());
                break;
            case EventDistrict.SECTIONRANDOMTARGET:
                sectionList.Add(targetSection);
                eventList.Add(state.ToString());

                // Picks a random other player in the section. Random.Range with ints excludes its
                // maximum, so the index runs 0..Count-1. The value becomes the local player's
                // attack. If no other player is there, targetUserId stays empty and the passed
                // value is kept.
                Stats[] targetStat = targetSection.GetComponentsInChildren<Stats>();
                if (targetStat.Length > 0)
                {
                    List<Stats> exception = new List<Stats>();
                    foreach (Stats s in targetStat)
                    {
                        if (s.userId != GameManager.userId)
                        {
                            exception.Add(s);
                        }
                    }
                    if (exception.Count > 0)
                    {
                        int index = UnityEngine.Random.Range(0, exception.Count);
                        targetUserId = exception[index].userId; //자신 빼고 고른 userId
                        // value = char의 공격력
                        valueSet = (int)BattleManager.instance.playerST.data.attValue;
                    }
                   
                }
                break;
            case EventDistrict.TARGET:
                sectionList.Add(targetSection);
                eventList.Add(state.ToString());
                targetUserId = targetID;
                valueSet = value;
                break;
        }
        // A state to be stored (DB.NEED) is merged with each section's own first, so frost puts out
        // fire and fire thaws frost in what is stored and shown.
        if (isNeedDB == DB.NEED)
            eventList = sectionList.ConvertAll(s => SectionCheck(s, state));

        // All entries go out in one request together with the DB flag, send type, target and
        // value.
        SqlManager.Instance.TowerEventStartRequest(sectionList, eventList, isNeedDB, send, targetUserId, valueSet);
    }

    public void SetSelection(SelectionPanel.SelectionType type)
    {
        // Moving the panel to last among its siblings makes it draw above the other UI there.
        selectionPanel.transform.SetAsLastSibling();
        selectionPanel.gameObject.SetActive(true);
        selectionPanel.SetSelection(type);
    }

    #region Inventory

    public void OpenBattleNextInventory(bool start)
    {
        // Unlike OpenLocalInventory, this ignores the tutorial flag. start picks the battle-start
        // check, otherwise the end-of-battle check runs.
        inventoryManager.OpenLocalInventory();
        equipmentManager.OpenLocalEquipment();
        localInventory.SetActive(true);
        localEquipment.SetActive(true);
        if(!start)
            inventoryManager.CheckEquipmentWhenBattleEnd();
        else
            inventoryManager.CheckEquipmentWhenBattleStart();
    }
    public void OpenLocalInventory()
    {
        // During the tutorial, the local bags do not open.
        if (!tutorial)
        {
            inventoryManager.OpenLocalInventory();
            equipmentManager.OpenLocalEquipment();
            localInventory.SetActive(true);
            localEquipment.SetActive(true);
        }
    }

    public void CloseLocalInventory()
    {
        localInventory.SetActive(false);
        localEquipment.SetActive(false);
        inventoryManager.information.informationPanel.SetActive(false);
    }

    public void OpenInventory()
    {
        // Adds an InventoryManager if none is set, then asks the server. ShowItemInInventory fills
        // and shows the bag.
        if (inventoryManager == null)
        {
            inventoryManager = gameObject.AddComponent<InventoryManager>();
        }

        SqlManager.Instance.OpenInventoryRequest();
    }

    public void CloseInventory()
    {
        // Also closes the battle bag and its up and down buttons and leaves edit mode, calling
        // CloseEdit only when edit mode was on.
        inventory.SetActive(false);
        equipment.SetActive(false);
        battleInventory.SetActive(false);
        inventoryManager.information.informationPanel.SetActive(false);
        inventoryManager.upButton.gameObject.SetActive(false);
        inventoryManager.downButton.gameObject.SetActive(false);
        if (inventoryManager.editInventory)
        {
            inventoryManager.CloseEdit();
        }
        inventoryManager.editInventory = false;
    }
    public void OpenEditBattleInventory()
    {
        SqlManager.Instance.OpenBattleInventoryRequest();
    }
    public void ShowItemInInventory(string _data)
    {
        RefreshInventory(_data);
        inventory.SetActive(true);
        equipment.SetActive(true);
    }
    public void RefreshInventory(string _data)
    {
        // The bag is emptied before every item in the JSON array is added, so items absent from
        // the data disappear.
        inventoryManager.InitInventory();
        inventoryManager.inventory.Clear();

        ItemData[] itemDatas = JsonHelper.FromJson<ItemData>(_data);
        for(int i=0;i<itemDatas.Length;i++)
        {
            inventoryManager.GetItem(itemDatas[i], InventoryManager.InventoryType.NORMAL);
        }
        inventoryManager.OpenInventory();
    }
    public void ItemInformation(Item item, InventoryBag bag)
    {
        inventoryManager.information.InitInventory();
        inventoryManager.information.ShowInformation(item, bag);
    }

    public void ShowItemInBattleInventory(string _data)
    {
        // Turns on the up and down buttons and edit mode, which CloseInventory undoes.
        RefreshBattleInventory(_data);
        inventory.SetActive(true);
        battleInventory.SetActive(true);
        inventoryManager.upButton.gameObject.SetActive(true);
        inventoryManager.downButton.gameObject.SetActive(true);
        inventoryManager.editInventory = true;
        if (tutorial)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.ItemEdit_Information);
            
        }
    }
    public void RefreshBattleInventory(string _data)
    {
        inventoryManager.InitBattleInventory();
        inventoryManager.battleInventory.Clear();

        ItemData[] itemDatas = JsonHelper.FromJson<ItemData>(_data);
        for (int i = 0; i < itemDatas.Length; i++)
        {
            inventoryManager.GetItem(itemDatas[i], InventoryManager.InventoryType.BATTLE);
        }
        inventoryManager.OpenBattleInventory();
    }
    public void InvenToBattle(Item[] items)
    {
        // In the tutorial nothing is sent: both bags are filled from fixed JSON so the step always
        // shows the same result, then the tutorial advances.
        if (tutorial)
        {
            RefreshInventory("{\"Items\":[]}");
            RefreshBattleInventory("{\"Items\":[{\"userId\":\"ll\",\"item\":\"5\"}]}");
            if (tutorial)
            {
                Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.ItemEdit_Complete);
            }
        }
        else
        {
            // Sets loading before the request. This method does not clear it.
            instance.loading = true;
            SqlManager.Instance.InvenToBattleRequest(items);
        }
    }
    public void BattleToInven(Item[] items)
    {
        instance.loading = true;
        SqlManager.Instance.BattleToInvenRequest(items);
    }

    public void LocaltoBattle(Item[] items)
    {
        instance.loading = true;
        SqlManager.Instance.LocalToBattleRequest(items);
    }
    public void UseItem(Item item, InventoryBag bag)
    {
        Debug.Log(item.data.item);
        // loading blocks a second item action while one is still in progress. For non-local bags
        // it is left true, waiting for the server replies. The only exceptions are a full bag, or
        // a USE or NONE item that sends nothing.
        if (!loading)
        {
            instance.loading = true;
            switch (item.data.equipType)
            {
                case Item.EquipType.USE: //알약같은 거
                    // A USE item works only from the local bag while a battle player exists. It is
                    // applied to that player, then removed.
                    if (bag.type == InventoryBag.BagType.LOCAL)
                    {
                        if (battleManager.playerST != null)
                        {
                            item.Use(battleManager.playerST);
                            inventoryManager.DeleteItem(item, bag);
                        }
                    }
                    break;

                case Item.EquipType.Orb://오브
                    switch (item.data.equipState)
                    {
                        case Item.EquipState.UNEQUIP:
                            switch (item.data.item)
                            {
                                case Item.ItemType.NONE://정보 없는 경우
                                    break;
                                default://오브 종류
                                    if (bag.type == InventoryBag.BagType.LOCAL)
                                    {
                                        // From the local bag, an orb is equipped only into an
                                        // empty first local orb slot. Then each ally whose parent
                                        // is null rebuilds its orb.
                                        if (equipmentManager.localOrbBag[0].obj == null)
                                        {
                                            inventoryManager.DeleteItem(item, bag);
                                            equipmentManager.EquipOrb(item, bag);
                                            if (battleManager.player != null)
                                            {
                                                List<Stats> list = battleManager.FindAlly(battleManager.playerST);
                                                for (int i = 0; i < list.Count; i++)
                                                {
                                                    if (list[i].parent == null)
                                                    {
                                                        list[i].InitOrb();
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // From a stored bag, an empty first orb slot sends use and
                                        // equip requests and destroys the item object at once. A
                                        // filled slot clears loading instead.
                                        if (equipmentManager.orbBag[0].obj == null)
                                        {
                                            SqlManager.Instance.UseItemRequest(item);
                                            SqlManager.Instance.EquipItemRequest(item);
                                            Destroy(item.gameObject);
                                        }
                                        else
                                        {
                                            instance.loading = false;
                                        }
                                    }
                                    break;
                            }
                            break;
                        case Item.EquipState.EQUIP:
                            switch (item.data.item)
                            {
                                case Item.ItemType.NONE://정보 없는 경우
                                    break;
                                default://오브 종류
                                    // Unequipping from the local bag moves the orb back into the
                                    // local inventory and refreshes the allies' orbs. Elsewhere,
                                    // the server gets a get request and an unequip request with
                                    // the item's slot number.
                                    if (bag.type == InventoryBag.BagType.LOCAL)
                                    {
                                        inventoryManager.GetItemInLocal(item);
                                        equipmentManager.UnEquipOrb(item, bag);
                                        if (battleManager.playerST != null)
                                        {
                                            List<Stats> list = battleManager.FindAlly(battleManager.playerST);
                                            for (int i = 0; i < list.Count; i++)
                                            {
                                                if (list[i].parent == null)
                                                {
                                                    list[i].InitOrb();
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {

                                        SqlManager.Instance.GetItemRequest(item);
                                        SqlManager.Instance.UnEquipItemRequest(item, item.data.equipNumber);
                                    }

                                    break;
                            }
                            break;
                    }
                    break;

                case Item.EquipType.CHARACTER://캐릭터
                    switch (item.data.equipState)
                    {
                        case Item.EquipState.UNEQUIP:
                            switch (item.data.item)
                            {
                                case Item.ItemType.NONE://정보 없는 경우
                                    break;
                                default://캐릭터 종류
                                    if (bag.type == InventoryBag.BagType.LOCAL)
                                    {
                                        // Characters follow the orb rules, but use the bag-full
                                        // flags instead of the first slot, and refresh the allies'
                                        // equipment instead of their orbs.
                                        if (!equipmentManager.isFullLocalCharacterBag)
                                        {
                                            inventoryManager.DeleteItem(item, bag);
                                            equipmentManager.EquipCharacter(item, bag);
                                            if (battleManager.playerST != null)
                                            {
                                                List<Stats> list = battleManager.FindAlly(battleManager.playerST);
                                                for (int i = 0; i < list.Count; i++)
                                                {
                                                    if (list[i].parent == null)
                                                    {
                                                        list[i].InitEquipment();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!equipmentManager.isFullCharacterBag)
                                        {
                                            SqlManager.Instance.UseItemRequest(item);
                                            SqlManager.Instance.EquipItemRequest(item);
                                            Destroy(item.gameObject);
                                        }
                                        else
                                        {
                                            instance.loading = false;
                                        }
                                    }
                                    break;
                            }
                            break;
                        case Item.EquipState.EQUIP:
                            switch (item.data.item)
                            {
                                case Item.ItemType.NONE://정보 없는 경우
                                    break;
                                default://캐릭터 종류
                                    // A local character goes back into the local inventory, and
                                    // the allies' equipment is rebuilt. From a stored bag, the
                                    // server gets a get request and an unequip request with the
                                    // item's slot number.
                                    if (bag.type == InventoryBag.BagType.LOCAL)
                                    {
                                        inventoryManager.GetItemInLocal(item);
                                        equipmentManager.UnEquipCharacter(item, bag);
                                        if (battleManager.playerST != null)
                                        {
                                            List<Stats> list = battleManager.FindAlly(battleManager.playerST);
                                            for(int i=0;i< list.Count; i++)
                                            {
                                                if(list[i].parent == null)
                                                {
                                                    list[i].InitEquipment();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SqlManager.Instance.GetItemRequest(item);
                                        SqlManager.Instance.UnEquipItemRequest(item, item.data.equipNumber);
                                    }
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }
        if(bag.type == InventoryBag.BagType.LOCAL || item.data.equipType == Item.EquipType.USE || item.data.item == Item.ItemType.NONE) // a stored potion or a NONE item sends nothing
        {
            this.loading = false;
        }
    }

    public void GetItem(Item item)
    {
        // Puts the item into the local inventory.
        inventoryManager.GetItemInLocal(item);
    }

    public void DropItem(Item item, InventoryBag.BagType type)
    {
        // Only items from the normal bag are removed on the server. A local item leaves the local
        // bag's list too, as a used one does; items from other bags are only destroyed locally.
        if(type == InventoryBag.BagType.NORMAL)
        {
            SqlManager.Instance.UseItemRequest(item);
        }
        else if(type == InventoryBag.BagType.LOCAL)
        {
            inventoryManager.DeleteItem(item, item.GetComponentInParent<InventoryBag>());
        }
        Destroy(item.gameObject);
    }
    #endregion
    #region Equipment
    public void OpenEquipment()
    {
        // Adds an EquipmentManager if none is set, then asks the server. ShowItemInEquipment fills
        // and shows it.
        if (equipmentManager == null)
        {
            equipmentManager = gameObject.AddComponent<EquipmentManager>();
        }

        SqlManager.Instance.OpenEquipmentRequest();

    }
    public void CloseEquipment()
    {
        inventory.SetActive(false);
        equipment.SetActive(false);
        inventoryManager.information.informationPanel.SetActive(false);
    }
    public void RefreshEquip(string _data)
    {
        // The character list and orb are reset to empty first, so any slot not named in the data
        // ends up empty.
        equipmentManager.InitEquip();
        equipmentManager.characterList.Clear();
        equipmentManager.orb = new ItemData(Item.ItemType.NONE);

        EquipData[] equipDatas = JsonHelper.FromJson<EquipData>(_data);

        for (int i = 0; i < equipDatas.Length; i++)
        {
            equipmentManager.GetEquipData(equipDatas[i]);
        }
        equipmentManager.OpenEquipment();
    }
    public void ShowItemInEquipment(string _data)
    {
        RefreshEquip(_data);
        inventory.SetActive(true);
        equipment.SetActive(true);
    }
    #endregion

    #region SelectCharacter
    public void OpenSelectCharacterGotcha()
    {
        // During the tutorial, opening the panel also advances to the hiring step.
        selectCharacterGotchaPanel.SetActive(true);
		if(tutorial)
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Challenge_ThisisHireCharacter);
    }
    public void CloseSelectCharacterGotcha()
    {
        // Re-enables both paper buttons, closes the inventory panels, hides the go button and
        // removes every shown character.
        selectCharacterGotcha.paperLeft.interactable = true;
        selectCharacterGotcha.paperRight.interactable = true;
        selectCharacterGotchaPanel.SetActive(false);
        CloseInventory();
        goButton.gameObject.SetActive(false);
        selectCharacterGotcha.DeleteAll();
        
    }
    #endregion

    public void ShakeUIPanel(Transform panel)
    {
        StartCoroutine(ShakeUI(panel));
    }

    /// <summary>
    /// Kept so that a forced MapSizeChange can stop the animation still running.
    /// </summary>
    IEnumerator currentMapSizeAnimation;

    public void MapSizeButtonTouch()
    {
        // Toggles the layout. When up is true, it asks for the smaller battle view and runs
        // MapBig.
        MapSizeChange(!up, false);
        
    }

    /// <summary>
    /// True while a resize runs. A call that is not forced does nothing then.
    /// </summary>
    bool isSizeChange;
    /// <summary>
    /// True after BattleBig, false after MapBig.
    /// </summary>
    private bool up;
    public void MapSizeChange(bool upSize, bool force = false)
    {
        // Force stops any running resize and sets up to the opposite of the request, so one of the
        // branches below always runs. Example: force with upSize true sets up false, then runs
        // BattleBig.
        if(force)
        {
            if (currentMapSizeAnimation != null)
            {
                StopCoroutine(currentMapSizeAnimation);
            }
            isSizeChange = false;
            if (upSize)
            {
                up = false;
            }
            else
            {
                up = true;
            }
        }
        // A call that is not forced and asks for the current layout does nothing.
        if (up && !isSizeChange && !upSize)
        {
            up = false;
            mapSizeButton.interactable = false;
            // The button's arrow points at -90° after MapBig and at 90° after BattleBig.
            mapSizeButton.transform.rotation = Quaternion.Euler(0, 0, -90);

            currentMapSizeAnimation = MapBig();
            StartCoroutine(currentMapSizeAnimation);
        }
        else if (!up && !isSizeChange && upSize)
        {
            up = true;
            mapSizeButton.interactable = false;
            mapSizeButton.transform.rotation = Quaternion.Euler(0, 0, 90);
            currentMapSizeAnimation = BattleBig();
            StartCoroutine(currentMapSizeAnimation);
        }
        
    }

    IEnumerator BattleBig()
    {
        isSizeChange = true;
        // Over 1.5 s, the split between the panels moves to 0.8 of the height. Each frame lerps
        // from the current anchors by els / time, so the motion eases and reaches the target once
        // the factor reaches 1.
        float time = 1.5f;

        float els = 0;
        while (els < time)
        {
            els += Time.deltaTime;

            uiPanel.GetComponent<RectTransform>().anchorMax = Vector2.Lerp(uiPanel.GetComponent<RectTransform>().anchorMax, new Vector2(1, 0.8f), els / time);
            mapPanel.GetComponent<RectTransform>().anchorMin = Vector2.Lerp(mapPanel.GetComponent<RectTransform>().anchorMin, new Vector2(0, 0.8f), els / time);
            yield return null;
        }

        // The button is re-enabled only when the animation finishes. A forced stop leaves it as
        // set in MapSizeChange.
        isSizeChange = false;
        mapSizeButton.interactable = true;
        yield return null;
    }
    IEnumerator MapBig()
    {
        isSizeChange = true;
        // Same animation as BattleBig, with the split moving to 0.606 of the height.
        float time = 1.5f;

        float els = 0;
        while (els < time)
        {
            els += Time.deltaTime;

            uiPanel.GetComponent<RectTransform>().anchorMax = Vector2.Lerp(uiPanel.GetComponent<RectTransform>().anchorMax, new Vector2(1, 0.606f), els / time);
            mapPanel.GetComponent<RectTransform>().anchorMin = Vector2.Lerp(mapPanel.GetComponent<RectTransform>().anchorMin, new Vector2(0, 0.606f), els / time);
            yield return null;
        }
        
        isSizeChange = false;
        mapSizeButton.interactable = true;
        yield return null;
    }

    IEnumerator ShakeUI(Transform panel)
    {
        // For 0.2 s the panel flips each frame between positive and negative random offsets of up
        // to 0.2 in x and y around its start. It is then put back exactly there.
        float time = 0.2f;
        float els = 0;
        bool flag = false;
        Vector3 ori = panel.transform.position;
        while (els < time)
        {
            els += Time.deltaTime;
            if (flag)
            {
                panel.transform.position = ori + new Vector3(UnityEngine.Random.Range(0f, 0.2f), UnityEngine.Random.Range(0f, 0.2f), 0);
                flag = false;
            }
            else
            {
                panel.transform.position = ori + new Vector3(-UnityEngine.Random.Range(0f, 0.2f), -UnityEngine.Random.Range(0f, 0.2f), 0);
                flag = true;
            }
            yield return null;
        }
        panel.transform.position = ori;
    }

    public void BattleClear()
    {
        // Shows the clear screen and reports the clear to the server.
        battleClear.SetActive(true);
        SqlManager.Instance.ClearRequest();
        
    }
    
    public void CloseBattleClear()
    {
        battleClear.GetComponent<Animator>().Play("CloseClear");
        // Marks the clear so BattleEnd does not show it again. The reward list is replaced by the
        // map's reward item, where 0 means none, before SetReward runs.
        clear = true;
        BattleManager.instance.items.Clear();
        if (selectedMap.rewardItem != 0)
        {
            BattleManager.instance.items.Add((Item.ItemType)selectedMap.rewardItem);
        }
        
        battleManager.SetReward();
    }
    public void CloseMapClear()
    {
        mapClear.GetComponent<Animator>().Play("CloseClear");
    }
    public void MapClear(string id)
    {
        // Forces the map view back and shows the clear screen with fireworks and the given id.
        this.MapSizeChange(false, true);
        mapClear.SetActive(true);
        fireWork.SetActive(true);
        clearId.text = id;
        // Returns the menu to map selection. selectedMap is not cleared here, so CloseSelectMap
        // acts on whatever map it still holds.
        UnityAction action = () =>
        {
            selectMapButton.SetActive(true);
            startButton.SetActive(false);
            changeMapButton.SetActive(false);
            SetUI(new GameData());
            CloseSelectMap();
            mainMenu.SetActive(true);
        };
        // Runs after 5 seconds, and only once playerStats is null.
        StartCoroutine(Wait(5.0f, action));
    }

    public void MapClearButOtherusers()
    {
        // Ends this player's battle because the map was cleared. The result panel is filled first,
        // while playerStats still exists. Then the battle objects are torn down, the menu returns,
        // and BattlePanelClose clears playerStats, which lets a pending MapClear action run.
        BattleResultStart();
        BattleManager.isBattleEnd = true;
        battleManager.MonstersDestroy();
        battleManager.PlayerDestroy();
        battleManager.CloseSuicide();
        battleManager.cardDeck.DeleteAll();

        inventoryManager.CloseEquipmentWhenBattleEnd();
        MapSizeChange(false, true);
        battleManager.gameObject.SetActive(false);
        battleCanvas.SetActive(false);
        mainMenu.SetActive(true);
        startButton.GetComponentInChildren<Text>().text = "Enter Dungeon";

        battleResult.isDead = true;
        BattlePanelClose();
    }

        IEnumerator Wait(float time, UnityAction action)
    {
        // If playerStats never becomes null, the action never runs.
        yield return new WaitForSeconds(time);
        yield return new WaitUntil(() => playerStats == null);

        action();
    }

    public void ERRORSHOOTING()
    {
        // Loads the "logo" scene in place of this one.
        SceneManager.LoadScene("logo");
    }

    public void EndTutorial()
    {
        // Only sends the request. The tutorial flag is not changed here.
        SqlManager.Instance.EndTutorialRequest();
    }

    public void Alert(string txt)
    {
        // The panel stays open until CloseAlert.
        alertPanel.SetActive(true);
        alertText.text = txt;
    }

    public void CloseAlert()
    {
        alertPanel.SetActive(false);
    }
}
