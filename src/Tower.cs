/*
 * Keeps tower objects and floors in static fields, and creates a single Tower component on a new
 * GameObject the first time create or Instance is used. DestroyTower tears down the current tower
 * and resets shared state in GameManager and UIControl. It then clears the singleton so that the
 * next access builds a fresh one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tower : MonoBehaviour
{
   /// <summary>
   /// These fields are static, so they outlive any Tower object and keep their contents until
   /// cleared.
   /// </summary>
   public static List<GameObject> tower = new List<GameObject>();
   public static List<Floor> floor = new List<Floor>();
   public static GameObject towerObject;

   public static Transform aimParent;

   #region Singleton(싱글톤)
   private static Tower current = null;
   private static GameObject container = null;

   public static void create()
   {
      if (current == null)
      {
         Debug.LogWarning("CREATE");
         container = new GameObject();
         container.name = "Tower";
         current = container.AddComponent(typeof(Tower)) as Tower;
      }
   }
   public static Tower Instance
   {
      get
      {
         if (current == null)
         {
            container = new GameObject();
            container.name = "Tower";
            current = container.AddComponent(typeof(Tower)) as Tower;
         }
         return current;
      }
   }
   #endregion

   public void DestroyTower() {
      Destroy(towerObject);
      // The section info rows point at Stats of the destroyed tower, so they are removed as well.
      GameManager.instance.sectionInfoPanel.DestroyAllElements();
      GameManager.instance.isExistTower = false;

      UIControl.Instance.characterManager.Clear();
      UIControl.gameBuffer.Clear();
      UIControl.eventBuffer.Clear();
      floor.Clear();
      // Resetting these fields lets the next call to Instance or create build a new container
      // instead of returning this destroyed one.
      current = null;
      container = null;
      Destroy(this.gameObject);
   }


}
