/*
 * Rotates in 72-degree clockwise steps instead of smoothly. currentvalue counts up by rotateSpeed
 * per second and its integer part sets the angle, so 2.7 gives -144 degrees. Five steps make a
 * full turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class simplerotate : MonoBehaviour {
    private RectTransform rectComponent;
    private Image imageComp;
    public float rotateSpeed = 200f;
    private float currentvalue = 0f;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();        
    }

    void Update()
    {        
        currentvalue += Time.deltaTime * rotateSpeed;
        rectComponent.transform.rotation = Quaternion.Euler(0, 0, (-72 * (int)currentvalue));
    }    
}
