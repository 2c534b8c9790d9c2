/*
 * Button handler that asks the shared Tutorial instance to move from its current step to its next
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialButton : MonoBehaviour
{
    public Tutorial.TutorialOrder current;
    public Tutorial.TutorialOrder next;

    public void TouchButton()
    {
        Tutorial.instance.Next(current, next);
    }
}
