/*
 * Applies buffs to characters and mirrors them into icon grids. GetBuff, DeActiveBuff and DropBuff
 * change a caller-owned dictionary of live Buff objects. When the target is the Stats currently
 * shown as player or monster in battle, they then sync that battle grid through UICopyBuff and
 * refresh its info panel if it is open. InitBuff rebuilds a grid from scratch, while UICopyBuff
 * only adds missing types and removes stale ones. Grid cell sizes are set two frames after Start,
 * once the layout has a width.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuffUI : MonoBehaviour, IPointerClickHandler {

    public bool isUI;
    public bool isPlayerUI;

    /// <summary>
    /// Display copies shown in this grid, one per buff type, kept in step with a source dictionary
    /// by InitBuff and UICopyBuff.
    /// </summary>
    public Dictionary<Buff.BuffType, Buff> exposeBuff = new Dictionary<Buff.BuffType, Buff>();

    // Use this for initialization
    void Start () {
        StartCoroutine(Wait());
    }

    public void InitBuff<T>(T target, Dictionary<Buff.BuffType, Buff> myBuff)
    {

        exposeBuff.Clear();

        // Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
        // and every old child is reached.
        for(int i =0; i < transform.childCount; i++)
        {
            Destroy( transform.GetChild(i).gameObject);
        }

        foreach (KeyValuePair<Buff.BuffType, Buff> k in myBuff)
        {

            // Throws KeyNotFoundException when a type has no prefab registered in
            // BuffManager.buffList.
            GameObject brFab = Instantiate(BuffManager.buffList[k.Key], transform);

            Buff script = brFab.GetComponent<Buff>();

            exposeBuff.Add(k.Key, script);

            // The copy starts from the source's current value, time, count and elapsed time rather
            // than the prefab defaults, and CopyBuff then receives the source Buff itself.
            script.value    = k.Value.value;
            script.time     = k.Value.time;
            script.count    = k.Value.count;
            script.els      = k.Value.els;
            script.type     = k.Key;
            script.CopyBuff(k.Value);

        }

    }

    /// <summary>
    /// Syncs the grid with myBuff in two passes: it adds a copy for each type it lacks, then
    /// removes copies whose type is gone. Copies of types already shown are not refreshed. Example:
    /// grid {FIRE, FROZEN} and source {FROZEN, GLUE} adds GLUE, then deletes FIRE, leaving {FROZEN,
    /// GLUE}.
    /// </summary>
    public void UICopyBuff<T>(T target, Dictionary<Buff.BuffType, Buff> myBuff)
    {

        foreach (KeyValuePair<Buff.BuffType, Buff> k in myBuff)
        {

            if (exposeBuff.ContainsKey(k.Key) == false)
            {
                GameObject brFab = Instantiate(BuffManager.buffList[k.Key], transform);

                Buff script = brFab.GetComponent<Buff>();

                exposeBuff.Add(k.Key, script);

                script.value = k.Value.value;
                script.time = k.Value.time;
                script.count = k.Value.count;
                script.els = k.Value.els;
                script.type = k.Key;
                script.CopyBuff(k.Value);
            }
        }


        // Stale entries are gathered first and removed afterwards, because removing from
        // exposeBuff while enumerating it would throw InvalidOperationException.
        List<Buff> dltBuff = new List<Buff>();

        foreach (KeyValuePair<Buff.BuffType, Buff> k in exposeBuff)
        {

            bool check = true;

            foreach (KeyValuePair<Buff.BuffType, Buff> n in myBuff)
            {

                if (k.Key == n.Key)
                {
                    check = false;
                    break;
                }

            }


            if(check == true)
            {
                dltBuff.Add(k.Value);
            }
        }




        for (int i = 0; i < dltBuff.Count; i++)
        {
            // Lookup uses each copy's type field, which was set to its dictionary key when the
            // copy was made.
            Destroy(exposeBuff[dltBuff[i].type].gameObject);
            exposeBuff.Remove(dltBuff[i].type);
        }
    }





    /// <summary>
    /// A zero count, value or time means the default: one stack, the prefab's addValue, or the
    /// prefab's time. A new type is instantiated under this object, stored in myBuff and activated.
    /// An existing type stacks when maxCount is zero (no cap) or the new total stays within
    /// maxCount. Otherwise count is clamped to maxCount, els is set to 0 and ActiveBuff is not
    /// called. Example: maxCount 3, count 2, adding 2 gives 4 &gt; 3, so count becomes 3.
    /// </summary>
    public void GetBuff<T>(Buff.BuffType type, T target, Dictionary<Buff.BuffType, Buff> myBuff, string caster, float time, float value, int count)
    {

        int buffCount;
        if (count != 0)
            buffCount = count;
        else
            buffCount = 1;

        float buffValue;
        if (value !=0)
            buffValue = value;
        else
            buffValue = BuffManager.buffList[type].GetComponent<Buff>().addValue;

        float buffTime;
        if (time != 0)
            buffTime = time;
        else
            buffTime = BuffManager.buffList[type].GetComponent<Buff>().time;


        if (myBuff.ContainsKey(type) == false)
        {
            GameObject brFab = Instantiate(BuffManager.buffList[type], transform);
            myBuff.Add(type, brFab.GetComponent<Buff>());
            // The stacks are added to the count the prefab starts with rather than replacing it.
            myBuff[type].count += buffCount;
            myBuff[type].time = buffTime;
            myBuff[type].caster = caster;

            myBuff[type].ActiveBuff(target, buffValue);
        }
        else
        {

            if (myBuff[type].maxCount == 0 || myBuff[type].count + buffCount <= myBuff[type].maxCount)
            {
                myBuff[type].count += buffCount;
                myBuff[type].time = buffTime;
                myBuff[type].caster = caster;

                myBuff[type].ActiveBuff(target, buffValue);

            }
            else
            {

                myBuff[type].count = myBuff[type].maxCount;
                myBuff[type].time = buffTime;
                myBuff[type].els = 0;
                myBuff[type].caster = caster;
            }


        }

        // Any other kind of target has its myBuff changed, but no battle grid is updated.
        if(target.GetType().IsSubclassOf(typeof(Stats)) == true || target.GetType().Equals(typeof(Stats)) == true)
        {
            // Only the player and monster currently shown in battle have grids; buffs on any other
            // Stats change without a UI update.
            if (target as Stats == BattleManager.currentAnimationPlayerObject)
            {
                BattleManager.instance.playerBuff.UICopyBuff(target as Stats, myBuff);

                //전투 상태창 + 현재 내 상태창이 켜져있으면 버프 최신화
                if (BattleManager.instance.playerBuffInfo.gameObject.activeSelf == true)
                {
                    BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.playerBuffInfo);
                }
            }
            else if(target as Stats == BattleManager.currentAnimationMonsterObject)
            {
                BattleManager.instance.monsterBuff.UICopyBuff(target as Stats, myBuff);

                if (BattleManager.instance.monsterBuffInfo.gameObject.activeSelf == true)
                {
                    BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.monsterBuffInfo);
                }
            }
        }

    }

    /// <summary>
    /// Passes count stacks (one when count is zero) to the buff's own DeActiveBuff and leaves
    /// myBuff untouched when the type is absent, then syncs the battle grid as GetBuff does.
    /// </summary>
    public void DeActiveBuff<T>(Buff.BuffType type, T target, Dictionary<Buff.BuffType, Buff> myBuff, int count)
    {

        int buffCount;
        if (count != 0)
            buffCount = count;
        else
            buffCount = 1;


        if (myBuff.ContainsKey(type) == true)
        {
            myBuff[type].DeActiveBuff(target, buffCount);
        }

        if (target.GetType().IsSubclassOf(typeof(Stats)) == true || target.GetType().Equals(typeof(Stats)) == true)
        {
            if (target as Stats == BattleManager.currentAnimationPlayerObject)
            {
                BattleManager.instance.playerBuff.UICopyBuff(target as Stats, myBuff);

                if (BattleManager.instance.playerBuffInfo.gameObject.activeSelf == true)
                {
                    BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.playerBuffInfo);
                }
            }
            else if (target as Stats == BattleManager.currentAnimationMonsterObject)
            {
                BattleManager.instance.monsterBuff.UICopyBuff(target as Stats, myBuff);

                if (BattleManager.instance.monsterBuffInfo.gameObject.activeSelf == true)
                {
                    BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.monsterBuffInfo);
                }
            }
        }

    }

    /// <summary>
    /// Removes a type at once regardless of stacks. The key leaves myBuff before the grid sync, so
    /// UICopyBuff sees the type as gone and drops its icon.
    /// </summary>
    public void DropBuff<T>(Buff.BuffType type, T target, Dictionary<Buff.BuffType, Buff> myBuff)
    {
        if(myBuff.ContainsKey(type) == true)
        {
            if (myBuff[type].targetEffect != null)
                Destroy(myBuff[type].targetEffect);

            Destroy(myBuff[type].gameObject);
            myBuff.Remove(type);
        }

        if (target.GetType().IsSubclassOf(typeof(Stats)) == true || target.GetType().Equals(typeof(Stats)) == true)
        {
            if (target as Stats == BattleManager.currentAnimationPlayerObject)
            {
                BattleManager.instance.playerBuff.UICopyBuff(target as Stats, myBuff);
                if (BattleManager.instance.playerBuffInfo.gameObject.activeSelf == true)
                {
                    BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.playerBuffInfo);
                }
            }
            else if (target as Stats == BattleManager.currentAnimationMonsterObject)
            {
                BattleManager.instance.monsterBuff.UICopyBuff(target as Stats, myBuff);

                if (BattleManager.instance.monsterBuffInfo.gameObject.activeSelf == true)
                {
                    BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.monsterBuffInfo);
                }
            }
        }


    }

    /// <summary>
    /// Destroys every buff object and takes its key out of myBuff.
    /// </summary>
    public void AllDeleteBuff<T>(T target, Dictionary<Buff.BuffType, Buff> myBuff)
    {
        // Keys are copied to a list first so entries can be removed without modifying myBuff while
        // it is enumerated. Unlike DropBuff, this does no grid sync and does not destroy
        // targetEffect.
        List<Buff.BuffType> deleteName = new List<Buff.BuffType>();

        foreach(KeyValuePair<Buff.BuffType, Buff> k in myBuff)
        {
            deleteName.Add(k.Key);
        }

        for (int i = 0; i < deleteName.Count; i++)
        {
            if (myBuff.ContainsKey(deleteName[i]) == true)
            {
                Destroy(myBuff[deleteName[i]].gameObject);
                myBuff.Remove(deleteName[i]);
            }
        }
    }


    /// <summary>
    /// Waits one frame and then for the end of the frame so the RectTransform has its laid-out
    /// width. Battle grids (isUI) fit eight square cells per row and others five, each one unit
    /// smaller to leave room for the 1-unit spacing. Example: width 400 gives 49-unit cells in a
    /// battle grid and 79 elsewhere.
    /// </summary>
    IEnumerator Wait()
    {
        yield return null;
        yield return new WaitForEndOfFrame();


        if(isUI == true)
        {

            GetComponent<GridLayoutGroup>().cellSize = new Vector2(
                GetComponent<RectTransform>().rect.width / 8.0f - 1, GetComponent<RectTransform>().rect.width / 8.0f - 1 );

            GetComponent<GridLayoutGroup>().spacing = new Vector2(1, 1);
        }
        else
        {
            GetComponent<GridLayoutGroup>().cellSize = new Vector2(
             GetComponent<RectTransform>().rect.width / 5.0f - 1, GetComponent<RectTransform>().rect.width / 5.0f - 1);

            GetComponent<GridLayoutGroup>().spacing = new Vector2(1, 1);
        }
        
    }

    /// <summary>
    /// Only battle grids respond; a click opens the monster or player info panel, depending on
    /// isPlayerUI.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isUI == true && isPlayerUI == false)
            BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.monsterBuffInfo);
        else if(isUI == true && isPlayerUI == true)
            BattleManager.instance.ShowBuffInfo(this, BattleManager.instance.playerBuffInfo);
    }
}
