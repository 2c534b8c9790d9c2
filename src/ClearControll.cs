/*
 * Close deactivates this component's game object without destroying it.
 */
using UnityEngine;

public class ClearControll : MonoBehaviour {
    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
