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
            // Dictionary.Add throws if two prefabs have the same CardType. A second Start run also
            // throws, because the map is never cleared.
            cardList.Add(item.GetComponent<Card>().type, item);
        }
    }
}
