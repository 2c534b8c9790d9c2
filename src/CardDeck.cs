/*
 * Keeps a hand of Card objects and shows them six at a time. Each card is paired with a pooled
 * anchor object whose SpringJoint2D pulls the card's Rigidbody2D toward it. GetCard, UseCard and
 * DeleteAll change the Deck list and then call CardInit, which re-indexes every card, gives it the
 * anchor with the same index, and places that anchor either in a centred row or off to the side.
 * Left and Right shift the visible window between minDeckCount and maxDeckCount by six cards and
 * lay the hand out again. Awake must fill bottomPool before CardInit runs, because anchors are
 * picked by card index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardDeck : MonoBehaviour
{
    public List<Card> Deck = new List<Card>();

    public GameObject Bottom;

    public Transform poolTransform;

    public int maxDeckCount;

    public int minDeckCount;

    public GameObject right;

    public GameObject left;

    /// <summary>
    /// Anchor pool. The card at deck index i always takes bottomPool[i] as its anchor, so anchors
    /// are never shared between two cards at once.
    /// </summary>
    public GameObject[] bottomPool = new GameObject[100];

    private void Awake()
    {
        for (int i = 0; i < 100; ++i)
        {
            // Anchors start inactive under poolTransform. CardInit activates them and moves them
            // under this deck's transform.
            bottomPool[i] = Instantiate(Bottom, Vector3.zero, Quaternion.identity, poolTransform);
            bottomPool[i].SetActive(false);
        }
    }

    public void DeleteAll()
    {
        for (int i = 0; i < Deck.Count; ++i)
        {
            // The card's anchor goes back to the pool before the card is destroyed, so it stays
            // available for reuse.
            Deck[i].bottom.transform.SetParent(poolTransform);
            Deck[i].bottom.SetActive(false);
            Destroy(Deck[i].gameObject);
        }
        Deck.Clear();
        left.SetActive(false);
        right.SetActive(false);
        // With an empty deck, CardInit's loop does not run. The arrows therefore stay hidden as
        // set just above, but the card sound still plays.
        CardInit();
    }
    public void GetCard(Card card)
    {
        Deck.Add(card);
        CardInit();
    }
    public void UseCard(int index)
    {
        // The same return-then-destroy steps as DeleteAll, for one card. RemoveAt shifts later
        // cards down by one, and CardInit then gives them new indexes and new anchors.
        Deck[index].bottom.transform.SetParent(poolTransform);
        Deck[index].bottom.SetActive(false);
        Destroy(Deck[index].gameObject);
        Deck.RemoveAt(index);
        CardInit();
    }
    public void Left()
    {
        // Moves the visible window one page of six toward the start. The layout and arrow states
        // follow from the new bounds inside CardInit.
        maxDeckCount -= 6;
        minDeckCount -= 6;
        CardInit();
    }

    public void Right()
    {
        maxDeckCount += 6;
        minDeckCount += 6;
        CardInit();
    }

    /// <summary>
    /// Runs after every change to the deck or page, and plays the card sound each time. Cards
    /// inside the window are laid out in a row. All other cards get an anchor parked at x = 500.
    /// </summary>
    public void CardInit()
    {
        MapAudio.instance.StartUISound(MapAudio.instance.CardGetSound);
        for (int i = 0; i < Deck.Count; ++i)
        {
            if (i < maxDeckCount && i >= minDeckCount)
            {
                Deck[i].index = i;
                // The old anchor is released first, because after an insert or removal a card's
                // index, and so its anchor, may have changed.
                if (Deck[i].bottom != null)
                {
                    Deck[i].bottom.transform.SetParent(poolTransform);
                    Deck[i].bottom.SetActive(false);
                }
                GameObject gameObject = bottomPool[i];
                gameObject.SetActive(true);
                gameObject.transform.SetParent(transform);
                gameObject.name = "anchor" + i;
                gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                var sprintJoint = gameObject.GetComponent<SpringJoint2D>();
                sprintJoint.connectedBody = Deck[i].GetComponent<Rigidbody2D>();
                // Only the card being dragged keeps autoConfigureDistance, so its joint takes its
                // rest length from the current offset. Every other card gets distance 0, damping 1
                // and frequency 0, which in SpringJoint2D makes the spring fully stiff and pins
                // the card to its anchor.
                if (Card.dragObj != null)
                {
                    if (Card.dragObj.GetComponent<Card>().index == i)
                    {
                        sprintJoint.autoConfigureDistance = true;
                    }
                    else
                    {
                        sprintJoint.autoConfigureDistance = false;
                        sprintJoint.distance = 0;
                        sprintJoint.dampingRatio = 1f;
                        sprintJoint.frequency = 0;
                    }
                }
                else
                {
                    sprintJoint.autoConfigureDistance = false;
                    sprintJoint.distance = 0;
                    sprintJoint.dampingRatio = 1f;
                    sprintJoint.frequency = 0;
                }
                Deck[i].bottom = gameObject;
                // center is the number of cards on the current page, capped at 6. For example, 8
                // cards with minDeckCount 6 gives center 2.
                int center = Deck.Count - minDeckCount;
                if (Deck.Count - minDeckCount > 6)
                {
                    center = 6;
                }
                // Let w be the card width and k = i - minDeckCount. With an even center of 4, x =
                // w/6 - w/3*(2-k), so k = 0..3 gives -w/2, -w/6, w/6, w/2. With an odd center of
                // 3, integer division makes center/2 equal 1, so x = -w/3*(1-k), giving -w/3, 0,
                // w/3.
                if (center % 2 == 0)
                {
                    Deck[i].bottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(Deck[i].GetComponent<RectTransform>().sizeDelta.x / 6f - Deck[i].GetComponent<RectTransform>().sizeDelta.x / 3f * (center / 2 - (i - minDeckCount)), Deck[i].bottom.GetComponent<RectTransform>().anchoredPosition.y);
                }
                else
                {
                    Deck[i].bottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(-Deck[i].GetComponent<RectTransform>().sizeDelta.x / 3f * (center / 2 - (i - minDeckCount)), Deck[i].bottom.GetComponent<RectTransform>().anchoredPosition.y);
                }
            }
            else
            {
                Deck[i].index = i;
                if (Deck[i].bottom != null)
                {
                    Deck[i].bottom.transform.SetParent(poolTransform);
                    Deck[i].bottom.SetActive(false);
                }
                GameObject gameObject = bottomPool[i];
                gameObject.SetActive(true);
                gameObject.transform.SetParent(transform);
                gameObject.name = "anchor" + i;
                gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                var sprintJoint = gameObject.GetComponent<SpringJoint2D>();
                sprintJoint.connectedBody = Deck[i].GetComponent<Rigidbody2D>();
                sprintJoint.autoConfigureDistance = false;
                sprintJoint.distance = 0;
                sprintJoint.dampingRatio = 1f;
                sprintJoint.frequency = 0;
                Deck[i].bottom = gameObject;
                Deck[i].bottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(500, Deck[i].bottom.GetComponent<RectTransform>().anchoredPosition.y);
            }
            // The arrows are set inside the loop, so both stay unchanged when the deck is empty.
            // Right shows while cards lie past the window, and Left shows while the window is not
            // at the start.
            if (Deck.Count > maxDeckCount)
            {
                right.SetActive(true);
            }
            else
            {
                right.SetActive(false);
            }
            if (minDeckCount > 0)
            {
                left.SetActive(true);
            }
            else
            {
                left.SetActive(false);
            }
        }
    }

    IEnumerator GetAnimation(Transform from, Transform target)
    {
        yield return null;
    }
    IEnumerator UseAnimation(Transform from, Transform target)
    {
        yield return null;
    }
}
