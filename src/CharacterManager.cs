/*
 * Holds two static lookup tables that any code can read: character entries keyed by character, and
 * pay options keyed by pay type. Both are copied from inspector arrays in Start, and Start also
 * records the component as instance. DataCome later pushes loaded StatData onto the Stats
 * component under each registered prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CharacterManager : MonoBehaviour
{
    /// <summary>
    /// Rarity tier of a character; SelectCharacter maps each tier to a name colour.
    /// </summary>
    public enum EpicType
    {
        Normal,
        Magic,
        Stronger,
        Legend,
        Honor
    }
    public enum PayType
    {
        _100G,
        _250G,
        _500G
    }
   
    /// <summary>
    /// Links a character key to its rarity and its prefab, whose children carry the Stats component
    /// read elsewhere.
    /// </summary>
    [System.Serializable]
    public struct CharacterStatus
    {
        public StatData.Character character;
        public EpicType epic;
        public GameObject playerPrefab;
        
    }
    /// <summary>
    /// One pay option keyed by its PayType, with a sprite, a description and two percentage tables.
    /// </summary>
    [System.Serializable]
    public struct PayStatus
    {
        public int amount;
        public PayType type;
        public Sprite img;
        [TextArea]
        public string desc;
        public CharacterPercentage[] typePercentages;
        public CharacterNumPercantage[] numPercantage;
    }
    [System.Serializable]
    public struct CharacterPercentage
    {
        public EpicType type;
        public float percent;

    }
    [System.Serializable]
    public struct CharacterNumPercantage
    {
        public int number;
        public float percent;
    }
    /// <summary>
    /// These tables are static and are filled in Start; a second Start (a reloaded scene) or a
    /// duplicate key in the arrays replaces the entry.
    /// </summary>
    public static Dictionary<StatData.Character, CharacterStatus> characterList = new Dictionary<StatData.Character, CharacterStatus>();
    public static Dictionary<PayType, PayStatus> payList = new Dictionary<PayType, PayStatus>();
   
    public CharacterStatus[] status;
    public PayStatus[] payStatus;
    public static CharacterManager instance = null;
    /// <summary>
    /// Both tables are filled here and not in Awake, so lookups from other components' Awake see
    /// tables that are empty or left from an earlier load.
    /// </summary>
    void Start()
    {
        instance = this;
        foreach (var x in status)
        {
            characterList[x.character] = x; // a reloaded scene replaces its entries
        }
        foreach(var a in payStatus)
        {
            payList[a.type] = a;
        }
    }
    /// <summary>
    /// Entries whose character has no registered prefab are skipped, and the StatData is set on the
    /// Stats found under that prefab.
    /// </summary>
    public void DataCome(StatData[] data)
    {
        for(int i = 0; i < data.Length; i++)
        {
            var cur = data[i];
            if (characterList.ContainsKey(cur.character))
            {
                characterList[cur.character].playerPrefab.GetComponentInChildren<Stats>().data = data[i];
            }
            
        }
    }
}
