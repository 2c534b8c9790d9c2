using UnityEngine;
using System.Collections.Generic;
public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every CardManager and survives scene loads.
    /// </summary>
    public static Dictionary<Card.CardType, GameObject> cardList = new Dictionary<Card.CardType, GameObject>();

    private void Start()
    {
        var obj = Resources.LoadAll("Card/Prefabs");
        foreach (GameObject item in obj)
        {
            // A later prefab of the same CardType replaces the earlier one, so a reloaded scene's
            // Start refills the static map with its own prefabs.
            cardList[item.GetComponent<Card>().type] = item;
        }
    }
}
