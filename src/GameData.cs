using UnityEngine;
using System;

[Serializable]
public class GameData
{
    public int towerId;
    public int floor;
    public int section;
    public string state;
    public GameManager.DB isNeedDB;
    public GameManager.EventSend send;
    public string userId;
    public bool isOldPlayer;
    public int characterStyle;
    public string style;
    public string targetId;
    public int value;
    public string time;
}
