/*
 * Serializable game event record: tower, floor and section, state, user and target ids, a value
 * and time, and DB and send modes.
 */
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
    public GameManager.EventSend send = GameManager.EventSend.SendPositive; //공격형 이벤트, 긍정형 이벤트, 즉각처리 이벤트
    public string userId;
    public bool isOldPlayer;
    public int characterStyle;
    public string style;
    public string targetId;
    public int value;
    public string time;
}
