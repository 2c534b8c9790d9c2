/*
 * Serializable tower section record: position, state, target, and monsters with level and count
 * ranges.
 */
using UnityEngine;
using System;
[Serializable]
public class TowerData
{
    public string style;
    public int towerId;
    public int floor;
    public int section;
    public string state;
    public string targetID;

    public string monsters;
    public int minLv;
    public int maxLv;
    public int minCount;
    public int maxCount;
}
