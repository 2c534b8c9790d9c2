/*
 * Fills an Image from empty in a loop: each frame adds speed times frame time and, once the fill
 * reaches 1, resets it to 0. With speed 2, one sweep lasts about half a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingcolorful : MonoBehaviour {
    private RectTransform rectComponent;
    private Image imageComp;
    public float speed;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
        imageComp.fillAmount = 0f;
    }

    void Update()
    {
        if (imageComp.fillAmount != 1f)
        {
            imageComp.fillAmount += Time.deltaTime * speed;
        }
        else
        {
            imageComp.fillAmount = 0f;
        }           
    }    
}
