/*
 * Serializable tower record with name, floor count, rewards, clear state and description.
 */
using System;

[Serializable]
public class MapData
{
    public int towerId;
    public string towerName;
    public int maxFloor;
    public int rewardGold;
    public int rewardItem;
    public bool clear;
    public string clearId;
    public string desc;
}
