/*
 * Scrolls the attached renderer's main texture sideways each frame by speed times elapsed time,
 * and keeps its vertical offset at zero.
 */
using UnityEngine;

public class BackGroundMove : MonoBehaviour
{
    Renderer renderer;
    public float speed;
    private float els = 0f;
    void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        renderer.material.SetTextureOffset("_MainTex", new Vector2(renderer.material.GetTextureOffset("_MainTex").x + Time.deltaTime*speed, 0));    
    }
}
