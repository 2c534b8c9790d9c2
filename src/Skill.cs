/*
 * Serializable skill definition edited in the inspector. It holds animation data, timing and
 * SkillCasting entries. RangeAttack reads a SkillCasting to decide a skill's damage, buffs and
 * projectile travel.
 */
using UnityEngine;

[System.Serializable]
public class Skill 
{
    #region PUBLIC_ENUM
    public enum AttackType
    {
        MELEE, RANGE, Charge
    }

    public enum SkillType
    {
        ATTACK, EVENT, SKILL
    }

    public enum SkillTarget
    {
        Enemy, Ally, Self, Parent, AllAlly, AllEnemy
    }

    /// <summary>
    /// RangeAttack turns these into damage. With attValue 10 and value 2: ADD gives 12, MULTI gives
    /// 20, FIX gives 2. CURRENTPERCENT multiplies the target's current HP, and SHIELDPERCENT adds
    /// the attacker's GUARD value times value.
    /// </summary>
    public enum SkillValueType
    {
        ADD, MULTI, FIX, CURRENTPERCENT, SHIELDPERCENT
    }

    public enum SkillOrNormal
    {
        NORMAL, SKILL, AFTERSKILL
    }
    /// <summary>
    /// In RangeAttack, AllTarget buffs the target's whole side and All buffs every character
    /// FindAllCharacter returns.
    /// </summary>
    public enum SkillBuffTarget
    {
        Self, Target, AllTarget, AllAlly, All
    }
    
    #endregion

    #region PUBLIC_VALUE
    [Header("Skill Animation")]
    public string skillName;
    public string animationName;

    public AttackType attType;
    public SkillOrNormal skillOrNormal;

    public float[] SkillTime;
    public float endTime;
    public float skillFPS;
    public SkillTarget target;
    public SkillCasting[] casting;
    public int castingIndex;


    
    [System.Serializable]
    public struct SkillCasting
    {
        public SkillTarget target;
        public SkillValueType valueType;

        public float value;
        public float buffTime;
        public float buffValue;
        public int buffCount;
        public Buff.BuffType buff;
        public SkillBuffTarget buffTarget;
        public SkillType skillType;

        [Header("Prefab")]
        public Transform rangeLoc;
        public GameObject rangePrefab;
        public Transform shellLoc;
        public Transform shotLoc;
        public GameObject shot;
        public GameObject shell;

        public Transform floor;
        
        [Header("Sound")]
        public AudioClip[] clips;

        [Header("Range")]
        public BulletData bulletData;
        
        [Header("Attack Type")]
        public float criticalPer;

        [Header("Event")]
        public GameManager.eventType eventSkill;
        public GameManager.EventSend eventSend;
        public GameManager.DB eventDB;
        public GameManager.EventDistrict eventDistrict;
    }
    #endregion

    #region TEXTAREA
    [TextArea]
    public string desc;
    #endregion

    #region PUBLIC_METHOD
    #endregion

    #region PRIVATE_METHOD
    #endregion
}
