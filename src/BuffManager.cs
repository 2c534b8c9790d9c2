using UnityEngine;
using System.Collections.Generic;

public class BuffManager : MonoBehaviour {


    public static BuffManager instance = null;
    public static Dictionary<Buff.BuffType, GameObject> buffList = new Dictionary<Buff.BuffType, GameObject>();

    private void Start()
    {
        BuffManager.instance = this;


        // Every prefab in this folder must carry a Buff component; Add throws if two prefabs share
        // a type.
        Object[] buffs = Resources.LoadAll("Buff/Prefabs");

    
        foreach (GameObject o in buffs)
        {
            // The static map is never cleared, so running Start a second time throws on duplicate
            // keys.
            buffList.Add(o.GetComponent<Buff>().type, o);
        }


    }


   

}
