/*
 * Builds a clickable panel that lists one info row per buff type. Each row is an element prefab
 * whose image slot holds a copy of the registered buff prefab, with its counters copied from a
 * live Buff and its text refreshed every frame. Rows are kept in a dictionary keyed by type, so a
 * second call for the same type updates the existing row instead of adding another. Clicking the
 * panel destroys all rows and hides it, first advancing the tutorial when tutorial mode is on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuffInfoPanel : MonoBehaviour, IPointerClickHandler {

    public GameObject panel;
    public GameObject element;


    Dictionary<Buff.BuffType, GameObject> infoDictionary = new Dictionary<Buff.BuffType, GameObject>();

    private void Start()
    {
        // Each grid cell spans the panel's full width and half its height, so two rows fill the
        // visible area.
        panel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetComponent<RectTransform>().rect.width, GetComponent<RectTransform>().rect.height / 2.0f);
    }

    public void CreateElements(Buff.BuffType type, Buff buff)
    {

        if (infoDictionary.ContainsKey(type) == false)
        {
            GameObject brFab = Instantiate(element, panel.transform);
            // Throws KeyNotFoundException when the type has no prefab in BuffManager.buffList.
            GameObject el = Instantiate(BuffManager.buffList[type], brFab.GetComponent<BuffInfo>().image);

            Buff script = el.GetComponent<Buff>();

            script.value = buff.value;
            script.time = buff.time;
            script.count = buff.count;
            script.els = buff.els;
            script.type = buff.type;
            script.CopyBuff(buff);


            BuffInfo info = brFab.GetComponent<BuffInfo>();
            info.obj = el;
            info.StartText(buff);

            infoDictionary.Add(type, brFab);
        }
        else
        {
            GameObject infoObj = infoDictionary[type];
            GameObject obj = infoObj.GetComponent<BuffInfo>().obj;
            Buff script = obj.GetComponent<Buff>();


            script.value = buff.value;
            script.time = buff.time;
            script.count = buff.count;
            script.els = buff.els;
            script.type = buff.type;

            script.StopAllCoroutines();

            script.CopyBuff(buff);




            BuffInfo info = infoObj.GetComponent<BuffInfo>();
            info.obj = obj;
            // The old text coroutine is stopped first; otherwise two loops would keep writing to
            // the same labels, one of them from the replaced Buff.
            info.StopAllCoroutines();
            info.StartText(buff);
        }
    }
    public void DestroyAllElements()
    {
        foreach (KeyValuePair<Buff.BuffType, GameObject> el in infoDictionary)
        {
            Destroy(el.Value);
        }

        infoDictionary.Clear();
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameManager.tutorial == true)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_MonsterUI);
        }

        DestroyAllElements();
        gameObject.SetActive(false);
    }

}
