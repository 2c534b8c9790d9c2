/*
 * Builds and animates the tower map UI and applies server game messages to it. MakeTower creates
 * one floor object per level from flat TowerData, appends each to the shared Tower.floor list and
 * slides the map in. Each frame Update takes one JSON string from the static gameBuffer, parses it
 * into GameData records and, depending on each record's style, spawns, moves, kills or decorates
 * characters kept in characterManager by userId. Movement, castle entry and map panning run as
 * coroutines. A lazily created singleton exposes the component, and Start replaces it with the
 * scene instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour
{
    public GameObject character;
    public GameObject dieCharacter;

    /// <summary>
    /// Placeholder tower object, hidden once MakeTower builds a real tower.
    /// </summary>
    public GameObject tempTower;

    /// <summary>
    /// Handed to Tower as its aimParent each time a tower is built.
    /// </summary>
    public Transform aimParent;
    public GameObject towerPrefab;
    public GameObject floorPrefab;

    /// <summary>
    /// BattleStart waits until this turns true and then resets it to false, so each battle needs it
    /// raised again.
    /// </summary>
    public bool battleEnd = false;

    /// <summary>
    /// Map position recorded when a tower is built and again at the start of every MoveCamera,
    /// where it caps the pan so the map never moves upward.
    /// </summary>
    public Vector3 originalCamera;

    /// <summary>
    /// Spawned map characters keyed by userId. An entry is added when a startGame or change record
    /// names an unknown user and removed on playerDie. MapCharacterAttatchID reads it with the
    /// indexer, so a missing key throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, GameObject> characterManager = new Dictionary<string, GameObject>();

    /// <summary>
    /// JSON message strings shared across all instances. Update removes at most one per frame, so a
    /// burst of messages is applied over several frames.
    /// </summary>
    public static Queue<string> gameBuffer = new Queue<string>();
    public static Queue<string> eventBuffer = new Queue<string>();

    /// <summary>
    /// Tears down any existing tower, then builds a new one only if isExistTower is false after
    /// that teardown; if the flag is still true, nothing is built. towerData is a flat array with
    /// four entries per floor: floor i, section j reads index j + (i - 1) * 4, so floor 2, section
    /// 0 reads towerData[4]. It must hold at least floor * 4 entries, and each floor prefab needs
    /// at least four sections. Otherwise an IndexOutOfRangeException stops the build before the
    /// flag is set.
    /// </summary>
    public void MakeTower(int floor, TowerData[] towerData)
    {
        if (GameManager.instance.isExistTower)
        {
            Tower.Instance.DestroyTower();
        }
        if (!GameManager.instance.isExistTower)
        {
            // Records the map's position before the slide-in animation moves it.
            originalCamera = GameManager.instance.map.transform.position;
            tempTower.SetActive(false);
            Tower.create();
            Tower.aimParent = aimParent;
            GameObject towerObject = Instantiate(towerPrefab, new Vector3(0, 0, 0), Quaternion.identity, GameManager.instance.map.transform);
            Tower.towerObject = towerObject;
            RectTransform rect = towerObject.GetComponent<RectTransform>();
            // Zeroing the anchored position places the tower at its anchor point inside the map,
            // whatever world point Instantiate used.
            rect.anchoredPosition3D = Vector3.zero;

            // Floors are numbered from 1 and appended in order, so Tower.floor[k - 1] is floor k;
            // Update relies on this when it indexes by server floor and section numbers. With
            // floor 0 or less, no floors are made, but the flag is still set and the animation
            // still runs.
            for (int i = 1; i <= floor; i++)
            {
                GameObject obj = Instantiate(floorPrefab, Vector3.zero, Quaternion.identity, towerObject.transform);
                obj.name = "floor" + i;
                RectTransform currentRect = obj.GetComponent<RectTransform>();
                currentRect.anchoredPosition3D = Vector3.zero;
                Floor floorScript = obj.GetComponent<Floor>();
                Section[] sections = floorScript.sections;
                for (int j = 0; j < 4; j++)
                {
                    sections[j].data = towerData[j + (i - 1) * 4];
                }
                Tower.floor.Add(floorScript);
            }

            GameManager.instance.isExistTower = true;
            StartCoroutine(MakeTowerAnimation());
        }
    }

    /// <summary>
    /// Drops the map by its own height, then eases it back to the anchored origin over about one
    /// second. Each frame lerps from the current position with t = els / time, so the motion slows
    /// as the gap shrinks. Once els reaches 1, the clamped t is 1 and the map lands exactly at
    /// zero.
    /// </summary>
    IEnumerator MakeTowerAnimation()
    {
        GameObject mapObject = GameManager.instance.map;
        float els = 0;
        float time = 1;
        RectTransform rect = mapObject.GetComponent<RectTransform>();
        rect.anchoredPosition -= new Vector2(0, rect.rect.height);

        while (els < time)
        {
            els += Time.deltaTime;
            rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, Vector2.zero, els / time);
            yield return null;
        }
        yield return null;
    }

    //====SingleTon===========================================
    private static UIControl current = null;
    private static GameObject container = null;
    /// <summary>
    /// Builds a GameObject named UIControl carrying this component when no instance is stored;
    /// otherwise it does nothing.
    /// </summary>
    public static void create()
    {
        if (current == null)
        {
            container = new GameObject();
            container.name = "UIControl";
            current = container.AddComponent(typeof(UIControl)) as UIControl;
        }
    }

    /// <summary>
    /// Lazily creates the same kind of object as create on first access, so reading it never
    /// returns null.
    /// </summary>
    public static UIControl Instance
    {
        get
        {
            if (current == null)
            {
                container = new GameObject();
                container.name = "UIControl";
                current = container.AddComponent(typeof(UIControl)) as UIControl;
            }
            return current;
        }
    }
    //========================================================

    void Start()
    {
        // Replaces whatever instance was stored, including one created lazily by Instance before
        // this scene object started.
        current = this;
    }

    /// <summary>
    /// Sends the battle request, then suspends until battleEnd becomes true and clears it for the
    /// next battle.
    /// </summary>
    IEnumerator BattleStart(GameObject _character, Vector3 targetPosition)
    {
        GameManager.instance.BattleRequest();
        yield return new WaitUntil(() => battleEnd);
        battleEnd = false;
    }

    /// <summary>
    /// Moves a character to a section, then hands it over. t grows with elapsed time, and each lerp
    /// starts from the current position, so the motion eases out. After about one second t reaches
    /// 1 and the character lands exactly on the section. It is then reparented as the section's
    /// first child and the previous section is told it is empty. For the local player a battle
    /// starts and, one frame later, the map pans toward the new section.
    /// </summary>
    IEnumerator MoveCharacter(GameObject _character, Transform targetSection, Section preSection)
    {
        float els = 0;

        if (_character != null)
        {
            while (els < 1)
            {
                els += Time.deltaTime;
                _character.transform.position = Vector3.Lerp(_character.transform.position, targetSection.position, els);
                yield return null;
            }
            _character.transform.SetParent(targetSection);
            // The first sibling is drawn first, so the character renders behind the section's
            // other children.
            _character.transform.SetAsFirstSibling();
            preSection.NoPeople();
            if (GameManager.userId == _character.GetComponentInChildren<Stats>().userId)
            {
                StartCoroutine(BattleStart(_character, targetSection.position));
            }
            yield return null;

            if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
            {
                // The two comparisons amount to a not-equal test; the sign of dist decides in
                // MoveCamera whether the map moves at all.
                if (GameManager.instance.mapCamera.position.y < targetSection.position.y || GameManager.instance.mapCamera.position.y > targetSection.position.y)
                {
                    float dist = (GameManager.instance.mapCamera.position.y - targetSection.position.y);
                    StartCoroutine(MoveCamera(dist));
                }
            }
        }
    }

    /// <summary>
    /// Variant for a bare position. It loops until the character is within 0.01 units, which is
    /// reached once els hits 1 and the lerp snaps to the target. It neither reparents the character
    /// nor frees a previous section.
    /// </summary>
    IEnumerator MoveCharacter(GameObject _character, Vector3 targetPosition)
    {
        float els = 0;

        if (_character != null)
        {
            while ((_character.transform.position - targetPosition).magnitude > 0.01)
            {
                els += Time.deltaTime;
                _character.transform.position = Vector3.Lerp(_character.transform.position, targetPosition, els);
                yield return null;
            }
            if (GameManager.userId == _character.GetComponentInChildren<Stats>().userId)
            {
                StartCoroutine(BattleStart(_character, targetPosition));
            }
            yield return null;

            if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
            {
                if (GameManager.instance.mapCamera.position.y < targetPosition.y || GameManager.instance.mapCamera.position.y > targetPosition.y)
                {
                    float dist = (GameManager.instance.mapCamera.position.y - targetPosition.y);
                    StartCoroutine(MoveCamera(dist));
                }
            }
        }
    }

    /// <summary>
    /// Walks a newly joined character into its section over six seconds. The character is
    /// reparented first, then moved linearly from its captured starting point, unlike
    /// MoveCharacter's eased lerp. For the local player, the loading bar is shown and filled with
    /// els / time, reaching 0.5 after three seconds. After the walk its text is changed and, one
    /// second later, the next-battle inventory opens.
    /// </summary>
    IEnumerator GetInCastle(GameObject _character, Transform targetSection)
    {
        float els = 0;
        float time = 6f;

        if (_character != null)
        {
            _character.GetComponentInChildren<Stats>().animator.SetFloat("movespeed", 0.2f);
            if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
            {
                GameManager.instance.loadingBar.gameObject.SetActive(true);
                GameManager.instance.loadingBar.txt.text = "진입중";
                GameManager.instance.loadingBar.str = "진입중......";
                if (GameManager.instance.mapCamera.position.y < targetSection.position.y || GameManager.instance.mapCamera.position.y > targetSection.position.y)
                {
                    float dist = (GameManager.instance.mapCamera.position.y - targetSection.position.y);
                    StartCoroutine(MoveCamera(dist));
                }
            }

            // SetParent keeps the world position, and the lerp works in world positions, so
            // reparenting before the walk does not shift the path.
            _character.transform.SetParent(targetSection);
            _character.transform.SetAsFirstSibling();


            Vector3 originalCharacter = _character.transform.position;
            while (els < time)
            {
                els += Time.deltaTime;
                _character.transform.position = Vector3.Lerp(originalCharacter, targetSection.position, els / time);
                if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
                {
                    GameManager.instance.loadingBar.img.fillAmount = els / time;
                }
                yield return null;
            }

            if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
            {
                GameManager.instance.loadingBar.txt.text = "전투 준비중";
                GameManager.instance.loadingBar.str = "전투 준비중......";
                yield return new WaitForSeconds(1f);

                GameManager.instance.OpenBattleNextInventory(true);
            }
        }
    }

    /// <summary>
    /// Position-based variant: the same six-second linear walk without reparenting or the loading
    /// bar, then a one-second pause. After that the local player sends the battle request directly
    /// instead of waiting on battleEnd.
    /// </summary>
    IEnumerator GetInCastle(GameObject _character, Vector3 targetPosition)
    {
        float els = 0;
        float time = 6f;

        if (_character != null)
        {
            if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
            {
                if (GameManager.instance.mapCamera.position.y < targetPosition.y || GameManager.instance.mapCamera.position.y > targetPosition.y)
                {
                    float dist = (GameManager.instance.mapCamera.position.y - targetPosition.y);
                    StartCoroutine(MoveCamera(dist));
                }
            }

            Vector3 originalCharacter = _character.transform.position;
            while (els < time)
            {
                els += Time.deltaTime;
                _character.transform.position = Vector3.Lerp(originalCharacter, targetPosition, els / time);
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            if (_character.GetComponentInChildren<Stats>().userId == GameManager.userId)
            {
                GameManager.instance.BattleRequest();
            }
        }
    }

    /// <summary>
    /// Pans the map, not a camera, by distance along y over about one second. originalCamera is
    /// reset to the current map position and temp is the target. Whenever the target lies above the
    /// start, it is replaced by the start, so only downward pans happen. Example: camera y 2 and
    /// section y 5 give distance -3 and the map drops 3 units; camera y 5 and section y 2 give
    /// distance 3 and the map stays put.
    /// </summary>
    IEnumerator MoveCamera(float distance)
    {
        float els = 0;

        originalCamera = GameManager.instance.map.transform.position;
        Vector3 temp = new Vector3(GameManager.instance.map.transform.position.x, GameManager.instance.map.transform.position.y + distance, GameManager.instance.map.transform.position.z);
        while (els < 1)
        {
            els += Time.deltaTime;
            if (originalCamera.y < temp.y)
            {
                temp = originalCamera;
            }

            GameManager.instance.map.transform.position = Vector3.Lerp(GameManager.instance.map.transform.position, temp, els);
            yield return null;
        }

    }

    /// <summary>
    /// Adds a child Text showing the user's id, offset upward from the character's centre by the
    /// character's height. It then anchors the character at its parent's lower-left corner with
    /// pivot zero and zero offset. The character must already be in characterManager under
    /// data.userId.
    /// </summary>
    public void MapCharacterAttatchID(GameData data)
    {
        GameObject text = new GameObject();
        text.name = "UserID";

        text.AddComponent<RectTransform>();
        text.transform.SetParent(characterManager[data.userId].transform);
        text.transform.localScale = new Vector3(1, 1, 1);
        text.transform.position = Vector3.zero;
        text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, characterManager[data.userId].GetComponent<RectTransform>().sizeDelta.y);
        Text textComponent = text.AddComponent<Text>();
        textComponent.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        textComponent.alignment = TextAnchor.MiddleCenter;
        textComponent.fontSize = 10;
        textComponent.text = data.userId;
        textComponent.resizeTextForBestFit = true;
        textComponent.color = Color.black;

        // Callers reparent the character to a section first, so the zero offset puts it at that
        // section's lower-left corner.
        characterManager[data.userId].GetComponent<RectTransform>().anchorMax = Vector2.zero;
        characterManager[data.userId].GetComponent<RectTransform>().anchorMin = Vector2.zero;
        characterManager[data.userId].GetComponent<RectTransform>().pivot = Vector2.zero;
        characterManager[data.userId].GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // Android's back button reports as Escape. GetKey stays true while the button is held, so
        // the exit panel is opened on every such frame.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                GameManager.instance.OpenExitPanel();
            }
        }

        if (gameBuffer.Count > 0)
        {
            string temp = gameBuffer.Dequeue();
            Debug.Log(temp);
            // Each message is a JSON array, so one string can carry several records, all applied
            // in the same frame.
            GameData[] mapDatas = JsonHelper.FromJson<GameData>(temp);

            for (int i = 0; i < mapDatas.Length; i++)
            {
                // Records that arrive before a tower exists are still dequeued, and they are
                // dropped rather than retried.
                if (GameManager.instance.isExistTower)
                {
                    if (mapDatas[i].style == "startGame" || mapDatas[i].style == "change")
                    {
                        // Only users not yet on the map are spawned here; startGame or change
                        // records for known users have no effect.
                        if (!characterManager.ContainsKey(mapDatas[i].userId))
                        {
                            if (mapDatas[i].floor == -1)
                            {
                                Debug.LogWarning("Clear");
                            }
                            else if (mapDatas[i].floor == 1 && mapDatas[i].section == 1)
                            {
                                Transform section = Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].transform;
                                characterManager[mapDatas[i].userId] = Instantiate
                                    (CharacterManager.characterList[(StatData.Character)mapDatas[i].characterStyle].playerPrefab,
                                    (section.position),
                                    Quaternion.identity, GameManager.instance.map.transform);
                                characterManager[mapDatas[i].userId].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                                characterManager[mapDatas[i].userId].transform.SetParent(section);

                                MapCharacterAttatchID(mapDatas[i]);

                                characterManager[mapDatas[i].userId].transform.SetAsFirstSibling();
                                GameManager.instance.SetPlayerSet(characterManager[mapDatas[i].userId], mapDatas[i]);
                                // New players start 120 units left of the section and walk in
                                // through GetInCastle. Returning players begin the section's
                                // battle immediately.
                                if (!mapDatas[i].isOldPlayer)
                                {
                                    RectTransform rect = characterManager[mapDatas[i].userId].GetComponent<RectTransform>();
                                    rect.anchoredPosition3D = new Vector3(-120f, 0f, 0f);

                                    StartCoroutine(GetInCastle(characterManager[mapDatas[i].userId], section));
                                }
                                else
                                {
                                    Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].BattleStart();
                                }

                                if (GameManager.userId == mapDatas[i].userId)
                                {
                                    // The local player's character takes over the AudioListener
                                    // from the map, so sound is heard from the character;
                                    // playerDie hands it back.
                                    characterManager[mapDatas[i].userId].AddComponent<AudioListener>();
                                    Destroy(GameManager.instance.map.GetComponent<AudioListener>());
                                }
                            }
                            else
                            {
                                // Characters spawned at any other section start that section's
                                // battle. Their position is taken from the section's screen point
                                // mapped into the section's own rectangle, their parent's.
                                Transform section = Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].transform;
                                Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].BattleStart();
                                Vector3 screenPos = Camera.main.WorldToScreenPoint(section.transform.position);
                                Vector2 WorldObject_ScreenPosition;
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(section.GetComponent<RectTransform>(), screenPos, Camera.main, out WorldObject_ScreenPosition);
                                characterManager[mapDatas[i].userId] = Instantiate
                                    (CharacterManager.characterList[(StatData.Character)mapDatas[i].characterStyle].playerPrefab,
                                    (section.position),
                                    Quaternion.identity, GameManager.instance.map.transform);
                                characterManager[mapDatas[i].userId].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                                characterManager[mapDatas[i].userId].transform.SetParent(section);

                                MapCharacterAttatchID(mapDatas[i]);


                                // Overrides the zero anchored position set by
                                // MapCharacterAttatchID with the point computed above.
                                characterManager[mapDatas[i].userId].transform.localPosition = new Vector3(WorldObject_ScreenPosition.x, WorldObject_ScreenPosition.y, 0);
                                characterManager[mapDatas[i].userId].transform.SetAsFirstSibling();

                                GameManager.instance.SetPlayerSet(characterManager[mapDatas[i].userId], mapDatas[i]);

                                // For the local player, spawning anywhere but the entrance ends
                                // with a die request to the server.
                                if (GameManager.userId == mapDatas[i].userId)
                                {
                                    SqlManager.Instance.PlayerDieRequest(GameManager.DieRequest.Die);
                                }
                            }
                        }
                    }

                    if (mapDatas[i].style == "gameClear")
                    {
                        // Applied only for the local player on the tower currently selected.
                        if (mapDatas[i].userId == GameManager.userId && mapDatas[i].towerId == GameManager.selectedMap.towerId)
                        {
                            GameManager.instance.MapClear(mapDatas[i].targetId);
                        }
                    }

                    if (mapDatas[i].style == "battleEnd")
                    {
                        if (characterManager.ContainsKey(mapDatas[i].userId))
                        {
                            // Floor -1 only logs; the record is still processed below.
                            if (mapDatas[i].floor == -1) //게임 클리어
                            {
                                Debug.LogWarning("Clear");
                            }

                            // Stats are read before SetPlayerSet, so the old section is kept
                            // for the move; the section on the next lines is read from the same
                            // stats object after that call.
                            Stats characterStats = characterManager[mapDatas[i].userId].GetComponentInChildren<Stats>();
                            // Stats hold 1-based floor and section numbers, hence the subtraction.
                            Section preSection = Tower.floor[characterStats.curFloor - 1].sections[characterStats.curSection - 1];
                            preSection.BattleEnd();
                            GameManager.instance.SetPlayerSet(characterManager[mapDatas[i].userId], mapDatas[i]);
                            Transform section = Tower.floor[characterStats.curFloor - 1].sections[characterStats.curSection - 1].transform;
                            StartCoroutine(MoveCharacter(characterManager[mapDatas[i].userId], section, preSection));
                            // Set for every battleEnd of a known user, not only the local
                            // player's.
                            GameManager.instance.inventoryManager.Socket = true;
                        }
                    }

                    // Plays a death fall. The character's section is freed, and the character is
                    // recentred and moved under the map so it no longer follows the section. It
                    // gets a random upward velocity (x in -1..1, y in 3..10) and 500 degrees per
                    // second of spin, and a DestroyByTime with time 3.
                    if (mapDatas[i].style == "playerDie")
                    {
                        if (characterManager.ContainsKey(mapDatas[i].userId))
                        {
                            Stats characterStats = characterManager[mapDatas[i].userId].GetComponentInChildren<Stats>();
                            Transform section = Tower.floor[characterStats.curFloor - 1].sections[characterStats.curSection - 1].transform;
                            Tower.floor[characterStats.curFloor - 1].sections[characterStats.curSection - 1].BattleEnd();
                            GameObject deadCharacter = characterManager[mapDatas[i].userId];
                            deadCharacter.GetComponent<RectTransform>().anchorMax = new Vector2(.5f, .5f);
                            deadCharacter.GetComponent<RectTransform>().anchorMin = new Vector2(.5f, .5f);
                            deadCharacter.GetComponent<RectTransform>().pivot = new Vector2(.5f, .5f);
                            deadCharacter.transform.SetParent(GameManager.instance.map.transform);
                            Tower.floor[characterStats.curFloor - 1].sections[characterStats.curSection - 1].NoPeople();
                            // The section info panel is refreshed only when it shows the floor and
                            // section named in the record.
                            if (GameManager.instance.sectionInfoPanel.section != null)
                            {
                                if (GameManager.instance.sectionInfoPanel.section.data.floor == mapDatas[i].floor &&
                                    GameManager.instance.sectionInfoPanel.section.data.section == mapDatas[i].section)
                                {
                                    GameManager.instance.ShowSectionInfo(GameManager.instance.sectionInfoPanel.section);
                                }
                            }
                            Rigidbody2D body = deadCharacter.AddComponent<Rigidbody2D>();
                            body.velocity = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(3f, 10f));
                            body.angularVelocity = 500;
                            DestroyByTime destroy = deadCharacter.AddComponent<DestroyByTime>();
                            destroy.time = 3;
                            // Removing the entry at once means a later startGame or change record
                            // for this user spawns a new character.
                            characterManager.Remove(mapDatas[i].userId);
                            if (GameManager.userId == mapDatas[i].userId)
                            {
                                // If the local player's battle stats still show them alive, the
                                // clear-by-others path runs.
                                if (BattleManager.instance.playerST != null)
                                {
                                    if (BattleManager.instance.playerST.condition != Stats.Condition.Die)
                                    {
                                        GameManager.instance.MapClearButOtherusers();
                                    }
                                }
                                SqlManager.Instance.GainGoldRequest(0);

                                // Returns the AudioListener to the map so the scene keeps a
                                // listener after the character is destroyed.
                                if (deadCharacter.GetComponent<AudioListener>() != null)
                                {
                                    Destroy(deadCharacter.GetComponent<AudioListener>());
                                }

                                if (GameManager.instance.map.gameObject.GetComponent<AudioListener>() == null)
                                {
                                    GameManager.instance.map.gameObject.AddComponent<AudioListener>();
                                }
                            }
                        }
                    }

                    // Plays the attack effect from the user's character to the section if the user
                    // is on the map, otherwise from the section to itself.
                    if (mapDatas[i].style == "eventStart")
                    {
                        if (characterManager.ContainsKey(mapDatas[i].userId))
                        {
                            GameManager.instance.Map(characterManager[mapDatas[i].userId].transform, Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].transform, GameManager.instance.attackEffect, mapDatas[i]);
                        }
                        else
                        {
                            GameManager.instance.Map(Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].transform, Tower.floor[mapDatas[i].floor - 1].sections[mapDatas[i].section - 1].transform, GameManager.instance.attackEffect, mapDatas[i]);
                        }
                    }

                    if (mapDatas[i].style == "goldChange")
                    {
                        if (mapDatas[i].userId == GameManager.userId)
                        {
                            // For the local player only, the record's time field is logged;
                            // nothing else changes.
                            Debug.LogWarning(mapDatas[i].time);
                        }
                    }
                }
            }
        }
    }
}
