/*
 * Carries one projectile or instant hit from an attacker (from) to a target (to), then applies
 * damage and buffs when it lands. The spawner calls SetRange right after instantiating, and Start
 * then runs Attack for normal hits or SkillOperation for skills. Both coroutines branch on
 * bulletData.style. Range projectiles drift forward during a slow phase and then home on the
 * target until they are within 0.2 units. Every other style hits at once. A hit spawns the effect
 * through EffectMake, calls from.Deal and destroys this object. Update also destroys it as soon as
 * the attacker is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RangeAttack : MonoBehaviour
{
    #region PUBLIC_VALUE
    [Header("Parent")]
    public RangeType type;
    /// <summary>
    /// The attacker. Damage goes through its Deal method, its characterName is credited for buffs,
    /// and Update destroys the projectile once it becomes null.
    /// </summary>
    public Stats from;
    /// <summary>
    /// Can become null mid-flight when the target is destroyed. The homing branch then stops
    /// steering and flies straight.
    /// </summary>
    public Stats to;

    [Header("Skill")]
    public Skill.SkillCasting skill;

    [Header("Attack")]
    public BulletData bulletData;
    /// <summary>
    /// attValue is the base damage for both paths.
    /// </summary>
    public StatData attackData;

    [Header("Sound, Effect")]
    public GameObject rangeEffect;
    public AudioClip[] rangeSound;

    /// <summary>
    /// Triples the damage. For example, 12 becomes 36.
    /// </summary>
    public bool critical = false;

    #endregion

    #region PUBLIC_ENUM
    public enum RangeType
    {
        ATTACK, SKILL
    }
    #endregion

    #region PUBLIC_METHOD
    /// <summary>
    /// Start runs after the SetRange call made in the same frame as Instantiate, so the coroutines
    /// see the assigned data. Arguments are passed as (to, from) to match the (target, parent)
    /// parameter order.
    /// </summary>
    void Start()
    {
        if (type == RangeType.ATTACK)
        {
            StartCoroutine(Attack(to, from));
        }
        else if(type == RangeType.SKILL)
        {
            StartCoroutine(SkillOperation(to,from));
        }
    }

    /// <summary>
    /// Only stores values. Nothing moves until Start.
    /// </summary>
    public void SetRange(Stats _target, Stats _parent, RangeType _type, bool _critical, BulletData _bulletData, StatData _attackData, Skill.SkillCasting _skill)
    {
        to = _target;
        from = _parent;
        type = _type;
        skill = _skill;
        critical = _critical;
        bulletData = _bulletData;
        attackData = _attackData;
    }
    #endregion

    #region PRIVATE_METHOD
    //Skill
    IEnumerator SkillOperation(Stats target, Stats parent)
    {
        // Stays 0 when no case applies: CURRENTPERCENT without a target, or SHIELDPERCENT without
        // a GUARD buff. The hit then applies buffs but no damage.
        float _dam = 0;

        // With attValue 10: ADD with value 5 gives 15, MULTI with value 1.5 gives 15, and FIX
        // ignores attValue and uses value directly.
        if (skill.valueType == Skill.SkillValueType.ADD)
        {
            _dam = attackData.attValue + skill.value;
        }
        else if (skill.valueType == Skill.SkillValueType.MULTI)
        {
            _dam = attackData.attValue * skill.value;
        }
        else if (skill.valueType == Skill.SkillValueType.FIX)
        {
            _dam = skill.value;
        }
        else if (skill.valueType == Skill.SkillValueType.CURRENTPERCENT)
        {
            if (target != null)
            {
                // Scales with the target's remaining HP. For example, 200 HP with value 0.1 gives
                // 20.
                _dam = target.data.currentHP * skill.value;
            }

        }else if(skill.valueType == Skill.SkillValueType.SHIELDPERCENT)
        {
            if (parent.myBuff.ContainsKey(Buff.BuffType.GUARD))
            {
                // attValue 10, a GUARD value of 50 and a skill value of 0.2 give 10 + 50 × 0.2 =
                // 20.
                _dam = attackData.attValue + (parent.myBuff[Buff.BuffType.GUARD].value * skill.value);
            }
        }

        // The style comes from this component's bulletData, while the slow phase below reads the
        // skill's bulletData.
        switch (bulletData.style)
        {
            case BulletData.Style.Range:
                {
                    yield return null;

                    float els = 0;
                    bool end = false;
                    if (critical)
                    {
                        // Applied after the formula, so it triples every value type, FIX included.
                        _dam *= 3.0f;
                    }

                    // Slow phase. For slowTime seconds the projectile moves slowSpeed per frame
                    // along its own up axis.
                    while(els < skill.bulletData.slowTime)
                    {
                        els += Time.deltaTime;
                        transform.position += transform.transform.up * skill.bulletData.slowSpeed;
                        yield return null;
                    }

                    els = 0;
                    // Homing lerps each frame from this fixed starting rotation, not from the
                    // current one.
                    Quaternion rot = transform.rotation;

                    while (!end)
                    {
                        els += Time.deltaTime;

                        if (target != null)
                        {
                            Vector3 dir = target.transform.position - transform.position;
                            
                            // Atan2 gives the angle from the x axis. Subtracting 90 degrees makes
                            // transform.up, the travel direction, point at the target.
                            float rot_z = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

                            if(bulletData.perfectAngelTime != 0)
                            {
                                // Quaternion.Lerp clamps t. With perfectAngelTime 0.5, the turn is
                                // half done after 0.25 s and fully locked on from 0.5 s.
                                transform.rotation = Quaternion.Lerp(rot, Quaternion.Euler(0, 0, rot_z - 90), els / bulletData.perfectAngelTime);
                            }
                            else
                            {
                                // A zero turn time snaps straight to the target heading and avoids
                                // dividing by zero.
                                transform.rotation = Quaternion.Lerp(rot, Quaternion.Euler(0, 0, rot_z - 90), 1.0f);
                            }
                            
                            // When the target is closer than one step, moving by dir lands exactly
                            // on it instead of overshooting. Speeds are per frame because they are
                            // not scaled by deltaTime.
                            if (dir.magnitude < bulletData.rangeSpeed)
                            {
                                transform.position += dir;
                            }
                            else
                            {
                                transform.position += transform.transform.up * bulletData.rangeSpeed;
                            }
                            
                            yield return null;

                            // The target may be destroyed during the yielded frame, so it is
                            // tested again before use.
                            if (target != null)
                            {
                                if ((transform.position - target.transform.position).magnitude < 0.2f)
                                {
                                    end = true;
                                    
                                    EffectMake(target);

                                    // Buffs apply only when buff is not NORMAL, and each branch
                                    // credits the attacker's characterName.
                                    if (skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.Target)
                                    {
                                        target.GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                                    }
                                    else if (skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.Self)
                                    {
                                        parent.GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                                    }
                                    else if(skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.AllTarget)
                                    {
                                        // AllTarget buffs every character on the target's side:
                                        // Left maps to playerObjects and Right to monsterObjects.
                                        if(target.location == Stats.Location.Left)
                                        {
                                            for(int i = 0; i < BattleManager.instance.playerObjects.Count; i++)
                                            {
                                                BattleManager.instance.playerObjects[i].GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                                            }

                                        }else if(target.location == Stats.Location.Right)
                                        {
                                            for (int i = 0; i < BattleManager.instance.monsterObjects.Count; i++)
                                            {
                                                BattleManager.instance.monsterObjects[i].GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                                            }
                                        }
                                    }
                                    else if(skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.All)
                                    {
                                        // All buffs every character that FindAllCharacter returns.
                                        List<Stats> objcs = BattleManager.instance.FindAllCharacter();
                                        for (int i = 0; i < objcs.Count; i++)
                                        {
                                            objcs[i].GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                                        }
                                    }
                                    
                                    // Skipping zero keeps pure buff skills from calling Deal.
                                    if(_dam != 0)
                                        parent.Deal(target, _dam);

                                    Destroy(this.gameObject);
                                }
                            }
                        }
                        else
                        {
                            // With no target, the projectile keeps flying straight along its
                            // current heading.
                            transform.position += transform.transform.up * skill.bulletData.rangeSpeed;
                        }

                        yield return null;
                    }
                }
                break;
            default:
                // Instant hit with no travel. Both ends must still exist, otherwise the object is
                // just destroyed.
                if (target != null && parent != null)
                {
                    if (critical)
                    {
                        _dam *= 3.0f;
                    }

                    EffectMake(target);

                    if (skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.Target)
                    {
                        target.GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                    }
                    else if (skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.Self)
                    {
                        parent.GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                    }
                    else if (skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.AllTarget)
                    {
                        if (target.location == Stats.Location.Left)
                        {
                            for (int i = 0; i < BattleManager.instance.playerObjects.Count; i++)
                            {
                                BattleManager.instance.playerObjects[i].GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                            }

                        }
                        else if (target.location == Stats.Location.Right)
                        {
                            for (int i = 0; i < BattleManager.instance.monsterObjects.Count; i++)
                            {
                                BattleManager.instance.monsterObjects[i].GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                            }
                        }
                    }else if (skill.buff != Buff.BuffType.NORMAL && skill.buffTarget == Skill.SkillBuffTarget.All)
                    {
                        List<Stats> objcs = BattleManager.instance.FindAllCharacter();
                        for (int i = 0; i < objcs.Count; i++)
                        {
                            objcs[i].GetBuff(skill.buff, parent.data.characterName, skill.buffTime, skill.buffValue, skill.buffCount);
                        }
                    }

                    if (_dam != 0)
                        parent.Deal(target, _dam);
                }

                Destroy(this.gameObject);
                break;
        }
        yield return null;
    }

    /// <summary>
    /// Takes the bottom-left world corner, which is the first entry of GetWorldCorners, and scales
    /// the local rect size. A 100×50 rect with scale (0.01, 0.01) gives a 1×0.5 rect.
    /// </summary>
    public Rect GetWorldRect(RectTransform rt, Vector2 scale)
    {
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);

        Vector3 bottomLeft = corners[0];

        Vector2 scaledSize = new Vector2(scale.x * rt.rect.size.x, scale.y * rt.rect.size.y);

        return new Rect(bottomLeft, scaledSize);
    }


    /// <summary>
    /// Treats position as the top-left corner and draws the four edges right by sizex and down by
    /// sizey.
    /// </summary>
    void DebugDrawColoredRectangle(Vector3 position, float sizex, float sizey, Color color)
    {
        Debug.DrawLine(position, new Vector3(position.x + sizex, position.y, position.z), color);
        Debug.DrawLine(position, new Vector3(position.x, position.y - sizey, position.z), color);

        Debug.DrawLine(new Vector3(position.x, position.y - sizey, position.z), new Vector3(position.x + sizex, position.y - sizey, position.z), color);
        Debug.DrawLine(new Vector3(position.x + sizex, position.y - sizey, position.z), new Vector3(position.x + sizex, position.y, position.z), color);
    }

    //Normal
    IEnumerator Attack(Stats target, Stats parent)
    {
        // Follows the same flow as SkillOperation, but damage is plain attValue, every speed comes
        // from bulletData, and no buffs are applied.
        switch (bulletData.style)
        {
            case BulletData.Style.Range:
                {
                    yield return null;

                    float els = 0;
                    bool end = false;
                    // Damage is fixed before flight, so changes to attackData during travel do not
                    // affect it.
                    float _dam = attackData.attValue;

                    if (critical)
                    {
                        _dam *= 3.0f;
                    }

                    while (els < bulletData.slowTime)
                    {
                        els += Time.deltaTime;
                        transform.position += transform.transform.up * bulletData.slowSpeed;
                        yield return null;
                    }

                    els = 0;
                    Quaternion rot = transform.rotation;
                    while (!end)
                    {
                        els += Time.deltaTime;
                        if (target != null)
                        {
                            Vector3 dir = target.transform.position - transform.position;

                            float rot_z = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

                            if(bulletData.perfectAngelTime != 0)
                            {
                                // Unlike the skill path, this keeps rot's x and y euler angles and
                                // turns only around z.
                                transform.rotation = Quaternion.Lerp(rot, Quaternion.Euler(rot.eulerAngles.x, rot.eulerAngles.y, rot_z - 90), els / bulletData.perfectAngelTime);
                            }
                            else
                            {
                                transform.rotation = Quaternion.Lerp(rot, Quaternion.Euler(rot.eulerAngles.x, rot.eulerAngles.y, rot_z - 90), 1.0f);
                            }

                            if (dir.magnitude < bulletData.rangeSpeed)
                            {
                                transform.position += dir;
                            }
                            else
                            {
                                transform.position += transform.transform.up * bulletData.rangeSpeed;
                            }
                            
                            yield return null;

                            if (target != null)
                            {
                                if ((transform.position - target.transform.position).magnitude < 0.2f && target != null)
                                {
                                    end = true;
                                    EffectMake(target);
                                    
                                    // Deal is called even when the damage is zero.
                                    parent.Deal(target, _dam);
                                    Destroy(this.gameObject);
                                }
                            }
                        }
                        else
                        {
                            transform.position += transform.transform.up * bulletData.rangeSpeed;
                        }

                        yield return null;
                    }
                }
                break;
            default:
                {
                    if (target != null && parent != null)
                    {
                        float _dam = attackData.attValue;
                        if (critical)
                        {
                            _dam *= 3.0f;
                        }

                        EffectMake(target);

                        // Applied instantly, in the same frame as Start's first run of the
                        // coroutine.
                        parent.Deal(target, _dam);
                    }

                    Destroy(gameObject);
                }
                break;
        }
        
        yield return null;
    }

    /// <summary>
    /// Parenting to the target makes the effect follow it. Zeroing anchoredPosition3D places it on
    /// the target's anchor, so the prefab needs a RectTransform.
    /// </summary>
    public void EffectMake(Stats target)
    {
        if (rangeEffect != null)
        {
            GameObject ob = Instantiate(rangeEffect, target.transform);
            ob.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

            if(rangeSound.Length > 0)
                MapAudio.instance.StartUISound(rangeSound[UnityEngine.Random.Range(0, rangeSound.Length)]);
        }
    }

    /// <summary>
    /// Removes projectiles whose attacker has been destroyed, even mid-flight, so they never reach
    /// Deal.
    /// </summary>
    private void Update()
    {
        if(from == null)
        {
            Destroy(this.gameObject);
        }
    }
    #endregion
}
