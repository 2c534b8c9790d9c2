/*
 * Floating label that rises one world unit per second for three seconds and then destroys its own
 * GameObject.
 */
using UnityEngine;
using System.Collections;

public class BuffName : MonoBehaviour {

    // Use this for initialization
    void Start () {
        StartCoroutine(StartText());
    }

    IEnumerator StartText () {

        float time = 3f;
        float els = 0f;
        while(els < time)
        {
            yield return null;
            els += Time.deltaTime;
            transform.position += new Vector3(0,Time.deltaTime,0);
        }

        Destroy(gameObject);
        
    }
}
