/*
 * Spins the RectTransform around z at rotateSpeed degrees per second, counterclockwise for
 * positive speeds. The default of 200 gives just over half a turn per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class rotatetotate : MonoBehaviour {
    private RectTransform rectComponent;
    private Image imageComp;
    public float rotateSpeed = 200f;
    private bool up;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();        
    }

    void Update()
    {
        float z = rotateSpeed * Time.deltaTime;
        rectComponent.Rotate(0, 0, z);
    }    
}
