/*
 * Shows a buff's name and description in two UI texts, copying them from the given Buff every
 * frame so later changes appear until the coroutine is stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BuffInfo : MonoBehaviour{

    public Transform image;
    public GameObject obj;

    public Text buffName;
    public Text desc;

    public void StartText(Buff target)
    {
        StartCoroutine(TextUpdate(target));
    }
    IEnumerator TextUpdate(Buff target)
    {
        while (true)
        {
            desc.text = target.desc;
            buffName.text = target.buffName;

            yield return null;
        }
    }

}
