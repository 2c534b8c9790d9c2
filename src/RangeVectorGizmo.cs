/*
 * Draws a red one-unit scene-view ray along the object's up axis.
 */
using UnityEngine;

public class RangeVectorGizmo : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, transform.up);
    }
}
