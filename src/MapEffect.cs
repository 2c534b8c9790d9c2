/*
 * Moves this UI element over two seconds from where it is to the map-space position of a target,
 * then runs a callback with the given data and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapEffect : MonoBehaviour
{
    public enum type
    {
        Attack,
        Heal
    }
    public AnimationCurve curve;
    public void TargetAnimation(Transform target,System.Action<GameData> method,GameData data)
    {
         
        StartCoroutine(AnimationToTarget(target,method,data));
    }
    /// <summary>
    /// The target's screen point is turned into map-local coordinates only once, at the start, so
    /// moving the target later does not change where the element goes. Half the target's width and
    /// height is added to that point each frame.
    /// </summary>
    IEnumerator AnimationToTarget(Transform target, System.Action<GameData> method,GameData data)
    {
        float time = 2f;
        float els = 0f;
        var original = transform.localPosition;
        Vector3 screen = Camera.main.WorldToScreenPoint(target.position);
        Vector2 localPos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.instance.map.GetComponent<RectTransform>(), screen, Camera.main, out localPos);
        while (time > els)
        {
            els += Time.deltaTime;
            // Because the curve is evaluated at elapsed seconds rather than at a 0–1 fraction, its
            // time axis has to cover 0 to 2 for the element to arrive.
            transform.localPosition = Vector3.Lerp(original,new Vector3(localPos.x+target.GetComponent<RectTransform>().rect.width/2,localPos.y+ target.GetComponent<RectTransform>().rect.height / 2,transform.localPosition.z), curve.Evaluate(els));
            yield return null;
        }
        // The callback runs only after the movement ends, and before this object is destroyed.
        method.Invoke(data);
        Destroy(gameObject);
        yield return null;
    }
}
