/*
 * Holds the Section components that make up one floor of the tower.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
   public Section[] sections;
}
