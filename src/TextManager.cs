/*
 * Shows queued messages one at a time in gameText, typing each out one character every 0.05
 * seconds. SetGameText only queues; Update starts the next message once the current one has had 5
 * seconds or the text was clicked, and stops the typing coroutine still running. The queue is
 * static, so messages queued before any instance exists wait for one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextManager : MonoBehaviour , IPointerClickHandler {
    public static TextManager Instance;
    public Text gameText;
    public static Queue<string> buffer = new Queue<string>();

    float timer;

    bool click;

    IEnumerator tempCoroutine;

    private void Start()
    {
        if(Instance == null)
        {
            Instance = this;
        }
    }

    private void Update()
    {
        if (buffer.Count != 0)
        {
            // The timer runs on while the queue is empty, so a message queued after the last one
            // has shown its 5 seconds starts at once.
            if (timer <0 || click)
            {
                if (tempCoroutine != null)
                {
                    StopCoroutine(tempCoroutine);
                }
                // StartCoroutine runs TextAnimation up to its first yield at once, so timer and
                // click are reset before the next frame and only one message starts.
                tempCoroutine = TextAnimation(buffer.Dequeue());
                StartCoroutine(tempCoroutine);
            }
        }
        timer -= Time.deltaTime;
    }

    public void SetGameText(string infor)
    {
        buffer.Enqueue(infor);
    }

    IEnumerator TextAnimation(string str)
    {
        timer = 5f;
        click = false;
        gameText.text = string.Empty;
        char[] charArr = str.ToCharArray();
        for (int i =0; i< charArr.Length ; i++)
        {
            gameText.text += (charArr[i]);
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        click = true;
    }
}
