/*
 * A clickable choice entry. A click sends its Result to GameManager, logs it, and closes the
 * selection panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// SelectionPanel sets type through SetText and resets it to NONE.
/// </summary>
public class SelectionLump : MonoBehaviour, IPointerClickHandler
{
    #region PUBLIC_ENUM
    public enum Result
    {
        NONE, GO, HOME
    };
    #endregion

    #region PUBLIC_VALUE
    public Result type;
    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
        GameManager.instance.SelectionSelect(type);
        Debug.Log(type);
        GameManager.instance.selectionPanel.ClosePanel();
    }
}
