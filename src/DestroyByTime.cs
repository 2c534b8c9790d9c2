/*
 * Destroys its game object time seconds after Start runs; Update does nothing.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour {

    public float time;
    void Start () {
        Destroy(gameObject, time);
    }
	void Update () {
		
	}
}
