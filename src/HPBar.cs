/*
 * Shows a character's health as three filled images: hpImage as the main bar, hpImageY trailing
 * behind damage, and hpImageG leading ahead of healing. UpdateHPBarUI snaps all three to currentHP
 * / GetHP(), then starts two endless coroutines. Each frame these compare the current ratio with
 * the bars. On damage, the main and G bars drop at once and Y eases down. On healing, G jumps up
 * and the main bar eases up to it. preR holds the last main ratio the Y coroutine acted on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPBar : MonoBehaviour
{
    public float preR;
    public IEnumerator hpY;
    public IEnumerator hpG;
    public Image hpImage;
    public Image hpImageY;
    public Image hpImageG;
    public Text nameText;
    public BuffUI buffUI;
    public StatData statData;
    public Stats stats;
    public void UpdateHPBarUI()
    {
        // Running coroutines are stopped first, so restarting does not leave two copies of each.
        // HPAnimationEnd only stops them when both are set.
        HPAnimationEnd();
        // fillAmount works on a 0 to 1 ratio. For example, 30 HP out of 120 gives 0.25.
        hpImage.fillAmount = statData.currentHP / stats.GetHP();
        hpImageG.fillAmount = statData.currentHP / stats.GetHP();
        hpImageY.fillAmount = statData.currentHP / stats.GetHP();
        preR = hpImage.fillAmount;
        nameText.text = statData.characterName;
        if (hpY == null) 
        {
            hpY = HPYBarAnimation();
            StartCoroutine(hpY);
        }
        if (hpG == null)
        {
            hpG = HPGBarAnimation();
            StartCoroutine(hpG);
        }
    }

    public void HPAnimationEnd()
    {
        if (hpY != null && hpG != null)
        {
            StopCoroutine(hpY);
            StopCoroutine(hpG);
            hpY = null;
            hpG = null;
        }
    }

    IEnumerator HPYBarAnimation()
    {
        preR = hpImage.fillAmount;
        while (true)
        {
            // On damage, hpImage and hpImageG drop to the new ratio right away (a heal's lead
            // included), and hpImageY keeps easing down toward it.
            if (preR > statData.currentHP / stats.GetHP())
            {
                hpImage.fillAmount = statData.currentHP / stats.GetHP();
                hpImageG.fillAmount = statData.currentHP / stats.GetHP();
                preR = hpImage.fillAmount;
            }
            // Using Mathf.Lerp with t = deltaTime closes roughly that fraction of the gap each
            // frame, about 1.7% at 60 fps. This makes the yellow bar shrink slowly.
            hpImageY.fillAmount = Mathf.Lerp(hpImageY.fillAmount, hpImage.fillAmount, Time.deltaTime);
            yield return null;
        }
    }

    IEnumerator HPGBarAnimation()
    {
        while (true)
        {
            // When healed, G jumps to the new ratio, and the main bar then eases up toward G on
            // the next line.
            if (hpImage.fillAmount < statData.currentHP / stats.GetHP())
            {
                hpImageG.fillAmount = statData.currentHP / stats.GetHP();
                preR = hpImage.fillAmount;
            }
            hpImage.fillAmount = Mathf.Lerp(hpImage.fillAmount, hpImageG.fillAmount, Time.deltaTime);
            yield return null;
        }
    }

}
