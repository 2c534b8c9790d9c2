/*
 * Runs the client's HTTP traffic with a PHP game server and pushes each reply into the game's
 * managers. Any caller reaches one lazily built SqlManager component through the static Instance
 * and calls one of its public ...Request methods. That method starts a coroutine that fills a
 * WWWForm, mostly from GameManager statics such as userId and selectedMap. The coroutine posts the
 * form and resends it until a reply comes back with a null error, then decodes the body and hands
 * it to GameManager, InventoryManager, the character managers or the tower. Most coroutines
 * bracket their work with GameManager's LoadingStart and LoadingEnd, and several clear
 * GameManager.instance.loading when done. Some need a fixed order: Login chains several loads, and
 * Make starts InitPlayer, which waits for the tower to exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Text;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Every coroutine below runs on this component, so they all share its GameObject's lifetime; Unity
/// stops a MonoBehaviour's coroutines when its GameObject is destroyed or deactivated.
/// </summary>
public class SqlManager : MonoBehaviour {

    /// <summary>
    /// Login endpoint, used only by the first request in Login; Start overwrites any value set in
    /// the Inspector.
    /// </summary>
    public string userServerURL;
    /// <summary>
    /// Base address for all other requests; each coroutine appends a php file name to it directly,
    /// so the value must end with a slash.
    /// </summary>
    public string gameServerURL;

    public string testServerURL; //테스트 용도로 쓰고자 임시 선언함. 

    
    

    /// <summary>
    /// Fills in the server addresses; Unity calls this once, before the component's first frame
    /// update.
    /// </summary>
    void Start()
    {
        userServerURL = "http://game-server.example:8012/_Dungeon/login.php";
        gameServerURL = "http://game-server.example:8012/_Dungeon/";

        testServerURL = "http://game-server.example:8012/_Dungeon/login.php"; //테스트 용도로 쓰고자 임시 선언함. 
    }

    //client에서 SqlManager 컴포넌트를 가진 오브젝트가 처음으로 실행되므로 초기화하자.
    static SqlManager current = null;
    /// <summary>
    /// Holds the GameObject built for the singleton, named "SqlManager"; shared by create and
    /// Instance.
    /// </summary>
    static GameObject container;

    /// <summary>
    /// Builds the singleton only while current is null, so repeated calls reuse one object. Because
    /// Unity's == treats a destroyed component as null, a destroyed instance is replaced by a new
    /// GameObject on the next call.
    /// </summary>
    public static void create() {
        if(current == null) {
            container = new GameObject();
            container.name = "SqlManager";
            current = container.AddComponent(typeof(SqlManager)) as SqlManager;
        }
    }

    /// <summary>
    /// Same lazy construction as create, so callers need not call create first; the getter never
    /// returns null because it builds the component when one is missing.
    /// </summary>
    public static SqlManager Instance
    {
        get{
            if(current == null) {
                container = new GameObject();
                container.name = "SqlManager";
                current = container.AddComponent(typeof(SqlManager)) as SqlManager;
            }
            return current;
        }

    }

    //Client에서 사용할 request 들은 여기서 사용합니다.

    public void VersionCheckRequest() {
        // Each public ...Request method starts its coroutine and returns right away; results
        // arrive later as calls into GameManager and the other managers, not as return values.
        StartCoroutine(VersionCheck());

    }

    public void LoginRequest(string password) {
        StartCoroutine(Login(password));
    }

    public void CreateRequest(string userID, string password) {
        StartCoroutine(CreateID(userID, password));
    }
    public void EndTutorialRequest() {
        StartCoroutine(EndTutorial());
    }
 
    public void StartGameRequest(){
        StartCoroutine(StartGame());
    }

    public void MakeCastleRequest(MapData data) {
        StartCoroutine(Make(data));
    }

    public void InitPlayerRequest(int towerId) {
        StartCoroutine(InitPlayer(towerId));
    }

    public void PlayerDieRequest(GameManager.DieRequest request) {
        StartCoroutine(PlayerDie(request));
    }

    public void BattleStartRequest() {
        StartCoroutine(BattleStart());
    }

    public void BattleEndRequest() {
        StartCoroutine(BattleEnd());
    }

    public void ClearRequest() {
        StartCoroutine(GameClear());
    }

    public void PayHireRequest(int amount) {
        StartCoroutine(PayHire(amount));
    }

    public void GainGoldRequest(int amount) {
        StartCoroutine(GainGold(amount));
    }

    public void MapInfoRequest() {
        StartCoroutine(MapInfo());
    }

 
    /// <summary>
    /// targetID and value are optional; TowerEventStart sends a null targetID as an empty string
    /// and value as 0 by default.
    /// </summary>
    public void TowerEventStartRequest(List<Section> sections, List<string> state, GameManager.DB needDB, GameManager.EventSend send, string targetID = null, int value = 0) {
        StartCoroutine(TowerEventStart(sections, state, needDB, send, targetID, value));
    }

    public void OpenInventoryRequest() {
        StartCoroutine(OpenInventory());
    }
    
    public void OpenBattleInventoryRequest() {
        StartCoroutine(OpenBattleInventory());
    }
    
    public void InitBattleInventoryRequest() {
        StartCoroutine(InitBattleInventory());
    }
    
    public void InvenToBattleRequest(Item[] item) {
        StartCoroutine(InvenToBattle(item));
    }
    
    public void BattleToInvenRequest(Item[] item) {
        StartCoroutine(BattleToInven(item));
    }

    public void LocalToBattleRequest(Item[] item) {
        StartCoroutine(LocalToBattle(item));
    }


    public void UseItemRequest(Item item) {
        StartCoroutine(UseItem(item));
    }

    public void GetItemRequest(Item item) {
        StartCoroutine(GetItem(item));
    }
    public void EquipItemRequest(Item item) {
        StartCoroutine(EquipItem(item));
    }

    /// <summary>
    /// Overload for a whole loadout: it posts an EquipData record to a different endpoint than the
    /// Item overload above.
    /// </summary>
    public void EquipItemRequest(EquipData equip) {
        StartCoroutine(EquipItem(equip));
    }

    public void OpenEquipmentRequest() {
        StartCoroutine(OpenEquip());
    }

    /// <summary>
    /// number is passed through unchanged as the "number" form field of unEquipItem.php.
    /// </summary>
    public void UnEquipItemRequest(Item item , int number) {
        StartCoroutine(UnEquipItem(item, number));
    }

    public void InitEquipmentRequest() {
        StartCoroutine(InitEquipment());
    }


    //c# web request
    IEnumerator VersionCheck() {
        // Matched by LoadingEnd at the end of this coroutine, which runs whether or not the
        // version matches.
        GameManager.instance.LoadingStart();

        WWWForm appVersionCheckForm = new WWWForm();
        // The server compares this appVersion field with its own version and answers with plain
        // text.
        appVersionCheckForm.AddField("appVersion", GameManager.version);

        print("App Version Check Start");

        bool isDone = false;
        WWW appVersionCheckRequest = null;

        // Retry loop, used the same way in every coroutine here: a new WWW with the same form is
        // built on each pass, and the loop ends only when a response arrives whose error is null.
        // Until then the coroutine does not move on.
        while (!isDone)
        {
            appVersionCheckRequest = new WWW(gameServerURL + "versionCheck.php", appVersionCheckForm);
            yield return appVersionCheckRequest;

            if (appVersionCheckRequest.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + appVersionCheckRequest.error);
        }

        // The body is decoded with the platform's default encoding and compared or parsed as text
        // from here on.
        string appVersionCheckResponseData = Encoding.Default.GetString(appVersionCheckRequest.bytes, 0, appVersionCheckRequest.bytes.Length);

        Debug.Log("VersionCheck Complete : " + appVersionCheckResponseData);

        // Only the exact text "OK" passes; any other body, even "OK" with a trailing newline,
        // shows the alert and calls UpdatePlease.
        if (appVersionCheckResponseData != "OK")
        {
            GameManager.instance.Alert("앱 버전이 다릅니다. 업데이트를 받아주세요.");
            GameManager.instance.UpdatePlease();
            
        }

        GameManager.instance.LoadingEnd();
    }
    IEnumerator Login(string password) {
        // LoadingEnd at the bottom runs for both the rejected and the accepted branch.
        GameManager.instance.LoadingStart();
		WWWForm form = new WWWForm();
        // userId and userName come from GameManager statics; only the password is passed in.
        form.AddField("userId", GameManager.userId);
		form.AddField("password", password);
        form.AddField("userName", GameManager.userName);
        
        print("Login Start");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {     
            // The one request sent to userServerURL instead of gameServerURL.
            request = new WWW(userServerURL, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        //data를 string으로 바꾸어 로그인 로직 분기
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        
        Debug.Log("Login Complete : " + responseData);
       
        // Two exact text replies mean a failed login: "no ID" and "Invalid". Each turns the login
        // and create buttons back on and shows an alert; any other body is read as userData JSON.
        if (responseData == "no ID")
        {
            GameManager.instance.loginButton.interactable = true;
            GameManager.instance.createButton.interactable = true;
            GameManager.instance.Alert("아이디가 없습니다.");
            
        }
        else if (responseData == "Invalid")
        {
            GameManager.instance.loginButton.interactable = true;
            GameManager.instance.createButton.interactable = true;
            GameManager.instance.Alert("잘못된 비밀번호입니다.");
        }
        else
        {
          
            // The userData fields fill the UI and GameManager: isNew becomes GameManager.tutorial,
            // which PayHire and GainGold later read to force the amount to 0.
            userData data = JsonUtility.FromJson<userData>(responseData);
            GameManager.instance.userIdText.text = data.userId;
            GameManager.instance.gold = data.gold;
            GameManager.tutorial = data.isNew;
            // time is kept in GameManager and sent back as the "time" field by PayHire and
            // GainGold.
            GameManager.time = data.time;
            // Called after gold is assigned so the refresh shows the value just received.
            GameManager.instance.goldChange();

            


            // Second step of a successful login: character stats are fetched with an empty form,
            // because the reply is the same for every user.
            string characterServer = gameServerURL + "characterData.php";

            WWWForm formCharacter = new WWWForm();

            bool isDoneCharacter = false;
            WWW webRequestCharacter = null;

            while (!isDoneCharacter)
            {
                webRequestCharacter = new WWW(characterServer, formCharacter);
                yield return webRequestCharacter;

                if (webRequestCharacter.error == null)
                    isDoneCharacter = true;
                else
                    Debug.Log("REQUEST ERROR : " + webRequestCharacter.error);
            }

            string responseCharacterData = Encoding.Default.GetString(webRequestCharacter.bytes, 0, webRequestCharacter.bytes.Length);

            // Array replies go through JsonHelper.fixJson and then JsonHelper.FromJson, the same
            // pair used by the other array-returning coroutines below.
            string fixJson = JsonHelper.fixJson(responseCharacterData);

            Debug.LogWarning(responseCharacterData);
            StatData[] characterData = JsonHelper.FromJson<StatData>(fixJson);

            
            // The same StatData array is handed to both CharacterManager and MonsterManager.
            CharacterManager.instance.DataCome(characterData);
            MonsterManager.instance.DataCome(characterData);



            // Third step: tip texts, also requested with an empty form and given to Tips.
            string tipsServer = gameServerURL + "tipsData.php";

            WWWForm formTips = new WWWForm();

            bool isDoneTips = false;
            WWW webRequestTips = null;
            while (!isDoneTips)
            {
                webRequestTips = new WWW(tipsServer, formTips);
                yield return webRequestTips;

                if (webRequestTips.error == null)
                    isDoneTips = true;
                else
                    Debug.Log("REQUEST ERROR : " + webRequestTips.error);
            }

            string responseTips = Encoding.Default.GetString(webRequestTips.bytes, 0, webRequestTips.bytes.Length);

            string fixJsonTips = JsonHelper.fixJson(responseTips);

            Debug.LogWarning(fixJsonTips);
            TipsData[] tips = JsonHelper.FromJson<TipsData>(fixJsonTips);

            Tips.instance.DataCome(tips);





            //초기 테이블
            StartCoroutine(InitEquipment());
            // These three loads start here but are not awaited, so Login moves on to
            // myLocation.php while they run; each one opens and closes the loading state on its
            // own and clears GameManager.instance.loading.
            StartCoroutine(InitInventory());
            StartCoroutine(InitBattleInventory());



            //그 다음 테이블 체크
            string startServer = gameServerURL + "myLocation.php";
            // Last step: the player's saved location, keyed by userId.
            WWWForm form1 = new WWWForm();
            form1.AddField("userId", GameManager.userId);

           
            bool isDone1 = false;
            WWW webRequest1 = null;
            while (!isDone1)
            {
                webRequest1 = new WWW(startServer, form1);
                yield return webRequest1;

                if (webRequest1.error == null)
                    isDone1 = true;
                else
                    Debug.Log("REQUEST ERROR : " + webRequest1.error);
            }

            string responseData1 = Encoding.Default.GetString(webRequest1.bytes, 0, webRequest1.bytes.Length);

            // A single GameData object rather than an array, so JsonUtility parses it directly
            // without fixJson.
            GameData gameData = JsonUtility.FromJson<GameData>(responseData1);


            // The login panel is hidden and the main menu shown before SetUI fills it from
            // gameData.
            GameManager.instance.loginSection.SetActive(false);
            GameManager.instance.mainMenu.SetActive(true);
            

            //게임 메인 UI initialize
            GameManager.instance.SetUI(gameData);
           
        }
        // Runs after either branch, closing the LoadingStart made at the top.
        GameManager.instance.LoadingEnd();
    }


    IEnumerator CreateID(string userID, string password) {
        GameManager.instance.LoadingStart();
        // Account creation posts to gameServerURL, not to the login address.
        string startServer = gameServerURL + "login_create.php";
   
        WWWForm form = new WWWForm();
        form.AddField("userId", userID);
        form.AddField("password", password);
        // The new account's userName is set to the same string as its userID.
        form.AddField("userName", userID);

        print("Create Start");

        bool isDone = false;
        WWW request = null;
        while (!isDone)
        {

            request = new WWW(startServer, form);
            yield return request;

            if (request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        Debug.Log("Create Complete : " + responseData);

       
       

        // Only the exact text "Exist" counts as a taken id; any other body takes the success
        // branch, which switches back to the login section. Both branches turn the confirm and
        // cancel buttons back on.
        if (responseData == "Exist")
        {
            GameManager.instance.createConfirmButton.interactable = true;
            GameManager.instance.cancelCreateButton.interactable = true;
            GameManager.instance.Alert("아이디가 존재합니다.");
        }

        else
        {
            
            GameManager.instance.createConfirmButton.interactable = true;
            GameManager.instance.cancelCreateButton.interactable = true;
            GameManager.instance.loginSection.SetActive(true);
            GameManager.instance.createSection.SetActive(false);
            GameManager.instance.Alert("아이디가 생성되었습니다.");
        }
        GameManager.instance.LoadingEnd();
    }
    IEnumerator EndTutorial() {
        GameManager.instance.LoadingStart();
        string startServer = gameServerURL + "tutorial_Complete.php";
   
        WWWForm form = new WWWForm();
        // Only userId is sent; the server answers with the updated userData.
        form.AddField("userId", GameManager.userId);
       
        print("TutorialEnd Start");

        bool isDone = false;
        WWW request = null;
        while (!isDone)
        {
            request = new WWW(startServer, form);
            yield return request;

            if (request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        Debug.Log("TutorialEnd Complete : " + responseData);

        // The reply is parsed as userData, and its gold and isNew fields overwrite GameManager's
        // values, so tutorial follows the server's flag.
        userData data = JsonUtility.FromJson<userData>(responseData);


        GameManager.instance.userIdText.text = data.userId;
        GameManager.instance.gold = data.gold;
        GameManager.tutorial = data.isNew;

        // After the tutorial the battle is closed with the PLAYERDIE end type, and the selected
        // map is cleared.
        BattleManager.instance.BattleClose(BattleManager.BattleEndType.PLAYERDIE);
        GameManager.instance.MapDeselect();

        GameManager.instance.LoadingEnd();
    }



    IEnumerator PayHire(int amount) {

        // While GameManager.tutorial is true the amount is forced to 0 before anything is sent, so
        // the server still replies with current gold but nothing is charged. For example, a 100
        // gold hire in the tutorial posts gold=0.
        if(GameManager.tutorial) {
            amount = 0;
        }

        // The loading state opens only after the tutorial check; LoadingEnd runs after either
        // reply branch.
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "goldChange.php";

		WWWForm form = new WWWForm();

        form.AddField("userId", GameManager.userId);
        
        // The amount goes in the "gold" field as given; goldChange.php decides how it changes the
        // balance.
        form.AddField("gold", amount);

        form.AddField("time", GameManager.time);
       
        print("goldChange Start");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        
        Debug.Log("gold Change Complete : " + responseData);

        // "NOMONEY" clears the hire selection through DeleteAll and shows an alert; any other body
        // is read as userData, and the hire animation starts only after the new gold is stored.
        if(responseData == "NOMONEY")
        {
            GameManager.instance.selectCharacterGotcha.DeleteAll();

            GameManager.instance.Alert("돈이 부족합니다.");
        }
        else
        {
            userData data = JsonUtility.FromJson<userData>(responseData);
            GameManager.instance.gold = data.gold;
            GameManager.instance.selectCharacterGotcha.HireGotchaStart();
            
        }
        
        GameManager.instance.LoadingEnd();

    }

    /// <summary>
    /// Uses the same goldChange.php request as PayHire, including the tutorial rule of sending 0,
    /// but shows no loading state and only stores the gold from the reply.
    /// </summary>
    IEnumerator GainGold(int amount) {

        if(GameManager.tutorial) {
            amount = 0;
        }

        string startServer = gameServerURL + "goldChange.php";

		WWWForm form = new WWWForm();

        form.AddField("userId", GameManager.userId);
        
        form.AddField("gold", amount);

        form.AddField("time", GameManager.time);
       
        print("goldChange Start");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        
        Debug.Log("gold Change Complete : " + responseData);

        // The reply is parsed as userData with no text check first; only its gold field is used.
        userData data = JsonUtility.FromJson<userData>(responseData);
       
        GameManager.instance.gold = data.gold;
        

    }


    /// <summary>
    /// Begins a run on the selected map with no loading state; the reply goes to GameManager as raw
    /// text.
    /// </summary>
    IEnumerator StartGame() {
        string startServer = gameServerURL + "gameStart.php";
		WWWForm form = new WWWForm();

        form.AddField("towerId", GameManager.selectedMap.towerId);
        form.AddField("userId", GameManager.userId);
        form.AddField("maxFloor",GameManager.selectedMap.maxFloor);
        // The chosen character is the static SelectCharacterGotcha.selectCharacter, sent as its
        // integer value.
        form.AddField("character", (int)SelectCharacterGotcha.selectCharacter);
        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        Debug.Log("start getBytes : " + responseData + "\n");

        // The body is passed to SetSocket unchanged, without fixJson, tagged "startGame".
        GameManager.instance.SetSocket(responseData, "startGame");
    }

    IEnumerator MapInfo() {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "mapInfo.php";
        // Empty form: the map list is the same for every user.
        WWWForm form = new WWWForm();

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        

        string fixJson = JsonHelper.fixJson(responseData);

        MapData[] md = JsonHelper.FromJson<MapData>(fixJson);
        
        // The parsed MapData array builds the map selection screen.
        GameManager.instance.MakeSelectMap(md);

        GameManager.instance.LoadingEnd();
        
    }

    IEnumerator Make(MapData data) {
        // This LoadingStart has no LoadingEnd here; it is closed at the end of InitPlayer, which
        // this coroutine starts last.
        GameManager.instance.LoadingStart();
        string startServer = gameServerURL + "castleInfo.php";

        WWWForm form = new WWWForm();

        
        // Only the tower id is sent; data.maxFloor is used locally when the tower UI is built.
        form.AddField("towerId", data.towerId);
		
        //send data to server
        bool isDone = false;
        WWW request = null;
        while(!isDone)
        {
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);
        }
        //get data from server
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        string fixJson = JsonHelper.fixJson(responseData);
        TowerData[]  towerD = JsonHelper.FromJson<TowerData>(fixJson);

        Debug.Log("MakeCastle : " + responseData + "\n");
        Debug.Log("FIX JSON : " + towerD);
        
        
        // Builds the floors from data.maxFloor and the TowerData rows; InitPlayer, started below,
        // waits for the tower this creates.
        GameManager.instance.MakeTowerUI(data.maxFloor, towerD);


        //타워 초기화가 끝나면 현재 위치정보를 받고, 타워잠금을 처리. 



        StartCoroutine(InitPlayer(data.towerId));


	}
    /// <summary>
    /// Loads where players stand in the tower and feeds it to GameManager's buffer in the shape of
    /// change messages.
    /// </summary>
    IEnumerator InitPlayer(int towerId) {

        // Polls GameManager.instance.isExistTower once per frame and goes on only once it is true,
        // so the request is sent only after the tower UI exists.
        yield return new WaitUntil(() => {
            return GameManager.instance.isExistTower;
        });


        string startServer = gameServerURL + "initPlayer.php";

        WWWForm form = new WWWForm();

        
        form.AddField("towerId", towerId);

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

         Debug.Log("getBytes : " + responseData + "\n");
        responseData = JsonHelper.fixJson(responseData);

        GameData[] gd = JsonHelper.FromJson<GameData>(responseData);

       
        // Each GameData from the server is copied into a new object with style "change" and only
        // the listed fields set; fields not copied keep their defaults. For example, two rows from
        // the server give two "change" entries.
        List<GameData> temp = new List<GameData>();

        foreach ( GameData m in gd )
        {
            GameData temp2 = new GameData();
            temp2.style = "change";
            temp2.floor = m.floor;
            temp2.section = m.section;
            temp2.userId = m.userId;
            temp2.towerId = m.towerId;
            temp2.isOldPlayer = m.isOldPlayer;
            temp2.characterStyle = m.characterStyle;

            temp.Add(temp2);
        }

        

        // The rebuilt list is serialized with JsonHelper.ToJson and passed to SetBuffer, the same
        // path the socket messages take.
        GameManager.instance.SetBuffer(JsonHelper.ToJson<GameData>(temp.ToArray()));

        GameManager.instance.LoadingEnd();

	}

    IEnumerator BattleStart() {
        GameManager.instance.LoadingStart();
        string startServer = gameServerURL + "battleStart_New.php";

        WWWForm form = new WWWForm();

        
        form.AddField("userId", GameManager.userId);
        // Floor and section are sent as strings from the player's current stats, together with the
        // selected tower.
        form.AddField("curFloor", GameManager.instance.playerStats.curFloor.ToString());
        form.AddField("curSection", GameManager.instance.playerStats.curSection.ToString());
        form.AddField("towerId",GameManager.selectedMap.towerId);

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        string fixJson = JsonHelper.fixJson(responseData);
        TowerData[]  towerD = JsonHelper.FromJson<TowerData>(fixJson);
        
        // Floor and section numbers in the reply start at 1 and are turned into 0-based indexes.
        // For example, floor 3 section 2 writes to Tower.floor[2].sections[1]. Values must stay
        // inside the tower's floor and section counts. Each touched section then rebuilds its
        // state with InitState.
        for ( int i = 0; i < towerD.Length; ++i) {
            Tower.floor[towerD[i].floor-1].sections[towerD[i].section-1].data = towerD[i];
            Tower.floor[towerD[i].floor-1].sections[towerD[i].section-1].InitState();
 
        }

        Debug.Log("BATTLE INFORMATION : " + responseData);

        // Waits one frame after the sections are updated before the loading bar is hidden and the
        // battle is started.
        yield return null;

        GameManager.instance.loadingBar.gameObject.SetActive(false);
        GameManager.instance.BattleStart();

        GameManager.instance.LoadingEnd();
    }

    IEnumerator BattleEnd() {

        string startServer = gameServerURL + "battleEnd.php";
        WWWForm form = new WWWForm();

        form.AddField("userId", GameManager.userId);
        form.AddField("towerId", GameManager.selectedMap.towerId);
        form.AddField("maxFloor",GameManager.selectedMap.maxFloor);
        // Besides the tower and its maxFloor, the player's current floor and section are sent as
        // strings.
        form.AddField("curFloor", GameManager.instance.playerStats.curFloor.ToString());
        form.AddField("curSection", GameManager.instance.playerStats.curSection.ToString());

        Debug.Log("WWW FORM HEADER : " + form.headers);

        
        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
 
       
        // The raw body is handed to SetSocket with the "battleEnd" tag right away, and the same
        // call is stored in battleNextFunction with the captured reply, so GameManager can replay
        // it later.
        GameManager.instance.SetSocket(responseData,"battleEnd");
        GameManager.instance.battleNextFunction = () => { GameManager.instance.SetSocket(responseData,"battleEnd"); };

        // Sets the inventory manager's DB flag once the battle end has been reported.
        GameManager.instance.inventoryManager.DB = true;

     

    }


    


    IEnumerator PlayerDie(GameManager.DieRequest type) {
        string startServer = gameServerURL + "playerDie.php";

        WWWForm form = new WWWForm();

        form.AddField("userId", GameManager.userId);
        form.AddField("towerId",GameManager.selectedMap.towerId);
        
        // The die reason is sent as the integer value of GameManager.DieRequest.
        form.AddField("type", (int)type);

        // Gold carried in the run is sent from playerStats; with no playerStats the field is 0.
        if(GameManager.instance.playerStats != null) {
            form.AddField("gold", GameManager.instance.playerStats.data.gold);
        }
        else {
            form.AddField("gold",0);
        }
        
        
        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }

        // The reply body is not read; the battle panel closes only after a response without error.
        GameManager.instance.BattlePanelClose();
    }


    IEnumerator GameClear() {
      
        string startServer = gameServerURL + "gameClear.php";

        WWWForm form = new WWWForm();
        form.AddField("userId", GameManager.userId);
        form.AddField("towerId", GameManager.selectedMap.towerId);
        
        // Logged before the gold field is added, so it reflects the form with userId and towerId
        // only.
        Debug.Log("Clear : " + form.headers);


        // Same gold rule as PlayerDie: the run's gold, or 0 when playerStats is null.
        if(GameManager.instance.playerStats != null) {
            form.AddField("gold", GameManager.instance.playerStats.data.gold);
        }
        else {
            form.AddField("gold",0);
        }

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);


        string fixJson = JsonHelper.fixJson(responseData);

        Debug.Log("Clear Response : " + responseData);
        // The reply goes through fixJson and then to SetSockets, the plural form, tagged
        // "gameClear", before the clear screen is closed.
        GameManager.instance.SetSockets(fixJson, "gameClear");

        GameManager.instance.CloseBattleClear();

        yield return null;
    }

    /// <summary>
    /// Reports a tower event on a set of sections and routes the server's answer into GameManager's
    /// socket handling; no loading state is shown.
    /// </summary>
    IEnumerator TowerEventStart(List<Section> sections, List<string> state, GameManager.DB needDB, GameManager.EventSend send, string targetID = null, int value = 0) {
      


        string startServer = gameServerURL + "eventStart_new.php";

        

        string floorInfo = string.Empty;
        string state_Json = string.Empty;


        // floorInfo joins "floor-section" pairs with commas. For example, sections at floor 2
        // section 1 and floor 2 section 3 give "2-1,2-3"; an empty list leaves it empty.
        for(int i=0;i<sections.Count;i++) {
            if(i == 0) {
                floorInfo = sections[i].data.floor + "-" + sections[i].data.section;
                
            }
            else {
                floorInfo += "," + sections[i].data.floor + "-" + sections[i].data.section;

            }
        }

        // States are joined with "-", so states "a" and "b" give "a-b"; an empty list sends an
        // empty string.
        for(int i=0;i<state.Count;i++) {
            if(i == 0) {
                state_Json += state[i];
            }
            else {
                state_Json += "-" + state[i];

            }
        }
        WWWForm form = new WWWForm();

        form.AddField("userId", GameManager.userId);
        form.AddField("towerId",GameManager.selectedMap.towerId);
        form.AddField("floorInfo",floorInfo);
        form.AddField("event",state_Json);
        // needDB and send are GameManager enums sent as their integer values.
        form.AddField("isNeedDB", (int)needDB);
        form.AddField("send", (int)send);
        // A null targetID is sent as an empty string, so the field is always present.
        form.AddField("targetID", targetID ?? string.Empty);
        form.AddField("value", value);
        //send data to server
        //you can data back from server, return by WWW object instance.
        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }


        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        string fixJson = JsonHelper.fixJson(responseData);
        
        Debug.Log("TowerEvent : " + responseData);
        Debug.Log("Fix Json : " + fixJson);

        // The wrapped reply goes to SetSockets tagged "eventStart".
        GameManager.instance.SetSockets(fixJson, "eventStart");
       
    }

    /// <summary>
    /// Loads the main bag: type "server" picks it on inventory.php, and "battle" picks the battle
    /// bag in InitBattleInventory.
    /// </summary>
    IEnumerator InitInventory() {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "inventory.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        form.AddField("type", "server");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }

        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);

        Debug.Log("InitInventory : " + fixJson);

        // RefreshInventory rebuilds the bag from the reply, and then the item lock in
        // GameManager.instance.loading is cleared.
        GameManager.instance.RefreshInventory(fixJson);

        GameManager.instance.loading = false;

        GameManager.instance.LoadingEnd();
    }

    

    /// <summary>
    /// Same request as InitInventory, but the reply goes to ShowItemInInventory and the loading
    /// flag is left as it is.
    /// </summary>
    IEnumerator OpenInventory() {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "inventory.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        form.AddField("type", "server");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }

        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);


        Debug.Log("OpenInventory : " + fixJson);

        GameManager.instance.ShowItemInInventory(fixJson);

        GameManager.instance.LoadingEnd();
    }
    /// <summary>
    /// Same as InitInventory with type "battle"; the reply refreshes the battle bag and clears the
    /// loading flag.
    /// </summary>
    IEnumerator InitBattleInventory() {
        GameManager.instance.LoadingStart();
        string startServer = gameServerURL + "inventory.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        form.AddField("type", "battle");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);

        Debug.Log("InitBattleInventory : " + fixJson);

        GameManager.instance.RefreshBattleInventory(fixJson);

        GameManager.instance.loading = false;

        GameManager.instance.LoadingEnd();
    }
    /// <summary>
    /// Same request as InitBattleInventory, but the reply only shows the battle bag's items.
    /// </summary>
    IEnumerator OpenBattleInventory() {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "inventory.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        form.AddField("type", "battle");

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }

        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);


        Debug.Log("OpenBattleInventory : " + fixJson);

        GameManager.instance.ShowItemInBattleInventory(fixJson);


        GameManager.instance.LoadingEnd();
    }

    /// <summary>
    /// Moves items from the main bag into the battle bag, but only when the battle bag has at least
    /// as many free slots as there are items.
    /// </summary>
    IEnumerator InvenToBattle(Item[] item) {
        GameManager.instance.LoadingStart();

        bool isBagEmpty = false;
        int itemCount = item.Length;
        // Counts down itemCount for each empty battle slot and sets the flag when it reaches 0.
        // For example, with 2 items and slots [full, empty, empty, full] the count goes 2, 1, 0 at
        // the third slot, so the move goes ahead. With 3 items and the same slots it stops at 1,
        // so it does not. An empty item array starts at 0, drops below it at the first empty slot,
        // and so takes the else branch.
        for(int i=0;i<InventoryManager.instance.battleInventorySpace.Length;i++) {
            if(InventoryManager.instance.battleInventorySpace[i].obj == null) {
                itemCount -= 1;

                if(itemCount == 0) {
                    isBagEmpty = true;
                }
            }
        }
    
        if(isBagEmpty) {
            string itemInfo = string.Empty;

            // Item ids are joined with commas as integers. For example, ids 4 and 7 give "4,7".
            for(int i=0;i<item.Length;i++) {
                if(i == 0) {
                    itemInfo = ((int)item[i].data.item).ToString();
                }
                else {
                    int temp = (int)item[i].data.item;
                    itemInfo += "," + temp.ToString();
                }

                
            }
            
            string startServer = gameServerURL + "giveItem.php";
            WWWForm form = new WWWForm();
            
            form.AddField("userId", GameManager.userId);

            // The type field tells giveItem.php which way to move; the same endpoint serves
            // BattleToInven and LocalToBattle.
            form.AddField("type", "InvenToBattle");

            form.AddField("item", itemInfo);
        

            bool isDone= false;
            WWW request = null;
            while(!isDone)
            {
                
                request = new WWW(startServer, form);
                yield return request;

                if(request.error == null)
                    isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

            }

            string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

            Debug.Log("InvenToBattle : " + responseData);


            // After the move both bags are reloaded from the server; the two loads run side by
            // side, and each clears the item lock when it finishes.
            StartCoroutine(InitInventory());
            StartCoroutine(InitBattleInventory());
        }
        else {
            GameManager.instance.loading = false; // a move that does not fit releases GameManager's item lock
            GameManager.instance.LoadingEnd();
        }
    }

    /// <summary>
    /// Mirror of InvenToBattle: the free slots are counted in the main bag, and the move is posted
    /// as "BattleToInven".
    /// </summary>
    IEnumerator BattleToInven(Item[] item) {
        GameManager.instance.LoadingStart();

        bool isBagEmpty = false;
        int itemCount = item.Length;
        // Same countdown as InvenToBattle, over inventorySpace: the flag is set only once the free
        // slots reach the number of items.
        for(int i=0;i<InventoryManager.instance.inventorySpace.Length;i++) {
            if(InventoryManager.instance.inventorySpace[i].obj == null) {
                itemCount -= 1;
                if(itemCount == 0) {
                    isBagEmpty = true;
                }
            }
        }
    
        if(isBagEmpty) {
            string itemInfo = string.Empty;

            for(int i=0;i<item.Length;i++) {
                if(i == 0) {
                    itemInfo = ((int)item[i].data.item).ToString();
                }
                else {
                    int temp = (int)item[i].data.item;
                    itemInfo += "," + temp.ToString();
                }

                
            }
            
            string startServer = gameServerURL + "giveItem.php";
            WWWForm form = new WWWForm();
            
            form.AddField("userId", GameManager.userId);

            // Same comma-joined id list as InvenToBattle, but with the opposite direction.
            form.AddField("type", "BattleToInven");

            form.AddField("item", itemInfo);
        

            bool isDone= false;
            WWW request = null;
            while(!isDone)
            {
                
                request = new WWW(startServer, form);
                yield return request;

                if(request.error == null)
                    isDone = true;
                else
                    Debug.Log("REQUEST ERROR : " + request.error);

            }

            string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

            Debug.Log("BattleToInven : " + responseData);

            StartCoroutine(InitInventory());
            StartCoroutine(InitBattleInventory());
        }
        else {
            GameManager.instance.loading = false; // a move that does not fit releases GameManager's item lock
            GameManager.instance.LoadingEnd();
        }

    }
    IEnumerator LocalToBattle(Item[] item) {
        GameManager.instance.LoadingStart();

        // The kept items become the battle bag (those carried into the run are among them), so
        // they fit when there are no more of them than its slots.
        bool isBagEmpty = item.Length <= InventoryManager.instance.battleInventorySpace.Length;
    
        // When there are more items than battle slots nothing is sent and only the loading state
        // is closed.
        if(isBagEmpty) {
            string itemInfo = string.Empty;

            for(int i=0;i<item.Length;i++) {
                if(i == 0) {
                    itemInfo = ((int)item[i].data.item).ToString();
                }
                else {
                    int temp = (int)item[i].data.item;
                    itemInfo += "," + temp.ToString();
                }
                
            }

            Debug.Log("LOCALTOBATTLE : " + itemInfo);
            
            string startServer = gameServerURL + "giveItem.php";
            WWWForm form = new WWWForm();
            
            form.AddField("userId", GameManager.userId);

            // Posted as "LocalToBattle", with the items listed as comma-joined integer ids.
            form.AddField("type", "LocalToBattle");

            form.AddField("item", itemInfo);
        

            bool isDone= false;
            WWW request = null;
            while(!isDone)
            {
                
                request = new WWW(startServer, form);
                yield return request;

                if(request.error == null)
                    isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

            }

            string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

            Debug.Log("LocalToBattle : " + responseData);
            
            // Both bags are reloaded after the move, as in the other transfers.
            StartCoroutine(InitInventory());
            StartCoroutine(InitBattleInventory());
        }
        // Runs on both paths, after the reloads have been started but before they finish.
        GameManager.instance.LoadingEnd();
    }


    IEnumerator UseItem(Item item) {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "useItem.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        // The item is sent as its integer id; the reply is not read.
        form.AddField("item", (int)item.data.item);

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }

        // The item lock is cleared only after the server has answered without error.
        GameManager.instance.loading = false;

        GameManager.instance.LoadingEnd();
    }
    IEnumerator GetItem(Item item) {
        GameManager.instance.LoadingStart();

        bool isBagEmpty = false;
        // Stops at the first empty slot in the main bag; one free slot is enough to pick up an
        // item.
        for(int i=0;i<InventoryManager.instance.inventorySpace.Length;i++) {
            if(InventoryManager.instance.inventorySpace[i].obj == null) {
                isBagEmpty = true;
                break;
            }
        }
    
        if(isBagEmpty) {

            string startServer = gameServerURL + "getItem.php";
            WWWForm form = new WWWForm();
            
            form.AddField("userId", GameManager.userId);

            form.AddField("item", (int)item.data.item);
        

            bool isDone= false;
            WWW request = null;
            while(!isDone)
            {
                
                request = new WWW(startServer, form);
                yield return request;

                if(request.error == null)
                    isDone = true;
                else
                    Debug.Log("REQUEST ERROR : " + request.error);

            }
            
            string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

            string fixJson = JsonHelper.fixJson(responseData);


            Debug.Log("GetItem : " + fixJson);

            // The reply is the new main bag, so it refreshes the inventory directly instead of
            // starting InitInventory.
            GameManager.instance.RefreshInventory(fixJson);

            GameManager.instance.loading = false;
        
        }
        else {
            // With a full bag nothing is sent; the player sees an in-game message and the item
            // lock is cleared.
            TextManager.Instance.SetGameText("가방이 가득 찼습니다.");
            GameManager.instance.loading = false;
        }
        GameManager.instance.LoadingEnd();
    }

    /// <summary>
    /// Fetches the current equipment; Login starts it, and RefreshEquip rebuilds the slots before
    /// the item lock is cleared.
    /// </summary>
    IEnumerator InitEquipment() {
        GameManager.instance.LoadingStart();
        string startServer = gameServerURL + "equipment.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);


        Debug.Log("InitEquip : " + fixJson);

        GameManager.instance.RefreshEquip(fixJson);

        GameManager.instance.loading = false;

        GameManager.instance.LoadingEnd();
    }
    IEnumerator EquipItem(Item item) {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "equipItem.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        // Slot type and item are sent as the integer values of the item's equipType and item
        // enums.
        form.AddField("type", (int)item.data.equipType);

        form.AddField("item", (int)item.data.item);
        
        

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);


        Debug.Log("EquipItem : " + fixJson);

        // The reply holds the updated equipment, so RefreshEquip applies it without a separate
        // reload.
        GameManager.instance.RefreshEquip(fixJson);

        GameManager.instance.loading = false;
        
        GameManager.instance.LoadingEnd();
    }

    /// <summary>
    /// Sends a whole loadout, the orb and five character slots, each as an integer enum value, to
    /// equipItem_Data.php.
    /// </summary>
    IEnumerator EquipItem(EquipData equip) {
        GameManager.instance.LoadingStart();

        string startServer = gameServerURL + "equipItem_Data.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        form.AddField("orb", (int)equip.orb);
        
        form.AddField("character1", (int)equip.character1);

        form.AddField("character2", (int)equip.character2);

        form.AddField("character3", (int)equip.character3);

        form.AddField("character4", (int)equip.character4);

        form.AddField("character5", (int)equip.character5);
        
        

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);
        Debug.Log("EQUIP DAT : " + responseData); 
        string fixJson = JsonHelper.fixJson(responseData);


        Debug.Log("EquipItem : " + fixJson);

        // Same handling as the Item overload: the returned equipment is applied and the item lock
        // cleared.
        GameManager.instance.RefreshEquip(fixJson);

        GameManager.instance.loading = false;
        
        GameManager.instance.LoadingEnd();
    }

    IEnumerator UnEquipItem(Item item, int number) {
        GameManager.instance.LoadingStart();

        
        bool isBagEmpty = false;
        // The unequipped item needs one free slot in the main bag; the first empty slot ends the
        // search.
        for(int i=0;i<InventoryManager.instance.inventorySpace.Length;i++) {
            if(InventoryManager.instance.inventorySpace[i].obj == null) {
                isBagEmpty = true;
                break;
            }
        }
    
        if(isBagEmpty) {

            string startServer = gameServerURL + "unEquipItem.php";
            WWWForm form = new WWWForm();
            
            form.AddField("userId", GameManager.userId);

            form.AddField("type", (int)item.data.equipType);

            form.AddField("item", (int)item.data.item);

            // number is sent along with the slot type and item id, so the server can tell which
            // slot to empty.
            form.AddField("number", number);
            

            bool isDone= false;
            WWW request = null;
            while(!isDone)
            {
                
                request = new WWW(startServer, form);
                yield return request;

                if(request.error == null)
                    isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

            }
            string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

            string fixJson = JsonHelper.fixJson(responseData);


            Debug.Log("EquipItem : " + fixJson);

            // The reply is applied as equipment, and the item lock is cleared only on this path.
            GameManager.instance.RefreshEquip(fixJson);

            GameManager.instance.loading = false;
            
        }
        else {
            // With a full bag nothing is sent and only an in-game message is shown.
            TextManager.Instance.SetGameText("가방이 가득 찼습니다.");
        }


        GameManager.instance.LoadingEnd();
    }

    IEnumerator OpenEquip() {
        GameManager.instance.LoadingStart();
        // Waits one frame after LoadingStart before the request is built.
        yield return null;



        string startServer = gameServerURL + "equipment.php";
        WWWForm form = new WWWForm();
        
        form.AddField("userId", GameManager.userId);

        bool isDone= false;
        WWW request = null;
        while(!isDone)
        {
            
            request = new WWW(startServer, form);
            yield return request;

            if(request.error == null)
                isDone = true;
            else
                Debug.Log("REQUEST ERROR : " + request.error);

        }
        string responseData = Encoding.Default.GetString(request.bytes, 0, request.bytes.Length);

        string fixJson = JsonHelper.fixJson(responseData);

        Debug.Log("Equipment : " + fixJson);
        // Same equipment.php request as InitEquipment, but the reply only displays the equipment
        // and the loading flag is left as it is.
        GameManager.instance.ShowItemInEquipment(fixJson);

        GameManager.instance.LoadingEnd();
    }
}
