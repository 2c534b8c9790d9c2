/*
 * Pulses a wifi icon's fill while the object is active. OnEnable starts one looping coroutine and
 * keeps its reference. OnDisable stops it and clears the reference, so re-enabling starts one
 * fresh loop rather than a second one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WifiCheck : MonoBehaviour
{
    public Image wifi;
    IEnumerator wifiAnim;

    private void OnDisable()
    {
        if (wifiAnim != null)
        {
            StopCoroutine(wifiAnim);
            wifiAnim = null;
        }
    }

    private void OnEnable()
    {
        if (wifiAnim == null)
        {
            wifiAnim = WifiCoroutine();
            StartCoroutine(wifiAnim);
        }
    }

    /// <summary>
    /// Eases the fill toward 0.5 for about a second, then toward 0.15, and repeats. At the end of
    /// each phase els is reset to 0 and the direction flips, so the inner loop keeps running.
    /// Lerping from the current fill makes each phase ease out.
    /// </summary>
    IEnumerator WifiCoroutine()
    {
        while (true)
        {
            float els = 0;
            float time = 1;
            bool forward = true;

            while (els < time)
            {
                if (forward)
                {
                    els += Time.deltaTime;
                    wifi.fillAmount = Mathf.Lerp(wifi.fillAmount, .5f, els / time);

                    if (els > time)
                    {
                        forward = false;
                        els = 0;
                    }
                }
                else
                {
                    els += Time.deltaTime;
                    wifi.fillAmount = Mathf.Lerp(wifi.fillAmount, .15f, els / time);
                    if (els > time)
                    {
                        forward = true;
                        els = 0;
                    }
                }


                yield return null;
            }
        }
    }
}
