/*
 * Serializable base values for HP, mental, attack, defence, attack speed and critical.
 */
using System;

[Serializable]
public class LevelData
{
    public float IMaxHP;
    public float IMaxMental;
    public float IAtt;
    public float IDef;
    public float IAttSpeed;
    public float ICritical;
}
