/*
 * Stage-start banner. StartStage shows the panel with the stage text, starts the BGM and plays the
 * BattleStart animator state. CloseAnimation fades the panel out, and ClosePanel then starts the
 * battle and hides the panel, so combat begins only after the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageAlarm : MonoBehaviour
{
    #region PUBLIC_EXTERNAL_REF
    public Image panel;
    public Text textPanel;
    public Image textBack;

    public AudioClip effect;

    public AudioClip BGM;

    #endregion


    #region PUBLIC_METHOD
    public void StartStage(string text)
    {
        panel.gameObject.SetActive(true);
        textPanel.text = text;

        MapAudio.instance.StartBGM(BGM);

        panel.GetComponent<Animator>().Play("BattleStart");
    }

    public void CloseAnimation()
    {
        StartCoroutine(CloseBackgroundAnimation());
    }
    #endregion

    #region PRIVATE_METHOD
    /// <summary>
    /// Fades the backdrop in to half alpha and fills the text back over one second. It holds for
    /// one more second and then starts closing.
    /// </summary>
    IEnumerator StartBackgroundAnimation()
    {
        float time = 1;
        float els = 0;

        while (els < time)
        {
            els += Time.deltaTime;
            panel.color = new Color(0, 0, 0, (els * 0.5f) / time);
            textBack.fillAmount = Mathf.Lerp(0, 1, els);
            yield return null;
        }


        yield return new WaitForSeconds(1.0f);
        CloseAnimation();

        yield return null;
    }

    IEnumerator CloseBackgroundAnimation()
    {
        float time = 1;
        float els = 0;

        while(els < time)
        {
            els += Time.deltaTime;
            // Alpha falls from 0.5 and fill is lerped with els × 2, so both reach zero after 0.5
            // s. The loop still runs for the full second before ClosePanel.
            panel.color = new Color(0, 0, 0, 0.5f - els);
            textBack.fillAmount = Mathf.Lerp(1, 0, els*2);

            // Color components are not clamped, so a negative alpha is reset to zero here.
            if (panel.color.a < 0)
            {
                panel.color = new Color(0, 0, 0, 0);
                textBack.fillAmount = 0;
            }
            yield return null;
        }

        ClosePanel();
        yield return null;
    }

    public void ClosePanel()
    {
        // Called before hiding, so the battle starts in the same frame the banner closes.
        BattleManager.instance.StartBattle();
        panel.gameObject.SetActive(false);
    }
    #endregion
}
