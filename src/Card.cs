/*
 * A draggable battle card. Pressing it starts a pulsing outline, a hold-to-enlarge animation and
 * target aiming. Releasing without a drag, or ending a drag, puts it back on its spring joint
 * unless drop has been set. UseCardAnimation flies the card toward a Stats, a Section or the
 * background; UseCard then applies the effect by card type and removes the card from the deck, and
 * a hit effect and sound follow. The static dragObj holds the card currently pressed, and OnDrag
 * and SelectAnimation act on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class Card : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler {

    /// <summary>
    /// Shared by every card: set in ActiveCard and cleared in DeActiveCard.
    /// </summary>
    public static   GameObject dragObj = null;

    [Header("Effect")]
    public GameObject effect;
    [Space(10)]
    public int index;
    public GameObject bottom;

    public Image category;
    public Text cardName;
    public Text descreption;

    public Outline outline;

    //카드 종류에 따른 값.. 예를 들어 공격카드 = 얼마만큼 공격할거냐?
    public int value;

    public CardType type;

    public CardTarget targetType;


    [Header("Audio Clip")]
    public AudioClip[] clips;
    


    IEnumerator outLineAnimation = null;

    IEnumerator selectAnimation = null;

    /// <summary>
    /// downTime counts seconds held since the press, for SelectAnimation. dragStart records that a
    /// drag has reached above y = -3, and it decides whether pointer-up or drag-end returns the
    /// card.
    /// </summary>
    float downTime = 0;
    bool dragStart = false;

    /// <summary>
    /// When true, DeActiveCard only clears dragObj and leaves the card off its spring, so a dropped
    /// card is not pulled back to its slot.
    /// </summary>
    public bool drop = false;

    public enum CardType
    {
        //공격
        ATTACKCARD = 0,
        //양식
        EATTINGCARD = 1,
        //강탈
        STEALCARD = 2,
        //빙결
        FROZENCARD = 3,
        //화염
        FIRECARD = 4,
        //가드
        GUARDCARD = 5,
        //점액
        SLIMECARD = 6,
    }

//target 종류.. 몬스터, 플레이어, 둘 다, 바닥, 타워
public enum CardTarget
    {
        //몬스터
        Monster = 0,
        //플레이어
        Player = 1,
        //둘 다
        AllCharacter = 2,
        //바닥
        Ground = 3,
        //타워
        Tower = 4,
        //타워 한 인덱스
        TowerTarget = 5
    }

//에니메이션용 커브..
public AnimationCurve curve;

public Vector3 originalPos = new Vector3();

/// <summary>
/// Rewrites the name and description every frame, so the attack text follows the player's current
/// attValue. GUARDCARD has no case and keeps whatever text it already has.
/// </summary>
void Update()
    {
        switch(type)
        {
            case CardType.ATTACKCARD:
                cardName.text = "일격";
                descreption.text = "적을 " + GameManager.instance.playerStats.data.attValue + "만큼 공격합니다.";
                break;
            case CardType.EATTINGCARD:
                cardName.text = "양식";
                descreption.text ="\"메뉴는 너로 정했다.\"\n몬스터에게 메뉴 표식을 적용합니다.";   
                break;
            case CardType.STEALCARD:
                cardName.text = "나쁜짓";
                descreption.text = "해당 지역에 있는 유저의 피를 뺏어옵니다.";
                break;
            case CardType.FROZENCARD:
                cardName.text = "액체 질소";
                descreption.text = "적의 공격속도를 떨어뜨립니다.";
                break;
            case CardType.FIRECARD:
                cardName.text = "불내기";
                descreption.text = "현재 구간에 불을 지릅니다.";
                break;
            case CardType.SLIMECARD:
                cardName.text = "끈적한 액체";
                descreption.text = "굉장히 끈적한 액체다. 쓸모가 있을지도...";
                break;

        }

    }

    public void UseCardAnimation<T>(T target, bool backgroundAction = false)
    {
        StartCoroutine(CardAnimation(target, backgroundAction));

    }

    /// <summary>
    /// Sorts the target into a Stats (or subclass) or a Section. An effect runs only if one of
    /// these was found, but the card is removed from the deck in either case. Cards that work on
    /// both kinds pick their branch by which one is set.
    /// </summary>
    public void UseCard<T>(T target)
    {
        Stats caster = null;      //단일 대상 : 플레이어 | 몬스터 
        Section section = null;    //구간        : 구간 표시 




        if (target.GetType().IsSubclassOf(typeof(Stats)) == true || target.GetType().Equals(typeof(Stats)) == true)
        {
            caster = target as Stats;
        }
         //구간
        else if(target.GetType().Equals(typeof(Section)) == true)
        {
            section = target as Section;
        }

        //캐스터 + 섹션이 있으면 카드 발동
        if (caster != null || section != null)
        {

            switch (type)
            {

                case CardType.ATTACKCARD:
                    
                    BattleManager.instance.playerST.Deal(caster, BattleManager.instance.playerST.data.attValue);
                    
                    break;


                case CardType.EATTINGCARD:

                    caster.GetBuff(Buff.BuffType.EATTING, GameManager.instance.playerStats.data.characterName, 0, 0, 0);

                    break;

                case CardType.STEALCARD:

                    // A section target is sent with no amount and no user id. A character target
                    // resolves its section from curFloor and curSection, which are 1-based (hence
                    // the - 1), and sends the player's attValue and the character's userId.
                    if(section != null)
                        GameManager.instance.TowerEventStart(GameManager.eventType.STEAL, 
                        GameManager.EventDistrict.SECTIONRANDOMTARGET, GameManager.DB.NOTNEED, 
                        GameManager.EventSend.SendAttack, section, 0, null);
                    else if(caster != null)
                        GameManager.instance.TowerEventStart(GameManager.eventType.STEAL, GameManager.EventDistrict.TARGET, GameManager.DB.NOTNEED, GameManager.EventSend.SendAttack,
                            Tower.floor[caster.curFloor - 1].sections[caster.curSection - 1], (int)BattleManager.instance.playerST.data.attValue, caster.userId);

                    break;

                case CardType.FROZENCARD:

                    if(caster != null)
                        caster.GetBuff(Buff.BuffType.FROZEN, GameManager.instance.playerStats.data.characterName, 0, 0, 0);
                    else if(section != null)
                        GameManager.instance.TowerEventStart(GameManager.eventType.FROZEN, GameManager.EventDistrict.TARGETSECTION, GameManager.DB.NOTNEED, GameManager.EventSend.SendAttack, section, 0, null);

                    break;

                case CardType.FIRECARD:
             
                    if(caster != null)
                    {
                        caster.GetBuff(Buff.BuffType.FIRE, GameManager.instance.playerStats.data.characterName, 0, 0, 0);
                    }
                    else if(section !=null)
                    { 
                            GameManager.instance.TowerEventStart(GameManager.eventType.FIRE, GameManager.EventDistrict.TARGETSECTION, GameManager.DB.NOTNEED, GameManager.EventSend.SendAttack, section, 0, null);
                      
                    }

                    break;

                case CardType.SLIMECARD:

                    if (caster != null)
                        caster.GetBuff(Buff.BuffType.GLUE, GameManager.instance.playerStats.data.characterName, 0f, 0f, 0);

                    break;

            }
        }


        // Runs for every target, including targets that are neither Stats nor Section.
        BattleManager.instance.cardDeck.UseCard(index);

        // The tutorial advances only after the attack, frozen or steal card is used while tutorial
        // mode is on.
        if(type == CardType.ATTACKCARD && GameManager.tutorial == true)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_CardGood);
        }else if (type == CardType.FROZENCARD && GameManager.tutorial == true)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_NiceFrozen);
        }
        else if (type == CardType.STEALCARD && GameManager.tutorial == true)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_End);
        }
       


    }







    /// <summary>
    /// Detaching the joint stops the card being pulled back to its slot. Each coroutine starts only
    /// if it is not already running, so repeated presses do not stack them.
    /// </summary>
    public void ActiveCard()
    {
        dragObj = gameObject;

        //피벗묶었던거 해제..
        bottom.GetComponent<SpringJoint2D>().connectedBody = null;

        originalPos = dragObj.transform.position;

        if (outLineAnimation == null)
        {
            outLineAnimation = OutLineAnimation();
            StartCoroutine(outLineAnimation);
        }

        if (selectAnimation == null)
        {
            selectAnimation = SelectAnimation();
            StartCoroutine(selectAnimation);
        }

        BattleManager.instance.CardAim(targetType);
    }

    /// <summary>
    /// For a card that was not dropped, this stops both coroutines and zeroes the outline, closes
    /// aiming, and resets hold and drag state and scale. It also makes the joint a zero-length,
    /// critically damped spring with frequency 0, which Unity treats as fully stiff, and reattaches
    /// it. A dropped card keeps its pose and only releases dragObj.
    /// </summary>
    public void DeActiveCard()
    {
        if (drop == false)
        {
            if (outLineAnimation != null)
            {
                outline.effectDistance = new Vector2(0, 0);
                StopCoroutine(outLineAnimation);
                outLineAnimation = null;
            }
            if (selectAnimation != null)
            {
                StopCoroutine(selectAnimation);
                selectAnimation = null;
            }

            BattleManager.instance.CloseCardAim();

            SpringJoint2D sp = bottom.GetComponent<SpringJoint2D>();


            sp.autoConfigureDistance = false;
            sp.distance = 0;
            sp.dampingRatio = 1;
            sp.frequency = 0;

            downTime = 0;
            dragStart = false;

            dragObj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f);

            dragObj = null;

            //피벗묶기
            bottom.GetComponent<SpringJoint2D>().connectedBody = this.gameObject.GetComponent<Rigidbody2D>();
        }
        else
        {
            dragObj = null;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos;
        // GetComponentInParent also checks the card itself first, so the point is projected onto
        // the plane of the card's own rect.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            dragObj.GetComponentInParent<RectTransform>(), Input.mousePosition, Camera.main, out pos);

        // Before dragStart is set, drags below y = -3 are ignored; once the pointer has been above
        // that line, the card follows it everywhere.
        if (pos.y > -3f)
        {
            dragObj.GetComponent<RectTransform>().position = new Vector3(pos.x, pos.y, dragObj.GetComponent<RectTransform>().position.z);
            // Lifts the card by five sixths of its height (1/2 + 1/3) so it sits above the
            // pointer; for a height of 120 that is 60 + 40 = 100 units.
            dragObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, dragObj.GetComponent<RectTransform>().rect.height / 2.0f + dragObj.GetComponent<RectTransform>().rect.height / 3.0f);
            dragObj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f);
            dragStart = true;
        }
        else if (dragStart == true)
        {
            dragObj.GetComponent<RectTransform>().position = new Vector3(pos.x, pos.y, dragObj.GetComponent<RectTransform>().position.z);
            dragObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, dragObj.GetComponent<RectTransform>().rect.height / 2.0f + dragObj.GetComponent<RectTransform>().rect.height / 3.0f);
            dragObj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Ends the hold only for drags that set dragStart; otherwise OnPointerUp returns the card.
        if (dragStart == true)
        {
            DeActiveCard();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        ActiveCard();

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (dragStart == false)
        {
            DeActiveCard();
        }
    }

    /// <summary>
    /// Once the card has been held for more than 0.5 seconds without dragging, it is moved to the
    /// world origin and scaled to 1.5 every frame. The loop ends as soon as a drag starts. The rect
    /// is captured at start, so it keeps acting on the card that was pressed then.
    /// </summary>
    IEnumerator SelectAnimation()
    {
        RectTransform rect = dragObj.GetComponent<RectTransform>();

        while (true)
        {
            downTime += Time.deltaTime;

            if (downTime > 0.5f)
            {
                rect.position = new Vector3(0, 0, rect.position.z);

                rect.localScale = new Vector3(1.5f, 1.5f);


            }
            if (dragStart == true)
            {
                break;
            }


            yield return null;
        }


    }

    /// <summary>
    /// Grows the outline distance by 3 units per second until it passes 7, then shrinks it until it
    /// falls below 3, and repeats until DeActiveCard stops it. Starting from 0, the first growth
    /// takes about 2.3 seconds.
    /// </summary>
    IEnumerator OutLineAnimation()
    {
        bool bigger = true;
        float speed = 3.0f;

        while (true)
        {
            Vector2 temp = outline.effectDistance;

            if (bigger == true)
            {
                outline.effectDistance = new Vector2(temp.x + Time.deltaTime * speed, temp.y + Time.deltaTime * speed);

                if (outline.effectDistance.x > 7f)
                {
                    bigger = false;
                }
            }
            else
            {
                outline.effectDistance = new Vector2(temp.x - Time.deltaTime * speed, temp.y - Time.deltaTime * speed);
                if (outline.effectDistance.x < 3f)
                {
                    bigger = true;
                }
            }

            yield return null;

        }
    }

    /// <summary>
    /// Flies toward the target's transform, or toward the background when backgroundAction is set.
    /// Each frame the card shrinks by twice the elapsed time on every axis, turns toward the target
    /// (minus 90 degrees so that its up axis points there) and moves along up by the curve's value.
    /// </summary>
    IEnumerator CardAnimation<T>(T target, bool backgroundAction)
    {

        float els = 0;
        Transform tr = null;


        if (target.GetType().IsSubclassOf(typeof(Stats)) == true || target.GetType().Equals(typeof(Stats)) == true)
        {
            Stats script = target as Stats;
            tr = script.transform;
        }
        else if (target.GetType().Equals(typeof(Section)))
        {
            Section section = target as Section;
            tr = section.transform;
        }

        if (backgroundAction == true)
        {
            tr = BattleManager.instance.backGround.transform;
        }


        Vector3 initScale = transform.localScale;

        while (true)
        {
            // With no transform found, the flight is skipped and the card is used at once.
            if (tr == null)
                break;

            els += Time.deltaTime;
            Vector3 diff = tr.position - transform.position;
            float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;


            transform.localScale = initScale - new Vector3(els * 2, els * 2, els * 2);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, 0f, rot_z - 90), curve.Evaluate(els));
            transform.position += transform.up * curve.Evaluate(els);

            // Stops on arrival within 0.1 units or when the x scale drops below zero; from scale
            // 1, that happens after half a second.
            if ((transform.position - tr.position).magnitude < 0.1f || transform.localScale.x < 0f)
                break;

            yield return null;
        }

        // The effect is applied only after the flight ends. The hit effect is then parented to the
        // target and placed at its anchors, and a random clip is played.
        UseCard(target);


        if (effect != null)
        {
            //hit
            GameObject g = Instantiate(effect, tr);
            g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

        }

        if(clips.Length > 0)
        {
            MapAudio.instance.StartUISound(clips[Random.Range(0, clips.Length)]);
        }
        

        yield return null;

    }

}
