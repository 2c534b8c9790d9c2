/*
 * Lists the players in a section as rows instantiated from a prefab under panel, keyed by user id
 * so that each user gets one row. Clicking the panel outside tutorial mode removes every row and
 * hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SectionInfoPanel : MonoBehaviour, IPointerClickHandler
{
   public GameObject panel;
   public GameObject element;
   public Section section;
   public Dictionary<string, SectionInfo> infoDictionary = new Dictionary<string, SectionInfo>();

   private void OnEnable() {
      // Each grid cell spans the full width and a third of the panel height, but is never shorter
      // than 70; for example, height 300 gives 100 and height 150 gives 70.
      if (this.GetComponent<RectTransform>().rect.height / 3 > 70) {
         panel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(this.GetComponent<RectTransform>().rect.width, this.GetComponent<RectTransform>().rect.height / 3);
      }
      else {
         panel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(this.GetComponent<RectTransform>().rect.width, 70f);
      }
   }

   public void CreateElements(string userId, Stats player) {
      // A repeated userId is ignored, which keeps the row and Stats from the first call.
      if (!infoDictionary.ContainsKey(userId)) {
         GameObject tmp = Instantiate(element, panel.transform);
         SectionInfo info = tmp.GetComponent<SectionInfo>();

         info.userId.text = userId;
         info.playerImg.sprite = player.img;
         info.player = player;
         infoDictionary.Add(userId, info);
      }
   }

   public void DestroyAllElements() {

      foreach (var element in infoDictionary) {
         Destroy(element.Value.gameObject);
      }
      // Clearing the dictionary lets the same users be added again the next time the panel is
      // filled.
      infoDictionary.Clear();
   }

   public void OnPointerClick(PointerEventData eventData) {
      // While the tutorial runs, clicks leave the panel and its rows in place.
      if (!GameManager.tutorial) {
         DestroyAllElements();
         this.gameObject.SetActive(false);
      }
   }
}
