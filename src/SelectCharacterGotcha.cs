/*
 * Runs the hire screen: arrows step through the pay options, Hire sends the chosen price as a
 * payment request, and HireGotchaStart rolls how many character papers to make and the rarity of
 * each, then plays an envelope animation that deals them out. Each paper hangs by a SpringJoint2D
 * from an anchor taken from a pool of ten built in Start. PaperInit rebuilds these links and the
 * arrow buttons whenever the list or the focused index changes. Stamping a paper stores its
 * character and prefab in static fields and opens the battle inventory. DropPaper and DeleteAll
 * remove papers and, once none remain, unlock the hire and close buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectCharacterGotcha : MonoBehaviour
{
    [HideInInspector] public Image img;
    [HideInInspector] public Text desc;
    [HideInInspector] public Text payName;
    /// <summary>
    /// Gold price of the pay option shown, copied by Select and sent by Hire.
    /// </summary>
    [HideInInspector] public int amount;
    [HideInInspector] public GameObject hireButton;
    [HideInInspector] public Button closeButton;
    /// <summary>
    /// Key into CharacterManager.payList that HireGotchaStart rolls from; set by Select.
    /// </summary>
    [HideInInspector] public CharacterManager.PayType selectedPay;
    /// <summary>
    /// Static, so other code can read the stamped choice; StampOn sets this and selectCharacter.
    /// </summary>
    [HideInInspector] public static GameObject characterPrefab;
    [HideInInspector] public static StatData.Character selectCharacter;

    [Header("Setting")]
    public int selectPayIndex;
    /// <summary>
    /// Paper in focus; the paper arrows move it within the list and PaperInit pushes later papers
    /// aside.
    /// </summary>
    public int selectCharacterIndex;
    public GameObject Bottom;
    public GameObject paper;
    public Transform poolTransform;
    public Transform paperPool;
    public Transform envelope;
    public Transform envelopeTop;
    public Button paperLeft;
    public Button paperRight;
    /// <summary>
    /// True only from the end of EnvelopeOpen until a stamp or DeleteAll; while false, GetPaper
    /// does no layout and PaperInit moves no paper aside.
    /// </summary>
    public static bool envelopeOpen;

    /// <summary>
    /// Anchors for the papers, one per list position; Start fills ten, so PaperInit can lay out
    /// only as many papers as there are anchors.
    /// </summary>
    public GameObject[] bottomPool = new GameObject[10];

    [Header("Pool")]
    public List<SelectCharacter> paperList = new List<SelectCharacter>();

    /// <summary>
    /// Parks each anchor back in the pool before its paper is destroyed, so the pool keeps all ten;
    /// selectCharacterIndex is left unchanged.
    /// </summary>
    public void DeleteAll()
    {
        for (int i = 0; i < paperList.Count; i++)
        {
            paperList[i].bottom.transform.SetParent(poolTransform);
            paperList[i].bottom.SetActive(false);
            Destroy(paperList[i].gameObject);
        }
        paperList.Clear();
        envelopeOpen = false;
        // With the list empty this only plays the paper sound and hides both paper arrows.
        PaperInit();
        // Undoes the lock that Hire puts on these buttons.
        hireButton.GetComponent<Button>().interactable = true;
        closeButton.interactable = true;
    }

    #region POOL
    public void GetPaper(SelectCharacter paper)
    {
        paperList.Add(paper);
        // A paper added while the envelope is still closed is laid out later by EnvelopeOpen.
        if (envelopeOpen)
        {
            PaperInit();
        }
    }

    public void DropPaper(int index)
    {
        paperList[index].bottom.transform.SetParent(poolTransform);
        paperList[index].bottom.SetActive(false);
        Destroy(paperList[index].gameObject);
        paperList.RemoveAt(index);
        // Keeps the focus inside the list: with three papers and the third in focus, dropping it
        // leaves two and moves the focus to index 1.
        if (paperList.Count <= selectCharacterIndex && paperList.Count != 0)
        {
            selectCharacterIndex = paperList.Count - 1;
        }
        if (paperList.Count == 0)
        {
            DeleteAll();
        }
        else
        {
            PaperInit();
        }
    }

    /// <summary>
    /// Relinks every paper to the anchor of its position: the paper's old anchor is parked first,
    /// then bottomPool[i] is activated under paperPool at the origin and its spring tied to the
    /// paper's Rigidbody2D at zero distance, pulling the paper onto it.
    /// </summary>
    public void PaperInit()
    {
        MapAudio.instance.StartUISound(MapAudio.instance.paperSound);
        for (int i = 0; i < paperList.Count; i++)
        {
            // Renumbering here makes indexes match list positions again after a drop.
            paperList[i].index = i;
            if (paperList[i].bottom != null)
            {
                paperList[i].bottom.transform.SetParent(poolTransform);
                paperList[i].bottom.SetActive(false);
            }
            paperList[i].characterDesc.SizeFilter();

            GameObject b = bottomPool[i];
            b.SetActive(true);
            b.transform.SetParent(paperPool);
            b.name = "anchor" + i;
            b.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

            SpringJoint2D s = b.GetComponent<SpringJoint2D>();
            s.connectedBody = paperList[i].GetComponent<Rigidbody2D>();
            s.autoConfigureDistance = false;
            s.distance = 0;
            s.dampingRatio = 1;
            s.frequency = 0;

            paperList[i].bottom = b;
            // With the envelope open, papers after the focused one get their anchors moved to x =
            // 500; with three papers and index 1 in focus, only paper 2 moves, papers 0 and 1 stay
            // at 0.
            if (paperList[i].index > selectCharacterIndex && envelopeOpen)
            {
                paperList[i].bottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(500, paperList[i].bottom.GetComponent<RectTransform>().anchoredPosition.y);
            }
        }
        if (paperList.Count > 0)
        {
            paperRight.gameObject.SetActive(true);
            paperLeft.gameObject.SetActive(true);
            // Right works only if a paper follows the focus, left only if one precedes it; with
            // two papers and index 1, right is off and left is on.
            if (paperList.Count > selectCharacterIndex + 1)
            {
                paperRight.interactable = true;
            }
            else
            {
                paperRight.interactable = false;
            }
            if (0 <= selectCharacterIndex - 1)
            {
                paperLeft.interactable = true;
            }
            else
            {
                paperLeft.interactable = false;
            }
        }
        else
        {
            paperRight.gameObject.SetActive(false);
            paperLeft.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both paper arrows stop at the ends of the list and relayout only when the focus actually
    /// moves.
    /// </summary>
    public void PaperLeft()
    {
        if (0 <= selectCharacterIndex - 1)
        {
            selectCharacterIndex--;
            PaperInit();
        }
    }
    public void PaperRight()
    {
        if (paperList.Count > selectCharacterIndex + 1)
        {
            selectCharacterIndex++;
            PaperInit();
        }
    }
    #endregion
    public void PaperSelect(SelectCharacter selectPaper)
    {
        StartCoroutine(StampOn(selectPaper));
    }

    /// <summary>
    /// Builds the ten anchors inactive under poolTransform, then shows the pay option at
    /// selectPayIndex.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < 10; i++)
        {
            bottomPool[i] = Instantiate(Bottom, Vector3.zero, Quaternion.identity, poolTransform);
            bottomPool[i].SetActive(false);
        }
        Select();
    }

    /// <summary>
    /// Stops at the last pay option; Left stops at index 0.
    /// </summary>
    public void Right()
    {
        if (CharacterManager.instance.payStatus.Length > selectPayIndex + 1)
        {
            selectPayIndex++;
            Select();
        }
    }

    public void Left()
    {
        if (0 <= selectPayIndex - 1)
        {
            selectPayIndex--;
            Select();
        }
    }

    /// <summary>
    /// Copies the option's image, price and text to the UI, and its amount and type for Hire and
    /// HireGotchaStart.
    /// </summary>
    public void Select()
    {
        img.sprite = CharacterManager.instance.payStatus[selectPayIndex].img;
        payName.text = CharacterManager.instance.payStatus[selectPayIndex].amount + " G";
        desc.text = CharacterManager.instance.payStatus[selectPayIndex].desc;
        amount = CharacterManager.instance.payStatus[selectPayIndex].amount;
        selectedPay = CharacterManager.instance.payStatus[selectPayIndex].type;
    }

    /// <summary>
    /// Locks the paper's buttons and the arrows, then over one second shrinks the stamp from 1.5 to
    /// 1 and fades it in; Lerp starts from the current scale each frame, so the scale nears 1 early
    /// and reaches it once els passes time.
    /// </summary>
    IEnumerator StampOn(SelectCharacter selectPaper)
    {
        selectPaper.selectButton.interactable = false;
        selectPaper.closeButton.interactable = false;
        paperLeft.interactable = false;
        paperRight.interactable = false;
        float time = 1f;
        float els = 0;
        selectPaper.stamp.gameObject.SetActive(true);
        selectPaper.stamp.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        selectPaper.stamp.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        bool sound = false;
        while (els < time)
        {
            els += Time.deltaTime;
            selectPaper.stamp.localScale = Vector3.Lerp(selectPaper.stamp.localScale, new Vector3(1f, 1f, 1f), els / time);
            selectPaper.stamp.GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Lerp(0, 1, els / time));
            // The flag makes the stamp sound and panel shake fire once, on the first frame past
            // half a second.
            if (els > 0.5f && !sound)
            {
                MapAudio.instance.StartUISound(MapAudio.instance.stampSound);
                GameManager.instance.ShakeUIPanel(GameManager.instance.uiPanel);
                sound = true;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        envelopeOpen = false;
        // The stamped paper's character and prefab go to the static fields, then the battle
        // inventory opens and the go button shows.
        selectCharacter = selectPaper.thisStatus.character;
        characterPrefab = selectPaper.thisStatus.playerPrefab;
        GameManager.instance.OpenEditBattleInventory();
        GameManager.instance.goButton.gameObject.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Slides the envelope in, opens the flap, moves the papers out and slides the envelope away,
    /// then marks it open and lays papers out with the side offset.
    /// </summary>
    IEnumerator EnvelopeOpen()
    {
        float time = 1f;
        float els = 0;
        envelope.gameObject.SetActive(true);
        RectTransform envelopeRect = envelope.GetComponent<RectTransform>();
        // Starts one envelope height below its anchor.
        envelopeRect.anchoredPosition = new Vector2(0, -envelopeRect.GetComponent<RectTransform>().rect.height);
        // With a panel 1000 tall and an envelope 600 tall, target.y is 400 and the envelope moves
        // from -600 to -400 - 300 = -700.
        Vector2 target = new Vector2(0, GetComponent<RectTransform>().rect.height / 2 * 0.8f);
        MapAudio.instance.StartUISound(MapAudio.instance.envelopeSound);
        while (els < time)
        {
            els += Time.deltaTime;
            envelopeRect.anchoredPosition = Vector2.Lerp(envelopeRect.anchoredPosition, new Vector2(envelopeRect.anchoredPosition.x, -target.y - envelopeRect.rect.height / 2), els / time);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        time = 0.5f;
        els = 0;
        while (els < time)
        {
            els += Time.deltaTime;
            // The flap turns half a turn about x over half a second, then its z is set to 10.
            envelopeTop.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(-180, 0, 0), els / time);
            yield return null;
        }
        RectTransform topRect = envelopeTop.GetComponent<RectTransform>();
        topRect.anchoredPosition3D = new Vector3(topRect.anchoredPosition3D.x, topRect.anchoredPosition3D.y, 10);
        yield return new WaitForSeconds(0.5f);
        // envelopeOpen is still false here, so every anchor sits at the origin when the papers
        // move from the envelope to paperPool.
        PaperInit();
        for (int i = 0; i < paperList.Count; i++)
        {
            paperList[i].transform.SetParent(paperPool);
        }
        yield return new WaitForSeconds(0.5f);
        time = 0.5f;
        els = 0;
        while (els < time)
        {
            els += Time.deltaTime;
            envelopeRect.anchoredPosition = Vector2.Lerp(envelopeRect.anchoredPosition, new Vector2(envelopeRect.anchoredPosition.x, -envelopeRect.GetComponent<RectTransform>().rect.height), els / time);
            yield return null;
        }
        // els / time is at least 1 here and the target is the identity, so the flap is simply
        // reset, then its z goes back to -10.
        envelopeTop.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, 0, 0), els / time);
        topRect.anchoredPosition3D = new Vector3(topRect.anchoredPosition3D.x, topRect.anchoredPosition3D.y, -10);
        envelope.gameObject.SetActive(false);
        envelopeOpen = true;
        for (int i = 0; i < paperList.Count; i++)
        {
            // Removes the Canvas each paper got in HireGotchaStart, so the papers stop overriding
            // sorting.
            Destroy(paperList[i].GetComponent<Canvas>());
        }
        // Second layout, now with envelopeOpen set, which pushes papers after the focused one to x
        // = 500.
        PaperInit();
        if (GameManager.tutorial)
            Tutorial.instance.box.GetComponentInChildren<Button>().interactable = true;
        yield return null;
    }

    /// <summary>
    /// Rolls the paper count, then one rarity and one character per paper, from the weights of the
    /// selected pay option.
    /// </summary>
    public void HireGotchaStart()
    {
        var payStatus = CharacterManager.payList[selectedPay];
        var epicType = 0f;
        var numType = 0f;
        for (int i = 0; i < payStatus.typePercentages.Length; i++)
        {
            epicType += payStatus.typePercentages[i].percent;
        }
        for (int i = 0; i < payStatus.numPercantage.Length; i++)
        {
            numType += payStatus.numPercantage[i].percent;
        }

        // Weighted pick where each entry takes the top slice of what remains: weights 50, 30, 20
        // give a roll in 0..100; 60 picks the first (above 50), 40 the second (above 20), 10 the
        // third (above 0). A roll of exactly 0 matches none and leaves finalNum at 1.
        var randomNum = Random.Range(0, numType);
        int finalNum = 1;

        for (int i = 0; i < payStatus.numPercantage.Length; i++)
        {
            if (randomNum > numType - payStatus.numPercantage[i].percent)
            {
                finalNum = payStatus.numPercantage[i].number;
                break;
            }
            else
            {
                numType -= payStatus.numPercantage[i].percent;
            }
        }

        for (int i = 0; i < finalNum; i++)
        {
            List<CharacterManager.CharacterStatus> newList = new List<CharacterManager.CharacterStatus>();
            var percntage = epicType;
            randomNum = Random.Range(0, percntage);
            // Same pick for rarity; a roll matching no entry keeps Normal.
            var epic = CharacterManager.EpicType.Normal;
            for (int s = 0; s < payStatus.typePercentages.Length; s++)
            {
                if (randomNum > percntage - payStatus.typePercentages[s].percent)
                {
                    epic = payStatus.typePercentages[s].type;
                    break;
                }
                else
                {
                    percntage -= payStatus.typePercentages[s].percent;
                }
            }
            // If no character has the rolled rarity, a random EpicType is cast from an index below
            // the count of enum values and the search repeats.
            while (newList.Count == 0)
            {
                foreach (KeyValuePair<StatData.Character, CharacterManager.CharacterStatus> pair in CharacterManager.characterList)
                {
                    if (pair.Value.epic == epic)
                    {
                        newList.Add(pair.Value);
                    }
                }
                if (newList.Count == 0)
                {
                    var array = System.Enum.GetValues(typeof(CharacterManager.EpicType));
                    var random = Random.Range(0, array.Length);

                    epic = (CharacterManager.EpicType)random;
                }
            }

            GameObject madePaper = Instantiate(paper, paperPool);
            // Sorting order 3 draws the paper over other UI while it waits in the envelope;
            // EnvelopeOpen destroys this Canvas.
            Canvas cavnas = madePaper.AddComponent<Canvas>();
            cavnas.overrideSorting = true;
            cavnas.sortingOrder = 3;
            SelectCharacter select = madePaper.GetComponent<SelectCharacter>();
            select.WritePaper(newList[Random.Range(0, newList.Count)]);
            // Added while the envelope is still closed, so GetPaper does no layout yet; the paper
            // then waits in the envelope at z 5.
            GetPaper(madePaper.GetComponent<SelectCharacter>());
            madePaper.transform.SetParent(envelope);
            madePaper.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 5);
        }
        StartCoroutine(EnvelopeOpen());
        if (GameManager.tutorial)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Challenge_CharacterConfirmInformation);
        }
    }

    /// <summary>
    /// Shows an interstitial ad, sends the price as a payment request and locks hire and close
    /// until DeleteAll.
    /// </summary>
    public void Hire()
    {
        GoogleAdManager.instance.ShowInterstitialAd();
        SqlManager.Instance.PayHireRequest(amount);
        hireButton.GetComponent<Button>().interactable = false;
        closeButton.interactable = false;

        MapAudio.instance.StartUISound(MapAudio.instance.hireSound[Random.Range(0, MapAudio.instance.hireSound.Length)]);
    }
}
