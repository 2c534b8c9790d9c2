/*
 * Spins the object's RectTransform clockwise around z at rotateSpeed degrees per second, scaled by
 * frame time so the speed does not depend on frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleLoading : MonoBehaviour
{
    private RectTransform rectComponent;
    private Image imageComp;
    public float rotateSpeed = 200f;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
    }

    void Update()
    {
        rectComponent.Rotate(0, 0, -(rotateSpeed * Time.deltaTime));
    }
}
