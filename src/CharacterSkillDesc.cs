/*
 * Holds references to the icon, description text and name text of a single skill card, which
 * CharacterDesc fills in after creating the card.
 */
using UnityEngine;
using UnityEngine.UI;
public class CharacterSkillDesc : MonoBehaviour
{
    public Image img;
    public Text desc;
    public Text skillName;
}
