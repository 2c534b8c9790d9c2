/*
 * Types str into txt one character every 1.5 seconds, then clears the text and starts over once
 * the text is complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTTT : MonoBehaviour
{
    private float els = 0;
    public Text txt;
    public string str;
    public Image img;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        els += Time.deltaTime;



        if (els > 1.5f)
        {
            char[] cStr = str.ToCharArray();
            char[] cCurrentStr = txt.text.ToCharArray();
            for (int i = 0; i < cStr.Length; i++)
            {

            }
            // Appends the next character by using the current text length as the index into str,
            // so txt must start empty or as a prefix of str.
            if (cStr.Length > cCurrentStr.Length)
            {
                txt.text = txt.text + cStr[cCurrentStr.Length];
            }
            else
            {
                txt.text = string.Empty;
            }
            els = 0;
        }
    }
}
