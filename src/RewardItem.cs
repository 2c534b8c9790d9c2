/*
 * Animates a reward item. On start it pulses in scale for about one second, and Close shrinks it
 * to nothing and then destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardItem : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(PlayAnimation());
    }
  

    public void Close()
    {
        StartCoroutine(CloseAnimation());
    }
   /// <summary>
   /// Scale changes by 2 per second in x and y and turns around above 1.5 and below 1. From a scale
   /// of 1, it reaches the top after about 0.25 s and is back to 1 at about 0.5 s, giving about two
   /// pulses before the one-second loop ends.
   /// </summary>
   IEnumerator PlayAnimation()
    {
        var origin = transform.position;
        float els = 0f;
        float time = 1f;
        bool direction = false;
        
        while (els < time)
        {
            els += Time.deltaTime;
            if (!direction)
            {
                transform.localScale = new Vector3(transform.localScale.x + Time.deltaTime * 2, transform.localScale.y + Time.deltaTime*2, transform.localScale.z);
                if (transform.localScale.x > 1.5f)
                {
                    direction = true;
                }
            }
            else
            {
                transform.localScale = new Vector3(transform.localScale.x - Time.deltaTime *2, transform.localScale.y - Time.deltaTime*2, transform.localScale.z);
                if (transform.localScale.x < 1f)
                {
                    direction = false;
                }
               
            }
            yield return null;
        }
    }
    IEnumerator CloseAnimation()
    {
        // The scale is reset to 1 first, so shrinking always starts from the same size no matter
        // where the pulse had reached.
        transform.localScale = new Vector3(1f, 1f, transform.localScale.z);
        float els = 0f;
        float time = 1f;
        while(els < time)
        {
            els += Time.deltaTime;
            // The lerp starts from the current scale each frame, so it shrinks faster than a
            // straight line. It reaches exactly zero once els/time reaches 1, because Vector3.Lerp
            // clamps t.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, (els/time));
            yield return null;
        }
        Destroy(gameObject);
        yield return null;
      
    }
}
