/*
 * Serializable stats for a character: its kind and grade, tower position, owner, experience and
 * gold, the IMaxHP to ICritical values, and current status such as HP, mental, level and attack.
 * Copy returns an independent duplicate of all these values.
 */
using UnityEngine;

[System.Serializable]
public class StatData
{
    public enum Character
    {
        GreenSlime,
        RedBird,
        FireMan,
        RedSlime,
        CrazyMan,
        FIGHTER,
        HUNTER,
        TRIBE,
        ARMY,
        ARMY_U,
        Begger,
        Wolf,
        SHIELDMAN,
        PurpleSlime,
        PurpleSlime_U,
        IntendSoldier,
    }

    public Character character;

    public enum CharacterGrade
    {
        VERYWEAK,
        WEAK,
        NORMAL,
        STRONG
    }
    public CharacterGrade characterGrade;
    public int curFloor;
    public int curSection;

    public string userId;
    public string characterName;
    public int Agro;
    public float exp;
    public int gainGold;
    public string description;
    public float curExp;
    public int gold;

    public float IMaxHP;
    public float IMaxMental;
    public float IAtt;
    public float IDef;
    public float IAttSpeed;
    public float ICritical;

    //status

    public float maxHP = 100f;
    /// <summary>
    /// Current values start equal to the maximums, so a new instance begins at full HP and mental.
    /// </summary>
    public float currentHP = 100f;
    public float maxMenTal = 100f;
    public float currentMental = 100f;

    public int level = 1;
    public float attValue = 10f;
    public float defValue = 1f;
    public float attSpeed = 1f;

    public float criticalPer = 10f;
    public float accuracy = 1f;

    public float maxExp = 20f;

    public float size = 1f;

    /// <summary>
    /// MemberwiseClone copies every field, and all fields are values or immutable strings, so the
    /// copy can be changed without touching the original.
    /// </summary>
    public StatData Copy()
    {
        return (StatData)this.MemberwiseClone();
    }
}
