/*
 * Drives one tower section. Its data.state holds comma-separated event names, which are looked up
 * in GameManager's eventDictionary and turned into particle effects. Start fills particleDic from
 * the inspector array and then runs InitState. InitState reports an existing non-normal state to
 * GameManager as an eventStart message. ChangeState rewrites the state string and calls
 * MapParticle to bring the effects in line with it. A push/pop stack counts overlapping battles,
 * so the battle animation starts once and ends when the count drops to zero or no Stats remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Section : MonoBehaviour, IPointerClickHandler
{

   /// <summary>
   /// Inspector pairing of an event type with the effect object that is shown while that event is
   /// in the section's state.
   /// </summary>
   [System.Serializable]
   public struct SectionParticle {
      public GameManager.eventType type;
      public GameObject obj;
   }

   public TowerData data;

   public GameObject smoke;
   public SectionParticle[] particle;
   public Dictionary<GameManager.eventType, GameObject> particleDic = new Dictionary<GameManager.eventType, GameObject>();

   public GameObject explosion;
   public AudioSource explosionSound;

   public Animator battle;
   /// <summary>
   /// Used only as a counter of open battles; the pushed values are never read.
   /// </summary>
   Stack<bool> battleAnimation = new Stack<bool>();

   public AudioSource swordSound;
   public AudioClip[] sword;

   // Start is called before the first frame update
   void Start()
   {
      foreach (SectionParticle i in particle) {
         // Dictionary.Add throws if two entries share a type, so each event type may appear only
         // once in particle.
         particleDic.Add(i.type, i.obj);
      }
      InitState();
   }

   public void InitState() {
      string[] st = data.state.Split(',');

      if (st.Length > 0) {
         for (int i = 0; i < st.Length; i++) {
            // Skips blanks left by leading, trailing or doubled commas; for example, "FIRE,"
            // splits into "FIRE" and "".
            if (st[i] == string.Empty) {
               continue;
            }
            // The indexer throws KeyNotFoundException for a name that is not in eventDictionary.
            GameManager.eventType type = GameManager.instance.eventDictionary[st[i]];
            if (type != GameManager.eventType.NORMAL) {
               GameData data1 = new GameData();
               data1.style = "eventStart";
               data1.floor = data.floor;
               data1.section = data.section;
               data1.userId = "Server";
               // Sends the whole state string, not only the entry that matched.
               data1.state = data.state;
               data1.towerId = data.towerId;
               data1.isNeedDB = GameManager.DB.NEED;
               data1.send = GameManager.EventSend.Immediately;

               List<GameData> tempGameData = new List<GameData>();
               tempGameData.Add(data1);

               GameManager.instance.SetBuffer(JsonHelper.ToJson(tempGameData.ToArray()));
               // At most one eventStart message is queued per call, for the first non-NORMAL
               // entry.
               break;
            }
         }
      }
   }

   public void ChangeState(string _state, int index) {
      string[] st = _state.Split(',');
      for (int i = 0; i < st.Length; i++) {
         if (st[i] == string.Empty) {
            continue;
         }
         // Index 0 makes the incoming entry the stored state, while any other index appends it
         // after a comma; for example, state "FIRE" with index 1 and "DARK" gives "FIRE,DARK".
         if (index == 0) {

            data.state = string.Empty;
            data.state = st[i];
         }
         else {
            data.state += "," + st[i];
         }
      }

      MapParticle();
   }
   public void MapParticle() {
      string[] str = data.state.Split(',');
      List<GameManager.eventType> boo = new List<GameManager.eventType>();
      for (int i = 0; i < str.Length; i++) {
         if (str[i] == string.Empty) {
            continue;
         }
         GameManager.eventType typ = GameManager.instance.eventDictionary[str[i]];
         boo.Add(typ);
      }

      // Each effect is switched only when its current state differs, so repeated calls leave
      // active effects alone and spawn no new smoke.
      foreach (var i in particleDic) {
         if (boo.Contains(i.Key)) {
            if (!i.Value.activeSelf) {
               i.Value.SetActive(true);
            }
         }
         else {
            if (i.Value.activeSelf) {
               i.Value.SetActive(false);

               // Smoke appears only when a FIRE or FROZEN effect goes from active to inactive, and
               // it is added as a new child at the section's local origin.
               if (i.Key == GameManager.eventType.FIRE ||
                  i.Key == GameManager.eventType.FROZEN) {
                  GameObject smokeevent = Instantiate(smoke, transform);
                  smokeevent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
               }
            }
         }
      }
   }
   public void FireInSection() {

   }
   public void FrozenInSection() {

   }

   public void DarkInSection() {

   }

   public void AllParticleDeactive() {
      foreach (var i in particle) {
         i.obj.SetActive(false);
      }
   }

   public void NormalInSection() {
      // Calls AllParticleDeactive directly instead of MapParticle, so clearing fire or frost this
      // way spawns no smoke.
      data.state = string.Empty + GameManager.eventType.NORMAL.ToString();
      AllParticleDeactive();
   }

   public void ExplosionStart() {
      explosionSound.Play();
      explosion.GetComponent<ParticleSystem>().Play();
   }

   public void BattleStart() {
      // Only the first of overlapping battles plays BattleStart; for example, two calls leave a
      // count of 2 and play one animation.
      if (battleAnimation.Count == 0) {
         battleAnimation.Push(true);
         battle.Play("BattleStart");
      }
      else {
         battleAnimation.Push(true);
      }
   }

   public void BattleEnd() {
      if (battleAnimation.Count > 0) {
         // The pop is guarded, so extra BattleEnd calls do not throw on an empty stack.
         battleAnimation.Pop();
      }
      if (battleAnimation.Count == 0) {
         battle.Play("BattleEnd");
      }
      // Runs after every end, so the animation is ended and the count reset whenever no Stats
      // remain, even if starts outnumbered ends.
      NoPeople();
   }

   public void NoPeople() {
      // GetComponentsInChildren also searches this object itself and, by default, skips inactive
      // children.
      Stats[] Peoples = GetComponentsInChildren<Stats>();
      Debug.LogWarning(Peoples.Length);
      if (Peoples.Length == 0) {
         battleAnimation.Clear();
         battle.Play("BattleEnd");
      }
   }

   public void OnPointerClick(PointerEventData eventData) {
      Debug.LogWarning(data.floor + " , " + data.section);
      // GameManager decides what to show; the tutorial step is advanced only while the tutorial
      // flag is set.
      GameManager.instance.ShowSectionInfo(this);
      if (GameManager.tutorial) {
         Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_SectionInfo);
      }
   }
}
