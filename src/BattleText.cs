/*
 * Floating combat text. On start it gets a random rightward and upward velocity. It then shrinks
 * for 2.5 seconds and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleText : MonoBehaviour
{
    public BattleText() { }

    public void Start()
    {
        // The X speed is 0 to 2 and the Y speed is 1 to 3, so the text always rises and never
        // drifts left.
        GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(0.0f, 2.0f), UnityEngine.Random.Range(1.0f, 3.0f));
        StartCoroutine(DealText());
    }
    IEnumerator DealText()
    {
        float time = 2.5f;
        float els = 0.0f;

        while (els < time)
        {
            yield return null;
            els += Time.deltaTime;
            // Each frame lerps from the already shrunken scale, and t keeps growing, so the
            // shrinking speeds up. The final frame reaches t = 1 and sets the scale to zero.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, els / time);
        }
        Destroy(gameObject);
        yield return null;
    }
}
