/*
 * Serializable attack settings: melee or ranged style, how many bullets fire, their spread angle,
 * and speed and timing values.
 */
using UnityEngine;

[System.Serializable]
public class BulletData
{
    public enum Style
    {
        Meele,
        Range
    }

    public Style style;

    public int multiShot = 1; // extra bullet

    public float angle = 15f; // angle of each bullet

    public float rangeSpeed = 0.05f;
    public float slowSpeed = 0.01f;


    public float slowTime;
    public float perfectAngelTime;
}
