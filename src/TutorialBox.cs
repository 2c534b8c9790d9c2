/*
 * Holds the text, button and tutorial step for one tutorial box.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBox : MonoBehaviour
{
    public Text desc;
    public TutorialButton btn;

    public Tutorial.TutorialOrder type;
}
