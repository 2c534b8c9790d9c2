/*
 * StatData with an added UnitType enum and no further fields.
 */
using UnityEngine;
[System.Serializable]
public class UnitData : StatData
{
    public enum UnitType
    {
        KoreaArmy,
    }
}
