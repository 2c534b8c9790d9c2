/*
 * Keeps item data lists for four collections (storage, battle bag, local and battle result) and
 * mirrors each into an array of InventoryBag slots by instantiating item prefabs. The Open methods
 * fill slots in order from a data list, the Init and Delete methods destroy slot objects, and the
 * move methods hand selected items to GameManager. After a battle, InitResultInventory gathers the
 * local items plus the equipped orb and characters and shows them, then either wipes them or
 * copies them back to the local list. The check buttons play short confirm animations before
 * requesting a battle or waiting for the DB and Socket flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so scripts that read it during their own Awake see null.
    /// </summary>
    public static InventoryManager instance = null;
    public enum InventoryType
    {
        NORMAL, // 보관함
        BATTLE, // 가방
        LOCAL, //  장비 보유량
    }

    /// <summary>
    /// Storage list. Each entry's item field indexes ItemManager.itemList to choose the prefab.
    /// </summary>
    public List<ItemData> inventory = new List<ItemData>();
    public InventoryBag[] inventorySpace;
    public Transform bagLocation;

    public List<ItemData> battleInventory = new List<ItemData>();
    public InventoryBag[] battleInventorySpace;
    /// <summary>
    /// Filled and emptied by InventoryBag clicks in edit mode. Both lists are cleared after each
    /// transfer and when editing closes.
    /// </summary>
    public List<Item> clickedItem = new List<Item>();
    public List<Item> clickedBattleItem = new List<Item>();


    /// <summary>
    /// Shown in localInventorySpace. Several methods overwrite it wholesale: from the battle list,
    /// from the slots, or from the result list.
    /// </summary>
    public List<ItemData> localInventory = new List<ItemData>();
    public InventoryBag[] localInventorySpace;

    /// <summary>
    /// Rebuilt on each InitResultInventory, and cut down to the kept items by AdResultInventory.
    /// </summary>
    public List<ItemData> resultInventory = new List<ItemData>();
    public InventoryBag[] resultInventorySpace;


    public Button upButton;
    public Button downButton;
    public Button checkButton;
    public Image checkConfirm;
    public Button checkStartButton;
    public Image checkStartConfim;
    public Button closeLocal;
    public Button closeServer;

    /// <summary>
    /// CheckTransitionOk finishes only once both flags are true. This class only resets them to
    /// false, in CloseEquipmentWhenBattleEnd.
    /// </summary>
    public bool DB;
    public bool Socket;

    /// <summary>
    /// Handles to running coroutines, kept so CloseEquipmentWhenBattleEnd can stop them.
    /// </summary>
    IEnumerator waitNext;
    IEnumerator checkAnim;
    /// <summary>
    /// Marker objects spawned over discarded result slots. They are destroyed at the next
    /// InitResultInventory.
    /// </summary>
    public List<GameObject> closePrefabList = new List<GameObject>();
    public GameObject closePrefab;
    public bool editInventory = false;

    public InventoryInformation information;

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// 가방 열기, 가방 가져오기
    /// </summary>
    /// 
    public void OpenInventory()
    {
        // Places each data entry in the next empty slot, skips slots that already hold an object,
        // and drops entries once j reaches the end of the array. Example: with 5 slots, slot 1
        // already filled and three entries, the entries go to slots 0, 2 and 3. Slots are not
        // cleared first, so without InitInventory a second call places every entry again in the
        // remaining empty slots.
        int j = 0;
        foreach (ItemData i in inventory)
        {
            while (j < inventorySpace.Length && inventorySpace[j].obj != null)
            {
                if (j < inventorySpace.Length)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }

            if (inventorySpace.Length > j && inventorySpace[j].obj == null)
            {
                inventorySpace[j].obj = Instantiate(ItemManager.itemList[i.item], Vector2.zero, Quaternion.identity, inventorySpace[j].transform);
                inventorySpace[j].NoRayCast();
                RectTransform rt = inventorySpace[j].obj.GetComponent<RectTransform>();
                rt.anchoredPosition = Vector2.zero;
            }

        }
    }


    /// <summary>
    /// Destroys every slot's object and clears obj, so the next OpenInventory fills from slot 0.
    /// The storage list itself is untouched.
    /// </summary>
    public void InitInventory()
    {
        for (int i = 0; i < inventorySpace.Length; i++)
        {
            if (inventorySpace[i].obj != null)
            {
                Destroy(inventorySpace[i].obj);
                inventorySpace[i].obj = null;
            }
        }
    }

    /// <summary>
    /// StartBattle()에서 로컬배틀인벤토리 가져옴
    /// battleInventory & battleInventorySpace
    /// </summary>
    public void OpenBattleInventory()
    {
        // Uses the same slot-filling walk as OpenInventory on the battle bag, then copies the
        // battle list into localInventory.
        int j = 0;
        foreach (ItemData i in battleInventory)
        {
            while (j < battleInventorySpace.Length && battleInventorySpace[j].obj != null)
            {
                if (j < battleInventorySpace.Length)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }

            if (battleInventorySpace.Length > j && battleInventorySpace[j].obj == null)
            {
                battleInventorySpace[j].obj = Instantiate(ItemManager.itemList[i.item], Vector2.zero, Quaternion.identity, battleInventorySpace[j].transform);
                battleInventorySpace[j].NoRayCast();
                RectTransform rt = battleInventorySpace[j].obj.GetComponent<RectTransform>();
                rt.anchoredPosition = Vector2.zero;
            }
        }

        InitLocalInventory();
    }


    public void InitBattleInventory()
    {
        for (int i = 0; i < battleInventorySpace.Length; i++)
        {
            if (battleInventorySpace[i].obj != null)
            {
                Destroy(battleInventorySpace[i].obj);
                battleInventorySpace[i].obj = null;
            }
        }
    }

    /// <summary>
    /// 인벤토리에서 아이템 사용 시 
    /// </summary>
    /// <param name="item"></param>
    /// <param name="bag"></param>
    public void UseItem(Item item, InventoryBag bag)
    {
        GameManager.instance.UseItem(item, bag);
    }



    /// <summary>
    /// 구매 혹은 결과로 아이템 제공 시 가방 & 아이템 인벤 개수 파악 & 집어넣기
    /// </summary>
    /// <param name="item"></param>
    /// <param name="type"></param>
    public void GetItem(ItemData item, InventoryType type = InventoryType.NORMAL)
    {
        // Other types are ignored. No slot is refreshed here, so the item appears only after a
        // later Open call.
        if (type == InventoryType.NORMAL)
        {
            inventory.Add(item);
        }
        else if (type == InventoryType.BATTLE)
        {
            battleInventory.Add(item);
        }
    }

    /// <summary>
    /// 가방에서 배틀가방으로 옮기기 위해
    /// </summary>
    public void InvenToBattle()
    {
        // The selection is copied to an array before Clear, so GameManager still receives the
        // items even though the list is emptied right after. InitBox then removes every highlight.
        GameManager.instance.InvenToBattle(clickedItem.ToArray());
        clickedItem.Clear();
        InitBox();
    }

    /// <summary>
    /// 배틀가방에서 가방으로 옮기기 위해
    /// </summary>
    public void BattleToInven()
    {
        GameManager.instance.BattleToInven(clickedBattleItem.ToArray());
        clickedBattleItem.Clear();
        InitBox();
    }

    /// <summary>
    /// 로컬에서 로컬배틀인벤토리로 옮김
    /// </summary>
    public void LocalToBattle()
    {
        // Collects the Item components from every filled local slot in slot order. GameManager is
        // called only when at least one item exists.
        List<Item> items = new List<Item>();
        for (int i = 0; i < localInventorySpace.Length; i++)
        {
            if (localInventorySpace[i].obj != null)
            {
                items.Add(localInventorySpace[i].obj.GetComponent<Item>());
            }
        }
        if (items.Count > 0)
        {
            GameManager.instance.LocaltoBattle(items.ToArray());
        }
    }

    /// <summary>
    /// 장비변경 종료 시 체크한 게 있으면 다 초기화 시킴
    /// </summary>
    public void CloseEdit()
    {
        clickedBattleItem.Clear();
        clickedItem.Clear();
        InitBox();
    }

    /// <summary>
    /// UI 인벤푸 옮길 때 체크된 box 초기화
    /// </summary>
    public void InitBox()
    {
        // Resets selection flags and hides highlights on storage and battle slots only; local and
        // result slots are not touched. Alpha zero makes the colour invisible whatever its green
        // value.
        for (int i = 0; i < inventorySpace.Length; i++)
        {
            inventorySpace[i].clicked = false;
            inventorySpace[i].clickImg.color = new Color(0, 0.5f, 0, 0);
        }

        for (int i = 0; i < battleInventorySpace.Length; i++)
        {
            battleInventorySpace[i].clicked = false;
            battleInventorySpace[i].clickImg.color = new Color(0, 0.5f, 0, 0);
        }
    }


    /// <summary>
    /// 아이템이 다 팔리면 빈 공간 생기면 좋지만 헷깔릴 수도 있음..
    /// </summary>
    /// <param name="item"></param>
    /// <param name="bag"></param>
    public void DeleteItem(Item item, InventoryBag bag)
    {
        // Only LOCAL slots are handled. The matching slot's object is destroyed, and RefreshLocal
        // rebuilds the list from what remains, packing survivors toward the front. Example: with
        // items in slots 0, 1 and 2, deleting slot 1 leaves the list as [item0, item2], redrawn in
        // slots 0 and 1.
        if (bag.type == InventoryBag.BagType.LOCAL)
        {
            for (int i = 0; i < localInventorySpace.Length; i++)
            {
                if (localInventorySpace[i] == bag)
                {
                    Destroy(localInventorySpace[i].obj);
                    localInventorySpace[i].obj = null;
                }
            }
            RefreshLocal();
        }
    }

    /// <summary>
    /// 로컬배틀 인벤토리 ㄱㄱ
    /// 배틀 들어가서 배틀 그리고 끝나서 결과 창 나오고 다시 로컬로 갈 시 호출됨
    /// (배틀 내 결과 창은 로컬배틀인벤, 다시 들어올 시 로컬배틀OpenLocalInventory)
    /// </summary>
    public void InitLocalInventory()
    {
        // Replaces the local list's contents with the battle list's entries, without touching any
        // slot.
        localInventory.Clear();
        foreach (ItemData i in battleInventory)
        {
            localInventory.Add(i);
        }
    }

    /// <summary>
    /// 결과창에서 새로운 장비 가방에 넣을 때 정리할 때도 호출
    /// </summary>
    public void DeleteLocalInventory()
    {
        // Unlike OpenLocalInventory, this leaves the list empty as well as the slots.
        for (int i = 0; i < localInventorySpace.Length; i++)
        {
            if (localInventorySpace[i].obj != null)
            {
                Destroy(localInventorySpace[i].obj);
                localInventorySpace[i].obj = null;
            }
        }
        localInventory.Clear();
    }


    /// <summary>
    /// 로컬배틀인벤토리나 지우는기능 후 확인용으로 로컬배틀리스트를 정리
    /// </summary>
    public void RefreshLocal()
    {
        // Rebuilds localInventory from the slot objects in slot order, making the slots the source
        // of truth, then redraws every slot.
        localInventory.Clear();
        for (int i = 0; i < localInventorySpace.Length; i++)
        {
            if (localInventorySpace[i].obj != null)
            {
                Debug.Log(i + " : " + localInventorySpace[i].obj.GetComponent<Item>().data.item);
                localInventory.Add(localInventorySpace[i].obj.GetComponent<Item>().data);
            }

        }
        OpenLocalInventory();
    }

    /// <summary>
    /// 게임 매니저의 결과창 배틀로 아이템 획득시 사용함
    /// 현재 OpenLocalInventory()의 병목으로 성능 좋지 않음
    /// </summary>
    /// <param name="item"></param>
    public void GetItemInLocal(Item item)
    {
        // Adds the item only if some local slot is empty at that moment; otherwise the item is not
        // added. OpenLocalInventory then redraws every local slot from scratch.
        bool hasSpace = false;
        for (int i = 0; i < instance.localInventorySpace.Length; i++)
        {
            if (instance.localInventorySpace[i].obj == null)
            {
                hasSpace = true;
                break;
            }
        }

        if (hasSpace)
        {
            localInventory.Add(item.data);
            OpenLocalInventory();
        }
    }

    /// <summary>
    /// localInventorySpace에 localInventory를 추가함
    /// </summary>
    public void OpenLocalInventory()
    {
        // Destroys all local slot objects first, so this can be called repeatedly without stacking
        // copies. After the clear, the while loop never advances and entry k lands in slot k.
        // Entries beyond the slot count stay in the list but are not shown.
        for (int i = 0; i < localInventorySpace.Length; i++)
        {
            if (localInventorySpace[i].obj != null)
            {
                Destroy(localInventorySpace[i].obj);
                localInventorySpace[i].obj = null;
            }
        }

        int j = 0;

        foreach (ItemData i in localInventory)
        {
            while (j < localInventorySpace.Length && localInventorySpace[j].obj != null)
            {
                if (j < localInventorySpace.Length)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }

            if (localInventorySpace.Length > j && localInventorySpace[j].obj == null)
            {
                localInventorySpace[j].obj = Instantiate(ItemManager.itemList[i.item], Vector2.zero, Quaternion.identity, localInventorySpace[j].transform);
                localInventorySpace[j].NoRayCast();
                RectTransform rt = localInventorySpace[j].obj.GetComponent<RectTransform>();
                rt.anchoredPosition = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// 배틀 결과 창에서 장비 정보를 가져옴
    /// 배틀창에서 결과창 열면 로컬에서(localInventorySpace) 오브젝트 정보 가져옴..
    /// </summary>
    public void InitResultInventory()
    {
        foreach (GameObject i in closePrefabList)
        {
            Destroy(i);
        }
        closePrefabList.Clear();
        resultInventory.Clear();
        foreach (ItemData i in localInventory)
        {
            resultInventory.Add(i);
        }
        // NONE marks an empty orb or character entry. Only a real equipped orb and non-empty
        // character entries join the result, after the local items.
        if (GameManager.instance.equipmentManager.localOrb.item != Item.ItemType.NONE)
        {
            resultInventory.Add(GameManager.instance.equipmentManager.localOrb);
        }
        List<ItemData> list = GameManager.instance.equipmentManager.localCharacterList;
        foreach (ItemData i in list)
        {
            if (i.item != Item.ItemType.NONE)
            {
                resultInventory.Add(i);
            }
        }

        OpenResultInventory();
    }


    /// <summary>
    /// 생성된 빈 장비 상자에 결과 장비상자들을 하나하나 가져와서
    /// 생성된 divItem의 anichoredPosition을 0, 0으로 이동
    /// </summary>
    public void OpenResultInventory()
    {
        // Clears and refills the result slots with the same walk used for the local slots.
        for (int i = 0; i < resultInventorySpace.Length; i++)
        {
            if (resultInventorySpace[i].obj != null)
            {
                Destroy(resultInventorySpace[i].obj);
                resultInventorySpace[i].obj = null;
            }
        }

        int j = 0;
        foreach (ItemData i in resultInventory)
        {
            while (j < resultInventorySpace.Length && resultInventorySpace[j].obj != null)
            {
                if (j < resultInventorySpace.Length)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }

            if (resultInventorySpace.Length > j && resultInventorySpace[j].obj == null)
            {
                resultInventorySpace[j].obj = Instantiate(ItemManager.itemList[i.item], Vector2.zero, Quaternion.identity, resultInventorySpace[j].transform);
                // The rotation is set after parenting, so it is a world rotation of 90 degrees
                // about z.
                resultInventorySpace[j].obj.transform.rotation = Quaternion.Euler(0, 0, 90);
                resultInventorySpace[j].NoRayCast();
                RectTransform rt = resultInventorySpace[j].obj.GetComponent<RectTransform>();
                rt.anchoredPosition = Vector2.zero;
            }
        }

        // If the battle result says dead, the local slots and list are emptied; otherwise the
        // shown result list becomes the new local list. Either way, the result slots keep their
        // objects.
        if (GameManager.instance.battleResult.isDead)
        {
            Debug.LogWarning("Ha");
            DeleteLocalInventory();
        }
        else
        {
            ResultToLocal();
        }
    }


    /// <summary>
    /// 50% 가량 결과창 내 장비들을 소멸시키기 위해 
    /// 범용으로 사용가능
    /// </summary>
    public void AdResultInventory()
    {
        // Keeps half the results, rounded down, chosen at random. For example, 5 results keep 2,
        // and 0 or 1 results keep none. Random slot indices range from 0 to Count-1 and are
        // redrawn until an unchosen item comes up, which requires the first Count slots to hold
        // objects, as OpenResultInventory leaves them.
        int percentage = (int)(resultInventory.Count * 0.5f);
        List<Item> spareItem = new List<Item>();
        for (int i = 0; i < percentage; i++)
        {
            int j = Random.Range(0, resultInventory.Count);
            Item rdmItem = resultInventorySpace[j].obj.GetComponent<Item>();
            while (spareItem.Contains(rdmItem))
            {
                j = Random.Range(0, resultInventory.Count);
                rdmItem = resultInventorySpace[j].obj.GetComponent<Item>();
            }
            spareItem.Add(rdmItem);
        }

        // The list is rebuilt from the slots. Kept items return to resultInventory in slot order.
        // Every other filled slot gets a close marker whose animation starts after 0.1 s times the
        // slot index, so slot 3 waits 0.3 s.
        resultInventory.Clear();

        for (int i = 0; i < resultInventorySpace.Length; i++)
        {
            if (resultInventorySpace[i].obj != null)
            {
                if (!spareItem.Contains(resultInventorySpace[i].obj.GetComponent<Item>()))
                {
                    GameObject divClose = Instantiate(closePrefab, resultInventorySpace[i].transform);
                    closePrefabList.Add(divClose);
                    StartCoroutine(CloseAnimation(divClose.transform, 0.1f * i));
                }
                else
                {
                    resultInventory.Add(resultInventorySpace[i].obj.GetComponent<Item>().data);
                }
            }
        }
        ResultToLocal();
    }

    /// <summary>
    /// 일단 결과창에 표시된(resultInventory) 장비들을 로컬에 옮김
    /// </summary>
    public void ResultToLocal()
    {
        // Copies entries into the local list rather than sharing the list object, so later clears
        // of either list do not affect the other.
        localInventory.Clear();
        foreach (ItemData i in resultInventory)
        {
            localInventory.Add(i);
        }

        OpenLocalInventory();
    }

    /// <summary>
    /// Waits, then over 0.2 s shrinks the marker from scale 1.5 to 1 while fading its background to
    /// 0.8-alpha black and its icon to opaque white. Lerp clamps its factor, so the final frame
    /// lands exactly on the targets even when els passes time.
    /// </summary>
    IEnumerator CloseAnimation(Transform tr, float wait)
    {
        yield return new WaitForSeconds(wait);

        float els = 0;
        float time = 0.2f;
        Image bg = tr.GetComponent<Image>();
        // The icon is the marker's child; GetComponentInChildren would find bg on tr itself.
        Image x = tr.GetChild(0).GetComponent<Image>();
        while (els < time)
        {
            els += Time.deltaTime;
            tr.localScale = Vector3.Lerp(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(1f, 1f, 1f), els / time);
            bg.color = new Color(0, 0, 0, Mathf.Lerp(0f, 0.8f, els / time));
            x.color = new Color(1, 1, 1, Mathf.Lerp(0f, 1f, els / time));
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Prepares the pre-battle confirm: it shows the start-check button, hides the local close
    /// button and both confirm stamps, and re-enables the button.
    /// </summary>
    public void CheckEquipmentWhenBattleStart()
    {
        checkStartButton.gameObject.SetActive(true);
        closeLocal.gameObject.SetActive(false);
        checkStartConfim.gameObject.SetActive(false);
        checkConfirm.gameObject.SetActive(false);
        checkStartButton.interactable = true;
    }

    public void CheckStart()
    {
        // Disabling the button blocks a second press while the animation runs.
        checkStartButton.interactable = false;
        checkAnim = CheckCoroutine(checkStartButton, checkStartConfim, true);
        StartCoroutine(checkAnim);
    }

    public void CheckEquipmentWhenBattleEnd()
    {
        checkButton.gameObject.SetActive(true);
        closeLocal.gameObject.SetActive(false);
        checkStartConfim.gameObject.SetActive(false);
        checkConfirm.gameObject.SetActive(false);
        checkButton.interactable = true;
    }

    /// <summary>
    /// Stops any running check coroutines so neither one finishes after the panel closes. It then
    /// restores the local close button, resets both flags and asks GameManager to close the local
    /// inventory.
    /// </summary>
    public void CloseEquipmentWhenBattleEnd()
    {
        if (waitNext != null)
        {
            StopCoroutine(waitNext);
            waitNext = null;
        }

        if (checkAnim != null)
        {
            StopCoroutine(checkAnim);
            checkAnim = null;
        }
        checkButton.gameObject.SetActive(false);
        checkStartButton.gameObject.SetActive(false);
        closeLocal.gameObject.SetActive(true);
        DB = false;
        Socket = false;
        GameManager.instance.CloseLocalInventory();
    }



    public void Check()
    {
        checkButton.interactable = false;
        checkAnim = CheckCoroutine(checkButton, checkConfirm, false);
        StartCoroutine(checkAnim);
    }

    /// <summary>
    /// Fades the stamp in over 0.5 s, then plays Pen1. The scale lerps from its current value each
    /// frame, so it approaches 1 faster than linearly. For the start check, it waits 1 s, requests
    /// a battle and closes the panel. Otherwise, it launches CheckTransitionOk as its own
    /// coroutine.
    /// </summary>
    IEnumerator CheckCoroutine(Button _checkButton, Image _checkConfirm, bool start)
    {
        float els = 0;
        float time = 0.5f;
        _checkConfirm.gameObject.SetActive(true);
        _checkConfirm.color = new Color(1, 1, 1, 0);
        _checkConfirm.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        while (els < time)
        {
            els += Time.deltaTime;

            _checkConfirm.transform.localScale = Vector3.Lerp(_checkConfirm.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
            _checkConfirm.color = new Color(1, 1, 1, Mathf.Lerp(0f, 1f, els / time));
            yield return null;
        }

        // Requires MapAudio.instance to be set and Pen1 to be registered in soundDic.
        MapAudio.instance.StartUISound(MapAudio.soundDic[MapAudio.Sound.Pen1]);

        if (!start)
        {
            waitNext = CheckTransitionOk();
            StartCoroutine(waitNext);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            GameManager.instance.BattleRequest();
            CloseEquipmentWhenBattleEnd();
        }
        yield return null;
    }

    /// <summary>
    /// Triggers the next step through GameManager: BattleNext while DB is still false, otherwise
    /// the stored battleNextFunction. It then polls each frame for up to 10 s for both DB and
    /// Socket. On timeout it shows the check button again so the player can retry; once both flags
    /// are true it closes the panel.
    /// </summary>
    IEnumerator CheckTransitionOk()
    {
        if (DB == false)
        {
            GameManager.instance.BattleNext();
        }
        else
        {
            GameManager.instance.battleNextFunction.Invoke();
        }
        float els = 0;
        float time = 10f;
        while (!DB || !Socket)
        {
            els += Time.deltaTime;
            if (els > time)
            {
                CheckEquipmentWhenBattleEnd();
                break;
            }
            yield return null;
        }
        if (DB && Socket)
        {
            CloseEquipmentWhenBattleEnd();
            yield return null;
        }
    }
}
