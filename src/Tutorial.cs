/*
 * Runs a scripted, step-by-step tutorial over the game UI. TutorialOper maps each TutorialOrder to
 * a text box, an optional highlighted target and, for some steps, a scripted demo; Next hides the
 * box and runs the given step. ButtonFadeIn lifts a target above the dimmed background with its
 * own Canvas and hooks a dismissal to a button click or a pointer-down. ButtonFadeOut undoes that
 * and, at Battle_End, hands control back to GameManager. The actions dictionary is the state the
 * two share, and coroutines fade the background and move a finger sprite through card drags and
 * gotcha clicks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// One component drives the whole sequence. It reaches scene objects through GameManager.instance,
/// BattleManager.instance, Tower statics and its own inspector fields.
/// </summary>
public class Tutorial : MonoBehaviour
{
  /// <summary>
  /// Each value except None selects a case in TutorialOper. None falls through to its default
  /// branch and is passed as the next step wherever the box shows no button.
  /// </summary>
  public enum TutorialOrder
  {
    None,
    _0,
    _1,
    DungeonSelect,
    TowerSelect_ThisisTowerMap,
    TowerSelect_TouchTower,
    TowerSelect_TowerState,
    TowerSelect_TowerReward,
    TowerSelect_Challenge,
    Challenge_Information,
    Challenge_TouchEnter,
    Challenge_ThisisHireCharacter,
    Challenge_ThisisPayForHire,
    Challenge_TouchHire,
    Challenge_CharacterConfirmInformation,
    Challenge_CharacterRight,
    Challenge_CharacterConfirm,
    ItemEdit_Information,
    ItemEdit_BattleInventory,
    ItemEdit_Inventory,
    ItemEdit_TouchItem,
    ItemEdit_UpTouch,
    ItemEdit_Complete,
    ItemEdit_Start,
    Battle_Information,
    Battle_Start,
    Battle_UI,
    Battle_HP,
    Battle_Buff,
    Battle_MonsterUI,
    Battle_UIClose,
    Battle_Interface,
    Battle_Player,
    Battle_Monster,
    Battle_Gotcha,
    Battle_Coin,
    Battle_CoinBet,
    Battle_CoinBetExample,
    Battle_CoinAct,
    Battle_CardInformation,
    Battle_CardTarget,
    Battle_CardGood,
    Battle_NiceFrozen,
    Battle_SectionTouch,
    Battle_SectionInfo,
    Battle_StealInfo,
    Battle_Steal,
    Battle_End,
  }

  /// <summary>
  /// Tells ButtonFadeIn how to offset the panel from the target. Up and Down use half the target
  /// height plus a 1-unit gap. Top and Bottom clear the full target height plus 5 units.
  /// </summary>
  public enum UpOrDown
  {
    Up,
    Down,
    Top,
    Bottom
  }
  /// <summary>
  /// Assigned in Start, so it stays null until this component has started. Any later Tutorial that
  /// starts overwrites it.
  /// </summary>
  public static Tutorial instance = null;
  /// <summary>
  /// Text panel with desc, type and a btn that holds current and next. ButtonFadeIn moves it beside
  /// each highlighted target, and two battle steps position it by hand.
  /// </summary>
  public TutorialBox box;
  /// <summary>
  /// Dimming image. TutorialStart and TutorialEnd fade its alpha between 0 and 0.7 and keep its RGB
  /// unchanged.
  /// </summary>
  public Image bg;
  /// <summary>
  /// Pointer sprite that the demo coroutines show, move and scale. The card demos reparent it onto
  /// a card and later return it to this object.
  /// </summary>
  public GameObject finger;
  /// <summary>
  /// Highlight target for the gotcha steps, from Battle_Gotcha through Battle_CoinAct.
  /// </summary>
  public GameObject gotchaOb;
  public GameObject interfaceObj;
  public GameObject coinTuto;
  /// <summary>
  /// Shown only while Battle_CoinBetExample is active, whose box text is empty. Battle_CoinAct
  /// hides it again.
  /// </summary>
  public GameObject coinExample;
  public Button left;
  /// <summary>
  /// Only its position is read: GotchaExample moves the finger onto it before calling
  /// Gotcha.instance.Right.
  /// </summary>
  public Button right;
  /// <summary>
  /// Only its position is read: GotchaExample moves the finger onto it before each
  /// Gotcha.instance.Click.
  /// </summary>
  public Button click;
  /// <summary>
  /// Holds one dismissal delegate per step. UnityEvent.RemoveListener needs the same delegate
  /// instance that AddListener got, so ButtonFadeOut looks the delegate up here by its order.
  /// </summary>
  private Dictionary<TutorialOrder, UnityAction> actions = new Dictionary<TutorialOrder, UnityAction>();
  void Start()
  {
    instance = this;
  }

  /// <summary>
  /// Hides the box first, so a step that has no box of its own does not leave the previous text on
  /// screen. It then runs TutorialOper for the next step.
  /// </summary>
  public void Next(TutorialOrder current, TutorialOrder next)
  {
    box.gameObject.SetActive(false);
    TutorialOper(next);
  }

  /// <summary>
  /// Shows tutorialPanel beside target, draws target above the dimming, and arranges for the first
  /// click or touch on it to call ButtonFadeOut. The end and BGOff flags are not used here; they
  /// are captured and passed on to ButtonFadeOut.
  /// </summary>
  public void ButtonFadeIn(GameObject tutorialPanel, GameObject target, UpOrDown updown, TutorialOrder order, Button nextButton = null, bool end = false, bool BGOff = false)
  {
    tutorialPanel.SetActive(true);
    // Sets the panel's world position to the target's y, with x and z at 0. The offsets below are
    // then added in anchored (local) units.
    tutorialPanel.transform.position = new Vector3(0, target.transform.position.y, 0);
    RectTransform tp = tutorialPanel.GetComponent<RectTransform>();
    RectTransform t = target.GetComponent<RectTransform>();

    // Example with a target 100 high and a panel 60 high. Up adds 50 + 30 + 1 = 81, so the edges
    // are 1 apart when both pivots are centred. Down subtracts 81. Top adds 100 + 30 + 5 = 135,
    // and Bottom subtracts 135.
    if (updown == UpOrDown.Up)
      tp.anchoredPosition += new Vector2(0, t.rect.height / 2 + tp.rect.height / 2 + 1);
    else if (updown == UpOrDown.Down)
      tp.anchoredPosition += new Vector2(0, -t.rect.height / 2 - tp.rect.height / 2 - 1);
    else if (updown == UpOrDown.Top)
      tp.anchoredPosition += new Vector2(0, t.rect.height + tp.rect.height / 2 + 5);
    else if (updown == UpOrDown.Bottom)
      tp.anchoredPosition += new Vector2(0, -t.rect.height - tp.rect.height / 2 - 5);

    // sorting stays int.MinValue, no sorting order a Canvas takes, when this method adds the
    // Canvas. ButtonFadeOut reads it as "added here" and destroys the Canvas and raycaster. Any
    // other value is restored instead.
    int sorting = int.MinValue;
    // An override-sorting Canvas at order 7 draws the target at that order, whatever draw order
    // its parent Canvas has. A Canvas the target already has is reused, and its old order is kept
    // in sorting so it can be restored.
    if (target.GetComponent<Canvas>() == null)
    {
      Canvas ca = target.AddComponent<Canvas>();
      ca.overrideSorting = true;
      ca.sortingOrder = 7;
    }
    else
    {
      Canvas ca = target.GetComponent<Canvas>();
      ca.overrideSorting = true;
      sorting = ca.sortingOrder;
      ca.sortingOrder = 7;
    }

    // Dismissal is wired one of three ways. It goes on an explicit nextButton, usually the box's
    // own button. Otherwise it goes on the target's own Button. Otherwise it goes on a
    // pointer-down EventTrigger added to the target.
    if (nextButton != null)
    {
      // When a step runs ButtonFadeIn a second time, the first stored delegate is reused. That
      // delegate still carries the panel, target, sorting and flags of the first call.
      if (!actions.ContainsKey(order))
      {
        actions.Add(order, delegate ()
        {
          ButtonFadeOut(tutorialPanel, target, order, nextButton, end, sorting, BGOff);
        });
      }
      // The listener stays on the button until ButtonFadeOut removes it. A step whose nextButton
      // is box.btn therefore leaves only this listener attached to it.
      nextButton.onClick.AddListener(actions[order]);
    }
    else if (target.GetComponent<Button>() != null)
    {
      if (!actions.ContainsKey(order))
      {
        actions.Add(order, delegate ()
        {
          ButtonFadeOut(tutorialPanel, target, order, target.GetComponent<Button>(), end, sorting, BGOff);
        });
      }
      // A nested Canvas takes pointer raycasts only through its own GraphicRaycaster. Without
      // this, the Button would stop receiving clicks once the Canvas was added above.
      target.AddComponent<GraphicRaycaster>();
      target.GetComponent<Button>().onClick.AddListener(actions[order]);
    }
    else
    {
      target.AddComponent<GraphicRaycaster>();
      // The target has no Button, so any pointer-down on it dismisses the highlight. This covers
      // targets such as a tower on the map or an inventory slot.
      EventTrigger eventTrigger = target.AddComponent<EventTrigger>();
      EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
      // This lambda is not stored in actions. ButtonFadeOut detaches it by destroying the whole
      // EventTrigger component.
      triggerEvent.AddListener((a) => { ButtonFadeOut(tutorialPanel, target, order, null, end, sorting, BGOff); });
      EventTrigger.Entry pEntry = new EventTrigger.Entry() { callback = triggerEvent, eventID = EventTriggerType.PointerDown };
      eventTrigger.triggers.Add(pEntry);
    }
  }

  /// <summary>
  /// Undoes ButtonFadeIn for one step. It removes the listener, restores or removes the Canvas, and
  /// drops the EventTrigger. It does not start the next step; the caller that receives the same
  /// click does that.
  /// </summary>
  public void ButtonFadeOut(GameObject tutorialPanel, GameObject target, TutorialOrder order, Button nextButton = null, bool end = false, int sorting = int.MinValue, bool BGOff = false)
  {
    // end closes the tutorial. The panel is hidden, the background fades to 0, and TutorialEnd
    // then removes this object's raycaster.
    if (end)
    {
      tutorialPanel.SetActive(false);
      StartCoroutine(TutorialEnd());
    }

    // BGOff fades the background out but keeps this object's raycaster. ItemEdit_Start uses it
    // when the go button leaves the preparation screen. When end is also set, both fades run at
    // the same time.
    if (BGOff)
    {
      StartCoroutine(TutorialEnd(false));
    }

    // Logs the target's name and how many step delegates have been stored so far.
    Debug.LogWarning(target.name + " < " + actions.Count);

    // Needs actions[order] to exist. That holds for every nextButton that ButtonFadeIn passes,
    // because both its button branches add the key first.
    if (nextButton != null)
    {
      nextButton.onClick.RemoveListener(actions[order]);
    }

    // int.MinValue means the Canvas was added by ButtonFadeIn, so it is removed with its
    // raycaster. The raycaster goes first because it depends on the Canvas.
    if (sorting == int.MinValue)
    {
      Destroy(target.GetComponent<GraphicRaycaster>());
      Destroy(target.GetComponent<Canvas>());
    }
    else
    {
      target.GetComponent<Canvas>().sortingOrder = sorting;

    }
    // Only the EventTrigger branch of ButtonFadeIn adds this component, so for the button branches
    // the check is false.
    if (target.GetComponent<EventTrigger>() != null)
    {
      Destroy(target.GetComponent<EventTrigger>());
    }

    // The last step hands control back through GameManager.EndTutorial. The tutorial object
    // destroys itself 3 seconds later, which leaves time for the 1-second background fade.
    if (order == TutorialOrder.Battle_End)
    {
      GameManager.instance.EndTutorial();
      Destroy(gameObject, 3);
    }
  }
  /// <summary>
  /// Fills and shows the box for a step. With isExistButton the box button is shown and given
  /// current and next. Without it the button is hidden, and the step waits for the player to act on
  /// the highlighted target.
  /// </summary>
  public void CreateTutorialBox(string desc, bool isExistButton, TutorialOrder current, TutorialOrder next = TutorialOrder.None)
  {
    box.gameObject.SetActive(true);
    box.desc.text = desc;
    box.type = current;

    if (isExistButton)
    {
      box.btn.gameObject.SetActive(true);
      box.btn.current = current;
      box.btn.next = next;
    }

    else

      box.btn.gameObject.SetActive(false);
  }
  /// <summary>
  /// Builds one tutorial step from its order. Most cases follow the same pattern: set up the box,
  /// highlight a target with ButtonFadeIn, then start the background fade. Steps that pass the box
  /// button as nextButton advance through it. Steps that pass no button advance when the game
  /// reacts to the player's click on the target.
  /// </summary>
  public void TutorialOper(TutorialOrder order)
  {
    switch (order)
    {
      // The opening steps show only text and highlight nothing. The box button leads on to _1 and
      // then DungeonSelect.
      case TutorialOrder._0:
        {
          string desc = "안녕하세요!! 탑에 오신 것을 환영합니다!\n" +
            "이 게임은 기묘한 힘이 흐르는 탑의 정상에 누구보다 빨리 올라 보상금과 보물을 챙기는 게임입니다.";

          CreateTutorialBox(desc, true, order, TutorialOrder._1);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder._1:
        {
          string desc = "원활한 게임플레이를 위하여 튜토리얼을 진행하겠습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.DungeonSelect);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.DungeonSelect:
        {
          string desc = "먼저 도전할 탑을 고르기 위해 \n아래 \"탑 선택\" 버튼을 터치해주세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          // No nextButton is given, so the map-select button's own Button gets the dismissal and a
          // GraphicRaycaster.
          ButtonFadeIn(box.gameObject, GameManager.instance.selectMapButton, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());


        }
        break;
      case TutorialOrder.TowerSelect_ThisisTowerMap:
        {
          string desc = "아래의 지도에는 현재 클리어가 되지 않은 탑들이 표시되어 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.TowerSelect_TouchTower);

          // The box button dismisses this highlight, so the map itself is not made clickable here.
          ButtonFadeIn(box.gameObject, GameManager.instance.selectMap.gameObject, UpOrDown.Up, order, box.btn.GetComponent<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.TowerSelect_TouchTower:
        {
          string desc = "아래 탑을 터치하세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);
          // Highlights the first tower on the map, map[0]. A tap on it dismisses through whatever
          // Button or EventTrigger branch fits that object.
          ButtonFadeIn(box.gameObject, GameManager.instance.selectMap.map[0].gameObject, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());

        }
        break;
      case TutorialOrder.TowerSelect_TowerState:
        {
          string desc = "위에 탑은 탑의 현재 상황입니다.\n" +
            "이 곳을 통해 다른 모험가들과 당신의 진행상황, 탑의 상태, 상호작용 등을 확인할 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.TowerSelect_TowerReward);

          // Down places the box under the tower state panel, so the box does not cover it.
          ButtonFadeIn(box.gameObject, GameManager.instance.map, UpOrDown.Down, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.TowerSelect_TowerReward:
        {
          string desc = "이곳은 탑 이름, 특징\n그리고 탑 클리어 보상이 나와 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.TowerSelect_Challenge);

          ButtonFadeIn(box.gameObject, GameManager.instance.selectMap.mapInfo, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.TowerSelect_Challenge:
        {
          string desc = "\"도전\" 버튼을 눌러 탑에 도전하세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          ButtonFadeIn(box.gameObject, GameManager.instance.selectMap.challengeButton, UpOrDown.Up, order);
          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_Information:
        {
          string desc = "탑에 들어가기 전에 채비를 할 공간입니다.\n이곳에서는 상점 이용, 장비 관리를\n할 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Challenge_TouchEnter);

          ButtonFadeIn(box.gameObject, GameManager.instance.mainMenu, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_TouchEnter:
        {
          string desc = "\"입장\" 버튼을 터치하세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          ButtonFadeIn(box.gameObject, GameManager.instance.startButton, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_ThisisHireCharacter:
        {
          string desc = "이곳은 모험을 할 용병을 고용하는 곳입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Challenge_ThisisPayForHire);

          ButtonFadeIn(box.gameObject, GameManager.instance.selectCharacterGotchaPanel, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_ThisisPayForHire:
        {
          string desc = "여기서 알선 비용을 얼마나 낼 것인가\n결정할 수 있습니다.\n비용에 따라 좋은 용병이 나올 확률이 달라집니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Challenge_TouchHire);

          ButtonFadeIn(box.gameObject, GameManager.instance.selectCharacterGotcha.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_TouchHire:
        {
          string desc = "\"고용하기\"를 터치하여 알선을 시작해보세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          ButtonFadeIn(box.gameObject, GameManager.instance.selectCharacterGotcha.hireButton, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_CharacterConfirmInformation:
        {
          string desc = "이력서가 들어왔습니다. 캐릭터의 상태를 알 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Challenge_CharacterRight);

          StartCoroutine(TutorialStart());

        }
        break;

      case TutorialOrder.Challenge_CharacterRight:
        {
          string desc = "이력서가 2장 이상일 경우에는 이력서를 보고 고를 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Challenge_CharacterConfirm);

          ButtonFadeIn(box.gameObject, GameManager.instance.selectCharacterGotcha.paperRight.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());
          // The box button stays disabled until the envelope has opened (EnvelopeOpen enables
          // it); when it is already open, nothing would enable it again.
          box.GetComponentInChildren<Button>().interactable = SelectCharacterGotcha.envelopeOpen;

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Challenge_CharacterConfirm:
        {
          string desc = "\"선택\"을 눌러 용병을 고용하세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          // Highlights the select button on the resume currently shown, indexed by
          // selectCharacterIndex, not the first one in paperList.
          ButtonFadeIn(box.gameObject, GameManager.instance.selectCharacterGotcha.paperList[GameManager.instance.selectCharacterGotcha.selectCharacterIndex].selectButton.gameObject, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_Information:
        {
          string desc = "용병을 선택하면 용병이 가져갈 아이템을 정해주는 단계가 진행됩니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.ItemEdit_BattleInventory);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_BattleInventory:
        {
          string desc = "이곳은 용병이 탑에 들고갈 가방입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.ItemEdit_Inventory);

          ButtonFadeIn(box.gameObject, GameManager.instance.battleInventory.gameObject, UpOrDown.Down, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_Inventory:
        {
          string desc = "이곳은 마을 보관함입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.ItemEdit_TouchItem);

          ButtonFadeIn(box.gameObject, GameManager.instance.inventory.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_TouchItem:
        {
          string desc = "처음에 지급된 생존 기초서를 터치하세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          // Only the first slot, inventorySpace[0], is highlighted, so the tap has to land on the
          // first item.
          ButtonFadeIn(box.gameObject, GameManager.instance.inventoryManager.inventorySpace[0].gameObject, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_UpTouch:
        {
          string desc = "\"가져가기\" 버튼을 터치해 용병의 가방에 넣어주세요.\n*주의 : 용병의 가방은 전투 중 사망하면 전부 사라집니다.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          ButtonFadeIn(box.gameObject, GameManager.instance.inventoryManager.upButton.gameObject, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_Complete:
        {
          string desc = "아이템 이동이 완료되었습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.ItemEdit_Start);

          // Down puts the box under the first battle-bag slot, where the moved item now sits.
          ButtonFadeIn(box.gameObject, GameManager.instance.inventoryManager.battleInventorySpace[0].gameObject, UpOrDown.Down, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.ItemEdit_Start:
        {
          string desc = "이제 \"떠나기\" 버튼을 눌러 탑에 진입하십시오.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          // BGOff is true, so pressing the go button fades the dimming out while the scene
          // changes, and the raycaster stays for the battle steps.
          ButtonFadeIn(box.gameObject, GameManager.instance.goButton.gameObject, UpOrDown.Up, order, null, false, true);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Information:
        {
          string desc = "탑에 무사히 도착했습니다. 탑은 층마다 4개의 구간이 있으며, 4번째 구간에서는 집으로 돌아갈 수 있습니다.\n*집으로 돌아가기를 선택하면 아이템을 잃지 않습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Start);

          ButtonFadeIn(box.gameObject, GameManager.instance.map, UpOrDown.Down, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Start:
        {
          string desc = "구간마다 몬스터 또는 다양한 이벤트가 존재합니다. 튜토리얼에서는 슬라임 몬스터와의 전투를 진행해보겠습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_UI);

          ButtonFadeIn(box.gameObject, GameManager.instance.battleCanvas, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_UI:
        {
          string desc = "플레이어의 상태가 나와있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_HP);

          ButtonFadeIn(box.gameObject, BattleManager.instance.playerUI, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_HP:
        {
          string desc = "플레이어의 생명력입니다. 생명력이 0이 되면 전투가 끝나며 용병이 가진 모든 아이템을 잃으며 탑 밖으로 떨어집니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Buff);

          ButtonFadeIn(box.gameObject, BattleManager.instance.hpImage.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Buff:
        {
          string desc = "플레이어의 버프/디버프 상태입니다. 이 부분을 터치하여 자세한 버프/디버프 내용을 확인할 수 있습니다.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          ButtonFadeIn(box.gameObject, BattleManager.instance.playerBuff.gameObject, UpOrDown.Up, order);
          // Gives the player one buff of type _BASEOFSURVIVE, so the buff area has an entry to
          // touch and Battle_UIClose has details to show.
          BattleManager.instance.playerST.GetBuff(Buff.BuffType._BASEOFSURVIVE, "self");

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_UIClose:
        {
          string desc = "여기서 상세정보를 확인하고, 다시 터치하여 창을 닫을 수 있습니다.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          ButtonFadeIn(box.gameObject, BattleManager.instance.playerBuffInfo.gameObject, UpOrDown.Up, order);

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_MonsterUI:
        {
          string desc = "오른쪽 위에는 몬스터의 생명력, 버프/디버프 상태가 나와있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Interface);

          ButtonFadeIn(box.gameObject, BattleManager.instance.monsterUI.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Interface:
        {
          string desc = "게임에 필요한 인터페이스들입니다. 왼쪽부터 장비창, 나가기 버튼입니다.\n장비창에서는 가지고 있는 아이템을 사용하거나 장착할 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Player);

          ButtonFadeIn(box.gameObject, interfaceObj, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Player:
        {
          string desc = "플레이어 용병의 모습입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Monster);

          ButtonFadeIn(box.gameObject, BattleManager.instance.players.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Monster:
        {
          string desc = "몬스터들의 모습입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Gotcha);

          ButtonFadeIn(box.gameObject, BattleManager.instance.monsters.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Gotcha:
        {
          string desc = "전투의 진행은 이곳 뽑기구간에서 진행됩니다.\n플레이어와 몬스터는 이곳에 코인을 걸고 그에 맞는 공격이나 방어 또는 필살기를 쓸 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Coin);

          ButtonFadeIn(box.gameObject, gotchaOb, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Coin:
        {
          string desc = "코인은 캐릭터/몬스터/아이템마다 생성속도가 다르며, 노란 게이지가 끝까지 차면 코인이 하나씩 늘어납니다.\n왼쪽은 플레이어, 오른쪽은 몬스터의 코인입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_CoinBet);

          ButtonFadeIn(box.gameObject, coinTuto, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_CoinBet:
        {
          string desc = "플레이어는 사용할 코인의 개수를 정할 수 있습니다. 코인의 개수에 따라 다른색의 행동 구슬이 생성되며\n행동 구슬의 종류에 따라 용병의 행동이 확률적으로 정해집니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_CoinBetExample);

          ButtonFadeIn(box.gameObject, gotchaOb, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_CoinBetExample:
        {
          string desc = string.Empty;
          // The box text is empty here because coinExample carries the content of this step.
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_CoinAct);
          coinExample.SetActive(true);

          ButtonFadeIn(box.gameObject, gotchaOb, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_CoinAct:
        {
          coinExample.SetActive(false);
          string desc = "행동 구슬은 좌측의 공간으로 차곡차곡 쌓입니다.\n용병은 열린 행동구슬을 순서대로 소비하며 행동합니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_CardInformation);
          // The box button stays disabled until GotchaExample re-enables it at its end. That takes
          // about 13.5 seconds of scripted animation and waits.
          box.GetComponentInChildren<Button>().interactable = false;
          ButtonFadeIn(box.gameObject, gotchaOb, UpOrDown.Up, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
          // Starts alongside TutorialStart, so the finger begins moving while the background is
          // still fading in.
          StartCoroutine(GotchaExample());

        }
        break;
      case TutorialOrder.Battle_CardInformation:
        {
          string desc = "플레이어가 직접 도움을 줄 수 있는 카드를 사용해봅시다.\n카드는 몬스터, 플레이어, 방, 타워, 다른 플레이어 등 카드마다 사용할 수 있는 타겟이 다르니 주의하십시오.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_CardTarget);

          ButtonFadeIn(box.gameObject, BattleManager.instance.cardDeck.gameObject, UpOrDown.Top, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_CardTarget:
        {
          // This step positions the box by hand instead of through ButtonFadeIn. The box sits at
          // the y of the monster container, raised by the container's full height, half the box
          // height and 10 units. For a container 200 high and a box 80 high that is 200 + 40 + 10
          // = 250.
          box.transform.position = new Vector3(0, BattleManager.instance.monsterObjects[0].transform.parent.position.y, 0);
          RectTransform t = box.GetComponent<RectTransform>();
          t.anchoredPosition += new Vector2(0, BattleManager.instance.monsterObjects[0].transform.parent.gameObject.GetComponent<RectTransform>().rect.height + box.GetComponent<RectTransform>().rect.height / 2 + 10);

          string desc = "먼저 몬스터를 대상으로 하는 \"일격\" 카드를 드리겠습니다.\n아래의 손가락을 따라 카드를 사용해보세요.";
          // The attack card is added first. AttackCardExample waits until the deck holds a card
          // before it starts the demo.
          BattleManager.instance.GetCard(Card.CardType.ATTACKCARD, BattleManager.instance.playerST);
          CreateTutorialBox(desc, false, order, TutorialOrder.None);
          StartCoroutine(TutorialStart());
          StartCoroutine(AttackCardExample());
        }
        break;
      case TutorialOrder.Battle_CardGood:
        {
          box.transform.position = new Vector3(0, Tower.towerObject.transform.position.y, 0);
          RectTransform t = box.GetComponent<RectTransform>();
          t.anchoredPosition += new Vector2(0, Tower.towerObject.GetComponent<RectTransform>().rect.height + box.GetComponent<RectTransform>().rect.height / 2 + 10);

          // Removes the Canvas and raycaster that AttackCardExample added to the monster
          // container. The raycaster goes first, because it depends on the Canvas.
          Destroy(BattleManager.instance.monsterObjects[0].transform.parent.gameObject.GetComponent<GraphicRaycaster>());
          Destroy(BattleManager.instance.monsterObjects[0].transform.parent.gameObject.GetComponent<Canvas>());

          string desc = "잘 하셨습니다! 이번에는 탑의 한 구간에 사용할 수 있는 \"액체 질소\" 카드를 드리겠습니다.\n이 카드를 탑 1층 아무 구간에 사용해보세요.\n*참고 : 불타는 구간에 액체 질소를 뿌리면 불이 꺼집니다.";
          // Sets fire to the four sections 0 to 3 of floor 0. Any section the frozen card lands on
          // is then burning.
          for (int i = 0; i < 4; i++)
          {
            GameManager.instance.TowerEventStart(GameManager.eventType.FIRE, GameManager.EventDistrict.TARGETSECTION, GameManager.DB.NOTNEED, GameManager.EventSend.SendAttack, Tower.floor[0].sections[i]);
          }

          BattleManager.instance.GetCard(Card.CardType.FROZENCARD, BattleManager.instance.playerST);
          CreateTutorialBox(desc, false, order, TutorialOrder.None);
          StartCoroutine(TutorialStart());
          StartCoroutine(FrozenCardExample());

        }
        break;
      case TutorialOrder.Battle_NiceFrozen:
        {
          // Removes the Canvas and raycaster that FrozenCardExample added to Tower.aimParent.
          Destroy(Tower.aimParent.gameObject.GetComponent<GraphicRaycaster>());
          Destroy(Tower.aimParent.gameObject.GetComponent<Canvas>());

          string desc = "아주 잘 하셨어요! 액체 질소를 사용한 구간의 모든 유저, 몬스터는 얼어붙어서 진행속도가 아주 느려지게 됩니다.\n" +
            "또한 불타는 구간의 불을 꺼버릴 수도 있죠. 다양한 방법으로 사용할 수 있습니다.";
          // No background fade and no highlight are started here. The dimming from the previous
          // step stays, and the box button moves on to Battle_SectionTouch.
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_SectionTouch);

        }
        break;
      case TutorialOrder.Battle_SectionTouch:
        {
          string desc = "마지막으로 탑 안에 있는 다른 유저들에게 카드를 사용하는 방법에 대해 배워보겠습니다.\n1층 4번째 구간을 터치해보세요.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);
          // Section index 3 is the fourth section of floor 0. The practice bot is placed in that
          // same section below.
          ButtonFadeIn(box.gameObject, Tower.floor[0].sections[3].gameObject, UpOrDown.Up, order);
          // Spawns a practice bot from the ARMY character prefab at the section's position. It
          // gives the steal card a player target in the tower.
          GameObject p = Instantiate(CharacterManager.characterList[StatData.Character.ARMY].playerPrefab, Tower.floor[0].sections[3].transform.position, Quaternion.identity, GameManager.instance.mapPanel);
          p.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
          p.transform.SetParent(Tower.floor[0].sections[3].transform);
          // First sibling renders before the section's other children, so the bot is drawn behind
          // them.
          p.transform.SetAsFirstSibling();
          // Registers the bot with the character manager under the same id that is written into
          // its Stats below.
          UIControl.Instance.characterManager.Add("연습봇", p);
          Stats s = p.GetComponentInChildren<Stats>();
          s.userId = "연습봇";
          // curFloor is 1 and curSection is 3, while the bot sits in Tower.floor[0].sections[3].
          s.curFloor = 1;
          s.curSection = 3;

          StartCoroutine(TutorialStart());

        }
        break;
      case TutorialOrder.Battle_SectionInfo:
        {
          string desc = "터치한 구간에 누가 뭘 하고 있는지 확인할 수 있습니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Steal);

          ButtonFadeIn(box.gameObject, BattleManager.instance.cardDeck.gameObject, UpOrDown.Top, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_StealInfo:
        {
          string desc = "\"나쁜 짓\" 카드를 드리겠습니다. \"나쁜짓\"카드는 탑에 있는 다른 유저의 생명력을 빼앗아오는 카드입니다.";
          CreateTutorialBox(desc, true, order, TutorialOrder.Battle_Steal);

          ButtonFadeIn(box.gameObject, BattleManager.instance.cardDeck.gameObject, UpOrDown.Top, order, box.GetComponentInChildren<Button>());

          StartCoroutine(TutorialStart());
        }
        break;
      case TutorialOrder.Battle_Steal:
        {
          string desc = "연습용 봇에게 \"나쁜짓\"카드를 사용해 보세요.";
          // The steal card is added first. StealCardExample waits for it to appear in the deck
          // before it starts the demo.
          BattleManager.instance.GetCard(Card.CardType.STEALCARD, BattleManager.instance.playerST);
          CreateTutorialBox(desc, false, order, TutorialOrder.None);
          StartCoroutine(TutorialStart());
          StartCoroutine(StealCardExample());
        }
        break;
      case TutorialOrder.Battle_End:
        {
          // Removes the Canvas and raycaster that StealCardExample added to the section info
          // panel.
          Destroy(GameManager.instance.sectionInfoPanel.gameObject.GetComponent<GraphicRaycaster>());
          Destroy(GameManager.instance.sectionInfoPanel.gameObject.GetComponent<Canvas>());
          string desc = "다양한 카드, 다양한 캐릭터, 다양한 아이템을 이용하여 탑의 주인이 되어보세요!\n여기를 누르시면 메인화면으로 돌아갑니다.";
          CreateTutorialBox(desc, false, order, TutorialOrder.None);

          // The box highlights itself, with end set. Its dismissal therefore fades out, and
          // ButtonFadeOut's Battle_End check calls GameManager.EndTutorial.
          ButtonFadeIn(box.gameObject, box.gameObject, UpOrDown.Up, order, box.GetComponentInChildren<Button>(), true);

          StartCoroutine(TutorialStart());
        }
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Shows a steal-card drag. The finger starts at the deck, moves onto the first card, presses,
  /// drags to the section info panel and releases. Both of those objects get order-7 Canvases at
  /// the start. They get their raycasters only at the end, so the player cannot drag before the
  /// demo finishes.
  /// </summary>
  IEnumerator StealCardExample()
  {
    // Polls once per frame until GetCard has put a card into the deck. Deck[0] is that card.
    while (BattleManager.instance.cardDeck.Deck.Count == 0)
      yield return null;
    finger.SetActive(true);
    // The finger is first zeroed at the deck's anchor and then reparented onto the card. SetParent
    // keeps world position by default, so the finger starts at the deck and glides to the card.
    finger.transform.SetParent(BattleManager.instance.cardDeck.transform);
    finger.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    finger.transform.SetParent(BattleManager.instance.cardDeck.Deck[0].transform);
    Canvas ca = BattleManager.instance.cardDeck.Deck[0].gameObject.AddComponent<Canvas>();
    ca.overrideSorting = true;
    ca.sortingOrder = 7;
    Canvas ca1 = null;
    // Reuses a Canvas that the panel already has and only raises it to order 7. Battle_End later
    // destroys it in either case.
    if (GameManager.instance.sectionInfoPanel.gameObject.GetComponent<Canvas>() == null)
      ca1 = GameManager.instance.sectionInfoPanel.gameObject.AddComponent<Canvas>();
    else
      ca1 = GameManager.instance.sectionInfoPanel.gameObject.GetComponent<Canvas>();
    ca1.overrideSorting = true;
    ca1.sortingOrder = 7;

    // Waits one frame so the new Canvases are in place before the animation starts.
    yield return null;

    float time = 1.5f;
    float els = 0f;

    // Each frame lerps from the finger's current position with t = els / time, so the motion eases
    // out. At els 0.75 of 1.5, t is 0.5 and the finger covers half the remaining gap. On the last
    // frame t is at least 1, and the finger lands exactly on the card.
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, BattleManager.instance.cardDeck.Deck[0].transform.position, els / time);
      yield return null;
    }

    time = 0.5f;
    els = 0f;
    // Shrinking to 0.8 over 0.5 seconds mimics pressing the card. Scaling back to 1 after the drag
    // mimics letting go.
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(0.8f, 0.8f, 1f), els / time);
      yield return null;
    }

    time = 1.5f;
    els = 0f;

    while (els < time)
    {




      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, GameManager.instance.sectionInfoPanel.transform.position, els / time);
      yield return null;
    }


    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
      yield return null;
    }

    yield return new WaitForSeconds(0.5f);

    // Returns the finger to this object and hides it, so the next demo starts from a known parent.
    finger.transform.SetParent(transform);
    finger.SetActive(false);
    // A nested Canvas needs its own GraphicRaycaster to take pointer input. The card and its
    // target become usable only from this point on.
    GameManager.instance.sectionInfoPanel.gameObject.AddComponent<GraphicRaycaster>();
    BattleManager.instance.cardDeck.Deck[0].gameObject.AddComponent<GraphicRaycaster>();

    yield return null;


  }

  /// <summary>
  /// Shows the frozen-card drag from the first card in the deck to section index 3 of floor 0. It
  /// follows the same press, move and release pattern as the other card demos.
  /// </summary>
  IEnumerator FrozenCardExample()
  {
    while (BattleManager.instance.cardDeck.Deck.Count == 0)
      yield return null;
    finger.SetActive(true);
    finger.transform.SetParent(BattleManager.instance.cardDeck.Deck[0].transform);
    finger.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    // The finger is parented straight onto the card, not through the deck. Its rotation is reset
    // so it is not tilted by the card's own rotation.
    finger.transform.rotation = Quaternion.identity;
    Canvas ca = BattleManager.instance.cardDeck.Deck[0].gameObject.AddComponent<Canvas>();
    ca.overrideSorting = true;
    // The card uses order 9, above the aim layer at order 8, so the dragged card draws over the
    // tower aim overlay.
    ca.sortingOrder = 9;
    // Adds a Canvas to Tower.aimParent without checking for an existing one. Battle_NiceFrozen
    // destroys it again after the player uses the card.
    Canvas ca2 = Tower.aimParent.gameObject.AddComponent<Canvas>();
    ca2.overrideSorting = true;
    ca2.sortingOrder = 8;
    yield return null;

    float time = 1.5f;
    float els = 0f;

    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, BattleManager.instance.cardDeck.Deck[0].transform.position, els / time);
      yield return null;
    }

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(0.8f, 0.8f, 1), els / time);
      yield return null;
    }

    time = 1.5f;
    els = 0f;

    while (els < time)
    {
      els += Time.deltaTime;
      // Target is the fourth section of floor 0, one of the four sections set on fire in
      // Battle_CardGood.
      finger.transform.position = Vector3.Lerp(finger.transform.position, Tower.floor[0].sections[3].transform.position, els / time);
      yield return null;
    }


    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
      yield return null;
    }

    yield return new WaitForSeconds(0.5f);

    finger.transform.SetParent(transform);
    finger.SetActive(false);
    Tower.aimParent.gameObject.AddComponent<GraphicRaycaster>();
    BattleManager.instance.cardDeck.Deck[0].gameObject.AddComponent<GraphicRaycaster>();

    yield return null;


  }

  /// <summary>
  /// Shows the attack-card drag from the first card in the deck onto the first monster. The
  /// monster's parent is lifted with an order-7 Canvas, which Battle_CardGood removes.
  /// </summary>
  IEnumerator AttackCardExample()
  {
    while (BattleManager.instance.cardDeck.Deck.Count == 0)
      yield return null;
    finger.SetActive(true);
    finger.transform.SetParent(BattleManager.instance.cardDeck.transform);
    finger.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    finger.transform.SetParent(BattleManager.instance.cardDeck.Deck[0].transform);
    Canvas ca = BattleManager.instance.cardDeck.Deck[0].gameObject.AddComponent<Canvas>();
    ca.overrideSorting = true;
    ca.sortingOrder = 7;
    // The Canvas goes on the monster's parent, so the whole monster container draws above the
    // dimming, not just one monster.
    Canvas ca1 = BattleManager.instance.monsterObjects[0].transform.parent.gameObject.AddComponent<Canvas>();
    ca1.overrideSorting = true;
    ca1.sortingOrder = 7;

    yield return null;

    float time = 1.5f;
    float els = 0f;

    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, BattleManager.instance.cardDeck.Deck[0].transform.position, els / time);
      yield return null;
    }

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(0.8f, 0.8f, 1), els / time);
      yield return null;
    }

    time = 1.5f;
    els = 0f;

    while (els < time)
    {
      els += Time.deltaTime;
      // The finger moves to the monster object itself, while the Canvas and raycaster sit on its
      // parent.
      finger.transform.position = Vector3.Lerp(finger.transform.position, BattleManager.instance.monsterObjects[0].transform.position, els / time);
      yield return null;
    }


    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
      yield return null;
    }

    yield return new WaitForSeconds(0.5f);

    finger.transform.SetParent(transform);
    finger.SetActive(false);
    BattleManager.instance.cardDeck.Deck[0].gameObject.AddComponent<GraphicRaycaster>();
    BattleManager.instance.monsterObjects[0].transform.parent.gameObject.AddComponent<GraphicRaycaster>();

    yield return null;


  }

  /// <summary>
  /// Plays the gotcha demo by calling Gotcha.instance directly, with no player input. It runs
  /// click, a 2.5-second wait, right, click, then a 2.5-second wait. At the end it re-enables the
  /// box button that Battle_CoinAct disabled. The finger is never reparented here.
  /// </summary>
  IEnumerator GotchaExample()
  {
    float time = 2.5f;
    float els = 0f;
    finger.SetActive(true);
    // The first move takes 2.5 seconds, longer than the later 1.5-second moves, so the finger
    // drifts in while the background fades.
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, click.transform.position, els / time);
      yield return null;
    }

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(0.8f, 0.8f, 1), els / time);
      yield return null;
    }

    // The press is simulated at the moment the finger is fully shrunk, so the action starts
    // exactly on the tap.
    Gotcha.instance.Click();

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
      yield return null;
    }

    // The 2.5-second pause leaves time for the result of the first click to be seen before the
    // finger moves to the right button.
    yield return new WaitForSeconds(2.5f);

    time = 1.5f;
    els = 0f;

    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, right.transform.position, els / time);
      yield return null;
    }

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(0.8f, 0.8f, 1), els / time);
      yield return null;
    }

    Gotcha.instance.Right();

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
      yield return null;
    }    

    time = 1.5f;
    els = 0f;

    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.position = Vector3.Lerp(finger.transform.position, click.transform.position, els / time);
      yield return null;
    }

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(0.8f, 0.8f, 1), els / time);
      yield return null;
    }

    Gotcha.instance.Click();

    time = 0.5f;
    els = 0f;
    while (els < time)
    {
      els += Time.deltaTime;
      finger.transform.localScale = Vector3.Lerp(finger.transform.localScale, new Vector3(1f, 1f, 1f), els / time);
      yield return null;
    }

    yield return new WaitForSeconds(2.5f);
    // This is the only place that makes the Battle_CoinAct box button usable again, so the step
    // cannot advance until the demo ends.
    box.GetComponentInChildren<Button>().interactable = true;
    finger.SetActive(false);

    yield return null;
  }
  /// <summary>
  /// Public entry point that starts the closing fade with end = true, which also removes this
  /// object's raycaster.
  /// </summary>
  public void TutorialEnd(TutorialOrder order)
  {
    StartCoroutine(TutorialEnd());
  }
  /// <summary>
  /// Fades the dimming from alpha 0 to 0.7 over 1 second. Every step calls it again, so the fade
  /// restarts from 0 each time.
  /// </summary>
  IEnumerator TutorialStart()
  {
    // Adds the raycaster only once. It lets graphics on this object's Canvas, such as bg, take
    // pointer raycasts. TutorialEnd removes it when end is true.
    if (GetComponent<GraphicRaycaster>() == null)
    {
      gameObject.AddComponent<GraphicRaycaster>();
    }
    float els = 0f;
    float time = 1f;

    while (els < time)
    {
      els += Time.deltaTime;
      // Example: 0.5 seconds in, t is 0.5 and alpha is 0.35. On the last frame t is at least 1,
      // which Mathf.Lerp clamps to give 0.7 exactly.
      bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, Mathf.Lerp(0f, 0.7f, els / time));
      yield return null;
    }

    yield return null;
  }
  /// <summary>
  /// Fades the dimming from 0.7 to 0 over 1 second. It always starts at 0.7, whatever the current
  /// alpha is.
  /// </summary>
  IEnumerator TutorialEnd(bool end = true)
  {
    float els = 0f;
    float time = 1f;

    while (els < time)
    {
      els += Time.deltaTime;
      bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, Mathf.Lerp(0.7f, 0f, els / time));
      yield return null;
    }

    // Only a full end drops the raycaster. The BGOff fade from ButtonFadeOut passes false and
    // keeps it for the steps that follow.
    if (end && GetComponent<GraphicRaycaster>() != null)
      Destroy(gameObject.GetComponent<GraphicRaycaster>());

    yield return null;
  }
}
