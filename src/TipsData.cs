/*
 * Serializable tip: a number and its description text.
 */
using UnityEngine;
using System;

[Serializable]
public class TipsData
{
    public int number;
    public string desc;
}
