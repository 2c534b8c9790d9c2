using UnityEngine;
using System.Collections.Generic;

public class BuffManager : MonoBehaviour {


    public static BuffManager instance = null;
    public static Dictionary<Buff.BuffType, GameObject> buffList = new Dictionary<Buff.BuffType, GameObject>();

    private void Start()
    {
        BuffManager.instance = this;


        // Every prefab in this folder must carry a Buff component; a later prefab of the same type
        // replaces an earlier one.
        Object[] buffs = Resources.LoadAll("Buff/Prefabs");

    
        foreach (GameObject o in buffs)
        {
            // The static map outlives the scene: a reloaded scene's Start replaces the entries with
            // its own prefabs instead of throwing on duplicate keys.
            buffList[o.GetComponent<Buff>().type] = o;
        }


    }


   

}
