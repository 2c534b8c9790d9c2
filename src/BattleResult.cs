/*
 * Shows the end-of-battle result panel. TextSet fills the labels and starts a fade that darkens
 * the backdrop to 0.6 alpha over 1.5 seconds, then plays the "Open" animation and, if isDead is
 * set, the stamp animation that also reveals the ad button, image and text. CloseResultPanel runs
 * the reverse: it plays "Close", fades the backdrop out, hides the stamp and ad elements, and then
 * hides the panel through CloseResultEnd. Closead hides only the ad elements and leaves the panel
 * open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleResult : MonoBehaviour
{
    public Animator animator;
    public Image characterSprite;
    public Text characterName;
    public Text towerName;
    public Text lastFloor;
    public Text lastLevel;
    public Text deadReason;
    /// <summary>
    /// Read only once the opening fade has finished, so it can be set at any point before then;
    /// when true, the stamp and ad elements appear.
    /// </summary>
    public bool isDead = false;

    public Image bg;
    [Header ("Stamp")]
    public Transform deadStamp;

    [Header ("ad")]
    public Transform adButton, adImage, adText;

    public void TextSet (Stats character, string _towerName, int _lastFloor, int _lastSection, int _lastLevel, string _deadReason)
    {
        characterSprite.sprite = character.img;
        characterName.text = character.data.characterName;
        towerName.text = _towerName;
        // Floor and section are joined with fixed words into one label, while the level is shown
        // as a bare number.
        lastFloor.text = _lastFloor + " 층 " + _lastSection + " 구간";
        lastLevel.text = _lastLevel.ToString ();
        deadReason.text = _deadReason;

        StartCoroutine (BackGroundAnimation ());
    }

    IEnumerator BackGroundAnimation ()
    {
        float time = 1.5f;
        float els = 0f;

        // els/time runs from 0 toward 1; at els 0.75 the alpha is 0.3. The last frame may
        // overshoot 1.5, but Mathf.Lerp clamps t, so alpha stops at 0.6.
        while (els < time)
        {
            els += Time.deltaTime;
            bg.color = new Color (0f, 0f, 0f, Mathf.Lerp (0f, 0.6f, els / time));

            yield return null;
        }

        animator.Play ("Open");

        if (isDead)
        {
            yield return new WaitForSeconds (0.5f);
            // Runs as a separate coroutine, so this one ends without waiting for the stamp.
            StartCoroutine (DeadStamp ());
        }


        yield return null;
    }

    public void CloseResultPanel ()
    {
        // The coroutine only advances on later frames, so both manager calls below run first,
        // before the fade and before CloseResultEnd.
        StartCoroutine (BackGroundEndAnimation ());
        InventoryManager.instance.LocalToBattle ();
        SqlManager.Instance.InitEquipmentRequest ();
    }

    public void CloseResultEnd ()
    {
        GameManager.instance.inventoryManager.information.informationPanel.SetActive (false);
        GameManager.instance.OpenEditBattleInventory ();
        GameManager.instance.battleResultPanel.SetActive (false);
    }

    IEnumerator BackGroundEndAnimation ()
    {
        animator.Play ("Close");
        float time = 1.5f;
        float els = 0f;

        while (els < time)
        {
            els += Time.deltaTime;
            bg.color = new Color (0f, 0f, 0f, Mathf.Lerp (0.6f, 0f, els / time));

            yield return null;
        }
        // Hiding these resets the panel, so the next opening shows them only if DeadStamp runs
        // again.
        deadStamp.gameObject.SetActive (false);
        adButton.gameObject.SetActive (false);
        adImage.gameObject.SetActive (false);
        adText.gameObject.SetActive (false);

        // Called only after the fade completes, so the panel stays visible while it fades.
        CloseResultEnd ();

        yield return null;
    }


    public void Closead ()
    {
        adButton.gameObject.SetActive (false);
        adImage.gameObject.SetActive (false);
        adText.gameObject.SetActive (false);

        InventoryManager.instance.AdResultInventory ();
    }

    IEnumerator DeadStamp ()
    {
        float time = 1f;
        float els = 0f;

        //initialize for start pos
        deadStamp.gameObject.SetActive (true);
        // Each element starts at 1.5x size and fully transparent, so the loop can shrink it to 1x
        // and fade it in.
        deadStamp.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        deadStamp.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 0f);

        adButton.gameObject.SetActive (true);
        adButton.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        adButton.GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0f);


        adImage.gameObject.SetActive (true);
        adImage.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        adImage.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 0f);

        adText.gameObject.SetActive (true);
        adText.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        adText.GetComponent<Text> ().color = new Color (1f, 1f, 1f, 0f);

        bool sound = false;

        while (els < time)
        {
            els += Time.deltaTime;
            // Lerping from the current scale each frame eases the shrink, and it lands on exactly
            // 1 once els/time reaches 1, because t is clamped.
            deadStamp.localScale = Vector3.Lerp (deadStamp.localScale, new Vector3 (1f, 1f, 1f), els / time);
            deadStamp.GetComponent<Image> ().color = new Color (1f, 1f, 1f, Mathf.Lerp (0f, 1f, els / time));

            adButton.localScale = Vector3.Lerp (deadStamp.localScale, new Vector3 (1f, 1f, 1f), els / time);
            adButton.GetComponent<Image> ().color = new Color (0f, 0f, 0f, Mathf.Lerp (0f, 0.7f, els / time));

            adImage.localScale = Vector3.Lerp (deadStamp.localScale, new Vector3 (1f, 1f, 1f), els / time);
            adImage.GetComponent<Image> ().color = new Color (1f, 1f, 1f, Mathf.Lerp (0f, 1f, els / time));

            adText.localScale = Vector3.Lerp (deadStamp.localScale, new Vector3 (1f, 1f, 1f), els / time);
            adText.GetComponent<Text> ().color = new Color (1f, 1f, 1f, Mathf.Lerp (0f, 1f, els / time));
            // The flag makes the stamp sound and panel shake fire only once, on the first frame
            // past half of the one-second animation.
            if (els > 0.5f && !sound)
            {
                MapAudio.instance.StartUISound (MapAudio.instance.stampSound);
                GameManager.instance.ShakeUIPanel (GameManager.instance.battleResultPanel.transform);
                sound = true;
            }
            yield return null;
        }

        yield return new WaitForSeconds (0.5f);
    }
}
