/*
 * Shows a random tip in a panel that slides into view, stays for four seconds and slides back.
 * Separately, it toggles a location panel that slides off to the left and back. Tips arrive
 * through DataCome and accumulate across calls. Start stores the singleton and both panels'
 * resting positions, and these positions are the return targets of every slide. tipAnim holds the
 * running tip sequence, so a new one cannot begin until the close finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tips : MonoBehaviour {
   public RectTransform tipPanel;
   public RectTransform tipObject;
   List<TipsData> tips = new List<TipsData>();

   private IEnumerator tipAnim;
   private Vector2 originalPos;
   public Text desc;
   public Text title;

   [Header("Location")]
   public RectTransform locationPanel;
   private Vector2 originalLocPan;
   public Text playerName;
   public Text location;

   /// <summary>
   /// Starts as true, so the first toggle closes the location panel.
   /// </summary>
   bool isOpen = true;
   private IEnumerator locAnim;

   public static Tips instance = null;

   // Start is called before the first frame update
   void Start() {
      instance = this;
      originalPos = tipPanel.anchoredPosition;
      originalLocPan = locationPanel.anchoredPosition;
   }

   public void DataCome(TipsData[] data) {
      for (int i = 0; i < data.Length; i++) {
         tips.Add(data[i]);
      }
   }

   public void TipStart() {
      // Ignored while a tip is showing, because tipAnim returns to null only at the end of
      // TipCloseCoroutine.
      if (tipAnim is null) {
         tipAnim = TipStartCoroutine();
         StartCoroutine(tipAnim);
      }
   }
   public void TipClose() {
      StartCoroutine(TipCloseCoroutine());
   }

   private IEnumerator TipStartCoroutine() {
      float els = 0f;
      float time = 1f;
      tipObject.gameObject.SetActive(true);

      // The int overload of Random.Range excludes its upper bound, so any stored tip can be
      // picked; with no tips, indexing the empty list throws.
      TipsData rdTip = tips[Random.Range(0, tips.Count)];
      desc.text = rdTip.desc;
      title.text = "Tip#" + rdTip.number;

      yield return new WaitForSeconds(0.5f);

      // The new height is 40% of the current tip height plus the description height, measured
      // after the half-second wait; for example, 200 and 60 give 140.
      SetSize(tipObject, new Vector2(tipObject.rect.width, (tipObject.rect.height * 0.4f) + desc.GetComponent<RectTransform>().rect.height));

      while (els < time) {
         els += Time.deltaTime;
         // Slides down over one second until the panel sits one tip-height below zero; Lerp clamps
         // els/time, so the last frame lands exactly on the target.
         tipPanel.anchoredPosition = Vector2.Lerp(originalPos, new Vector2(0, -tipObject.rect.height), els / time);
         yield return null;
      }
      yield return new WaitForSeconds(4f);
      TipClose();
   }
   private IEnumerator TipCloseCoroutine() {
      float els = 0f;
      float time = 1f;

      while (els < time) {
         els += Time.deltaTime;
         // Retraces the opening slide, from the shown position back to the position saved in
         // Start.
         tipPanel.anchoredPosition = Vector2.Lerp(new Vector2(0, -tipObject.rect.height), originalPos, els / time);
         yield return null;
      }
      tipObject.gameObject.SetActive(false);
      tipAnim = null;
      yield return null;
   }

   /// <summary>
   /// Resizes without touching anchors: width grows around the pivot, while all height growth goes
   /// to the top edge; for example, widening from 100 to 140 with pivot x 0.5 moves the left edge
   /// by -20 and the right edge by +20.
   /// </summary>
   private void SetSize(RectTransform trans, Vector2 newSize) {
      Vector2 oldSize = trans.rect.size;
      Vector2 deltaSize = newSize - oldSize;
      trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, 0);
      trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - 0));
   }

   public void OpenCloseLocationn() {
      if (isOpen) {
         isOpen = false;
         // Stops any slide in progress so that two coroutines never move the panel at once; the
         // new slide starts from wherever the old one stopped.
         if (!(locAnim is null)) {
            StopCoroutine(locAnim);
         }
         locAnim = CloseLocationCoroutine();
      }
      else {
         isOpen = true;
         if (!(locAnim is null)) {
            StopCoroutine(locAnim);
         }
         locAnim = OpenLocationCoroutine();
      }
      StartCoroutine(locAnim);
   }

   private IEnumerator CloseLocationCoroutine() {
      float els = 0f;
      float time = 0.5f;
      RectTransform locationRect = locationPanel.GetComponent<RectTransform>();
      while (els < time) {
         els += Time.deltaTime;
         // The start point is read again each frame from the moving panel, so the motion eases out
         // and reaches the target once els reaches time. The target is one panel width left of x =
         // 0, at the original height.
         locationRect.anchoredPosition = Vector2.Lerp(locationPanel.anchoredPosition, new Vector2(-locationPanel.rect.width, originalLocPan.y), els / time);
         yield return null;
      }
      yield return null;
   }

   private IEnumerator OpenLocationCoroutine() {
      float els = 0f;
      float time = 0.5f;
      RectTransform locationRect = locationPanel.GetComponent<RectTransform>();

      while (els < time) {
         els += Time.deltaTime;
         // Returns to the position saved in Start, using the same easing as the close.
         locationRect.anchoredPosition = Vector2.Lerp(locationPanel.anchoredPosition, new Vector2(originalLocPan.x, originalLocPan.y), els / time);
         yield return null;
      }
      yield return null;
   }
}
