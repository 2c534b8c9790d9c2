/*
 * Holds the UI widgets and the Stats reference for one player row in the section info list.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectionInfo : MonoBehaviour {

   public Image playerImg;
   public Text userId;
   public Stats player;
}
