/*
 * Holds the icon and text for one displayed stat, tagged by Type.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusText : MonoBehaviour
{
    public enum Type
    {
        Attack, Guard, AttackSpeed, Critical, Accurary
    }
    [HideInInspector] public Type type;
    public Image img;
    public Text txt;
}
