/*
 * Serializable user id, gold, time and new flag; Copy returns a memberwise clone.
 */
using UnityEngine;
using System;

[Serializable]
public class userData
{
    public string userId;
    public int gold;
    public string time;
    public bool isNew;
    public userData Copy()
    {
        return (userData)this.MemberwiseClone();
    }
}
