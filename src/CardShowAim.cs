/*
 * Acts as a drop target for a dragged card. When Card.dragObj is released over it, the card is
 * marked as dropped and starts its use animation against the Stats or Section chosen by type.
 * While a dragged card hovers over it, the target pulses its scale. Leaving it, or calling
 * EndDrag, stops the pulse and resets the scale to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class CardShowAim : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Target kinds. Each kind decides which field OnDrop passes to the card. Ground and Section
    /// both pass section, differing only in the boolean flag.
    /// </summary>
    public enum POE
    {
        Player,
        Monster,
        AllCharacter,
        Ground,
        Section,
    }
    public POE type;

    public Stats monster;

    public Stats player;

    public Stats character;

    public Section section;

    public IEnumerator imageAnimation;

    /// <summary>
    /// BattleManager's CloseCardAim is called on every drop, even when no card is being dragged.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (Card.dragObj != null)
        {
            if (type == POE.Player)
            {
                Card.dragObj.GetComponent<Card>().drop = true;
                Card.dragObj.GetComponent<Card>().UseCardAnimation<Stats>(player, false);
            }
            else if (type == POE.Monster)
            {
                Card.dragObj.GetComponent<Card>().drop = true;
                Card.dragObj.GetComponent<Card>().UseCardAnimation<Stats>(monster, false);
            }
            else if (type == POE.Section)
            {
                Card.dragObj.GetComponent<Card>().drop = true;
                Card.dragObj.GetComponent<Card>().UseCardAnimation<Section>(section, false);
            }
            else if (type == POE.AllCharacter)
            {
                Card.dragObj.GetComponent<Card>().drop = true;
                Card.dragObj.GetComponent<Card>().UseCardAnimation<Stats>(character, false);
            }
            else if (type == POE.Ground)
            {
                Card.dragObj.GetComponent<Card>().drop = true;
                Card.dragObj.GetComponent<Card>().UseCardAnimation<Section>(section, true);
            }
        }
        BattleManager.instance.CloseCardAim();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // The null check keeps a single pulse running at a time. EndDrag clears imageAnimation so
        // the next enter can start a new pulse.
        if (Card.dragObj != null && imageAnimation == null)
        {
            imageAnimation = ImageAnimation();
            StartCoroutine(imageAnimation);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        EndDrag();
    }
    /// <summary>
    /// Scale changes by Time.deltaTime per frame, about one unit per second. It climbs from 1 past
    /// 1.7, then swings between about 1.3 and 1.7. It loops until stopped by StopCoroutine.
    /// </summary>
    IEnumerator ImageAnimation()
    {
        bool isPositive = true;
        float scale = 1f;
        var img = gameObject.GetComponent<Image>();
        while (true) 
        {
            if (isPositive)
            {
                scale += Time.deltaTime;
                transform.localScale = new Vector3(scale, scale, scale);
                if (scale > 1.7f)
                {
                    isPositive = false;
                }
            }
            else
            {
                scale -= Time.deltaTime;
                transform.localScale = new Vector3(scale,scale, scale);
                if (scale < 1.3f)
                {
                    isPositive = true;
                }
            }
            yield return null;
        }
    }
    /// <summary>
    /// The scale is reset only when a pulse was running. Without a reset, the target would stay
    /// enlarged after the card leaves.
    /// </summary>
    public void EndDrag()
    {
        if (imageAnimation != null)
        {
            StopCoroutine(imageAnimation);
            imageAnimation = null;
            transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
