/*
 * An Orb is a Stats that floats above its parent character and casts skills from its own skill
 * dictionary. A cast is triggered by its ActionCondition: every actionTime seconds, when
 * AttackType reports a hit dealt, when DamageType reports damage taken, or after a count of hits
 * shown as a ring of tick images. OrbOperation starts Operation, which grows the orb in over one
 * second. It then loops while the parent lives and the battle runs, passing queued skills one at a
 * time to SkiilAnimation, and finally shrinks the orb out. Count rings are clones of
 * CountImagePerent kept in nextCountImagePool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Orb : Stats
{
    public enum ActionCondition
    {
        Time,
        Deal,
        Damage,
        HitCount
    }
    public List<Stats> target;
    public ActionCondition what;
    public Item.ItemType type;
    /// <summary>
    /// Hits counted toward the next HitCount trigger. This resets to 0 once the orb fires.
    /// </summary>
    public int currentCount = 0;
    public int actionCount;
    public float actionTime;
    /// <summary>
    /// Stays false until the grow-in finishes. OrbAction ignores all triggers before then.
    /// </summary>
    bool isOperation = false;
    [Header("Count")]
    List<IEnumerator> CountAnimPool;
    List<GameObject> CountPool;
    public Transform CountImagePerent;
    public Transform CurrentCountParent;
    public GameObject CountPrefab;
    public GameObject CountEffect;
    [Header("Time")]
    public Image TimerImage;
    List<GameObject> nextCountImagePool = new List<GameObject>();
    /// <summary>
    /// Requires parent to be set before Operation starts. It pre-creates five inactive ring clones,
    /// but only while the pool is empty, so repeated calls do not enlarge it.
    /// </summary>
    public void OrbOperation()
    {
        if (parent != null)
        {
            StartCoroutine(Operation(this));
        }

        if (nextCountImagePool.Count == 0 && CountImagePerent != null)
        {
            for (int i = 0; i < 5; ++i)
            {
                GameObject obj = Instantiate(CountImagePerent.gameObject, transform);
                nextCountImagePool.Add(obj);
                obj.SetActive(false);
            }
        }
    }
    public void OrbAction()
    {
        if (isOperation)
        {
            switch (type)
            {
                case Item.ItemType.BLUEORB:
                    // Guard's buffValue carries the parent's level as a bonus. The old level is
                    // subtracted and the new one added. For example, a level change from 2 to 5
                    // turns a buffValue of 10 into 13.
                    if (this.data.level != parent.data.level)  
                    {
                        mySkillDictionary["Guard"].casting[0].buffValue -= this.data.level;
                        this.data.level = parent.data.level;
                        mySkillDictionary["Guard"].casting[0].buffValue += this.data.level;
                    }
                    var skill = mySkillDictionary["Guard"];
                    // Each Guard trigger resets its bullet to a single shot at a 15 degree angle
                    // before queueing it.
                    skill.casting[0].bulletData.multiShot = 1;
                    skill.casting[0].bulletData.angle = 15f;
                    skillQue.Enqueue(skill);
                    break;
                case Item.ItemType.REDORB:
                    if (this.data.level != parent.data.level)
                    {
                        // Attack's value keeps the parent's level the same way Guard's buffValue
                        // does.
                        mySkillDictionary["Attack"].casting[0].value -= this.data.level;
                        this.data.level = parent.data.level;
                        mySkillDictionary["Attack"].casting[0].value += this.data.level;
                    }
                    skillQue.Enqueue(mySkillDictionary["Attack"]);
                    break;
                case Item.ItemType.WINTERORB:
                    skillQue.Enqueue(mySkillDictionary["WinterOn"]);
                    break;
                // TRIPLEORB queues Attack without syncing the level.
                case Item.ItemType.TRIPLEORB:

                    skillQue.Enqueue(mySkillDictionary["Attack"]);
                    break;
            }
        }
    }
    /// <summary>
    /// Returns the last inactive ring found, or clones a new one when every ring is in use. The
    /// ring is activated before it is returned.
    /// </summary>
    public Transform GetCountImagePool()
    {
        GameObject obj = null;
        for (int i = 0; i < nextCountImagePool.Count; ++i)
        {
            if (!nextCountImagePool[i].activeSelf)
            {
                obj = nextCountImagePool[i];
            }
        }
        if (obj == null)
        {
            obj = Instantiate(CountImagePerent.gameObject, transform);
            nextCountImagePool.Add(obj);
        }
        obj.SetActive(true);
        return obj.transform;
    }
    /// <summary>
    /// For HitCount, the ring is built on the first hit after a reset. It holds actionCount ticks
    /// rotated evenly, so 4 ticks sit at 0, -90, -180 and -270 degrees.
    /// </summary>
    public void AttackType()
    {
        if(what == ActionCondition.Deal)
        {
            OrbAction();
        }
        if (what == ActionCondition.HitCount)
        {
            if (CountPool == null)
            {
                if (CountAnimPool == null)
                {
                    CountAnimPool = new List<IEnumerator>();
                }
                if(CurrentCountParent == null)
                {
                    CurrentCountParent = GetCountImagePool();
                }
                CountPool = new List<GameObject>();
                for (int i = 0; i < actionCount; ++i)
                {
                    GameObject obj = Instantiate(CountPrefab, CurrentCountParent);
                    obj.transform.rotation = Quaternion.Euler(0, 0, 360f / actionCount * -i);
                    CountPool.Add(obj);
                    CountAnimPool.Add(null);
                    obj.SetActive(false);
                }
            }

            // Ticks 0 to currentCount-1 are shown. CountEffect spawns on every shown tick each
            // hit, and only the newest tick restarts its pop animation.
            currentCount += 1;
            for (int i = 0; i < CountPool.Count; ++i)
            {
                if (currentCount > i)
                {
                    CountPool[i].SetActive(true);
                    if (CountEffect != null)
                    {
                        Instantiate(CountEffect, CountPool[i].transform);
                    }
                    if (CountAnimPool[i] == null && i == currentCount - 1)
                    {
                        CountAnimPool[i] = CountAnimation(CountPool[i].transform);
                        StartCoroutine(CountAnimPool[i]);
                    }
                    else if (i == currentCount - 1)
                    {
                        StopCoroutine(CountAnimPool[i]);
                        CountAnimPool[i] = CountAnimation(CountPool[i].transform);
                        StartCoroutine(CountAnimPool[i]);
                    }
                }
                else
                {
                    CountPool[i].SetActive(false);
                }
            }

            // The orb fires on hit actionCount + 1. With actionCount 4, all four ticks show after
            // four hits, and the fifth hit triggers OrbAction.
            if (actionCount < currentCount)
            {
                currentCount = 0;
                OrbAction();
                GameObject g = CurrentCountParent.gameObject;
                // The lists are copied so the fade-out coroutine owns the finished ring. Meanwhile
                // the fields reset, and the next hit builds fresh ticks on a newly taken ring.
                List<GameObject> pool = new List<GameObject>(CountPool);
                List<IEnumerator> anim = new List<IEnumerator>(CountAnimPool);
                StartCoroutine(CountEndAnimation(g, pool, anim));
                CurrentCountParent = GetCountImagePool();
                CountPool = null;
                CountAnimPool = null;
            }
        }
    }
    public void DamageType()
    {
        if (what == ActionCondition.Damage)
        {
            OrbAction();
        }
    }
    /// <summary>
    /// from is the orb itself. It is passed in, so the loop reads its skill queue and attack flags
    /// through it.
    /// </summary>
    IEnumerator Operation(Stats from)
    {
        float time = 1.0f;
        float els = 0.0f;
        var img = GetComponent<Image>();
        Vector3 originalScale = new Vector3(0.5f, 0.5f, 0.5f);
        while (els < time)
        {
            els += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, originalScale, els / time);
            img.color = new Color(1, 1, 1, Mathf.Lerp(0, 1f, els / time));
            // Slides the orb's parent transform from the origin to a point above the character.
            // The x comes from the character's container, and y is the character height + 2 + the
            // HP bar height.
            transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(Vector2.zero, new Vector2(parent.transform.parent.GetComponent<RectTransform>().anchoredPosition.x, parent.GetComponent<RectTransform>().rect.height + 2 + parent.hpBar.GetComponent<RectTransform>().rect.height), els / time);
            yield return null;
        }
        img.color = new Color(1, 1, 1, Mathf.Lerp(0, 1f, 1));
        els = 0;
        isOperation = true;
        // Runs until the parent dies or the battle ends, or breaks early when there are no
        // targets.
        while (parent.condition != Condition.Die && !parent.battleEnd)
        {
            if(what == ActionCondition.Time)
            {
                els += Time.deltaTime;
                if(els > actionTime)
                {
                    OrbAction();
                    els = 0;
                }
                if (TimerImage != null)
                {
                    // The fill shows progress toward the next timed trigger as els / actionTime.
                    TimerImage.fillAmount = Mathf.Lerp(0, 1f, els / actionTime);
                }
            }
            if (what == ActionCondition.HitCount && CurrentCountParent != null)
            {
                // The hit-count ring turns 0.5 degrees each frame, so its speed depends on the
                // frame rate.
                CurrentCountParent.rotation = Quaternion.Euler(CurrentCountParent.eulerAngles - new Vector3(0, 0, 0.5f));
            }
            if (target.Count == 0)
                break; 
            int dead = 0;
            foreach (var item in target)
            {
                if(item.condition == Condition.Die && item.isDieAnimationEnd)
                {
                    dead++;
                }
                if (dead == target.Count)
                    break;
            }

            // Takes at most one skill per pass. When the queue is empty, the attack is marked
            // finished so the wait below passes at once.
            from.isAttackEnd = false;
            if (from.skillQue.Count > 0)
            {
                from.SkiilAnimation(from.skillQue.Dequeue());
            }
            else
            {
                from.isAttackEnd = true;
            }
            // Waits until the skill has finished, no charge is pending and the orb is not moving,
            // or until the battle ends.
            yield return new WaitUntil(() => from.isAttackEnd && from.charge == null && !from.isMove || parent.battleEnd);
            yield return null;
        }
        time = 1.0f;
        els = 0.0f;
        while (els < time)
        {
            els += Time.deltaTime;
            transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, els / time);
            img.color = new Color(1, 1, 1, Mathf.Lerp(1, 0f, els / time));
            transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(new Vector2(parent.transform.parent.GetComponent<RectTransform>().anchoredPosition.x, parent.GetComponent<RectTransform>().rect.height + 2 + parent.hpBar.GetComponent<RectTransform>().rect.height), Vector2.zero, els / time);
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Over 0.3 seconds, the finished ring grows toward 1.5 and its ticks fade out. The ticks are
    /// then destroyed, and the ring is reset to scale 1 and deactivated so GetCountImagePool can
    /// reuse it.
    /// </summary>
    IEnumerator CountEndAnimation(GameObject g, List<GameObject> countPool, List<IEnumerator> countAnimPool)
    {
        float time = 0.3f;
        float els = 0.0f;
        while (els < time)
        {
            els += Time.deltaTime;
            // The Lerp starts from the current scale each frame, so growth eases in rather than
            // following a straight line.
            g.transform.localScale = Vector3.Lerp(g.transform.localScale, new Vector3(1.5f, 1.5f, 1.5f), els / time);
            for (int i = 0; i < countPool.Count; ++i)
            {
                countPool[i].GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Lerp(1, 0f, els / time));
            }
            yield return null;
        }
        for (int i = 0; i < countPool.Count; ++i)
        {
            Destroy(countPool[i]);
        }
        g.transform.localScale = new Vector3(1, 1, 1);
        g.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// A tick pops from scale 1.5 down to 1 over 0.3 seconds. Each new hit restarts this animation
    /// on the newest tick.
    /// </summary>
    IEnumerator CountAnimation(Transform g)
    {
        float time = 0.3f;
        float els = 0.0f;
        while (els < time)
        {
            els += Time.deltaTime;
            g.localScale = Vector3.Lerp(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(1f, 1f, 1f), els / time);
            yield return null;
        }
        yield return null;
    }
}
