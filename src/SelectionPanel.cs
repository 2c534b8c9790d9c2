/*
 * Shows a set of text choices with a five-second countdown bar. Clicking a SelectionLump reports
 * its result and closes the panel. If time runs out, the result of the first entry is chosen
 * automatically.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SelectionPanel : MonoBehaviour
{
    #region PUBLIC_ENUM
    public enum SelectOrSetting
    {
        SETTING, SELECT
    }

    public enum SelectionType
    {
        NONE, GOHOME
    }
    #endregion

    #region PUBLIC_EXTERNAL_REF
    public Text[] selectionText;
    public Image selectionTimer;
    public GameObject selectionGrid;

    #endregion


    #region PRIVATE_EXTERNAL_REF
    #endregion


    #region PUBLIC_METHOD
    #endregion

    #region PRIVATE_METHOD

    private void Start()
    {
        // Each grid cell spans the full width and a quarter of the height, so four entries fill
        // the grid.
        selectionGrid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(selectionGrid.GetComponent<RectTransform>().rect.width, selectionGrid.GetComponent<RectTransform>().rect.height / 4); 
    }
    public void SetSelection(SelectionType type)
    {
        switch(type)
        {
            case SelectionType.GOHOME:
                // The first entry maps to GO. It is also the one picked on timeout.
                SetText(selectionText[0], "윗층으로 가기.", SelectionLump.Result.GO);
                SetText(selectionText[1], "집으로 돌아가기.", SelectionLump.Result.HOME);

                StartCoroutine(SelectionStart(type));
                break;
        }
    }

    /// <summary>
    /// Closing the panel deactivates this GameObject, which stops this coroutine, so a click before
    /// the timeout prevents the automatic pick.
    /// </summary>
    IEnumerator SelectionStart(SelectionType type)
    {
        float time = 5.0f;
        float els = 0;

        // Moved to the last sibling so it draws above the choice texts.
        selectionTimer.transform.SetAsLastSibling();
        selectionTimer.gameObject.SetActive(true);

        while(els < time)
        {
            els += Time.deltaTime;
            // Counts down from full. At 2.5 s the fill is 0.5.
            selectionTimer.fillAmount = 1-els/time;
            yield return null;
        }

        GameManager.instance.SelectionSelect(selectionText[0].GetComponent<SelectionLump>().type);

        InitSelectionpanel();

        gameObject.SetActive(false);
        
    }

    public void InitSelectionpanel()
    {
        for (int i = 0; i < selectionText.Length; i++)
        {
            selectionText[i].text = string.Empty;
            selectionText[i].gameObject.SetActive(false);
            // Disabling raycasts keeps hidden entries from receiving clicks.
            selectionText[i].raycastTarget = false;
            selectionText[i].GetComponent<SelectionLump>().type = SelectionLump.Result.NONE;
        }
    }

    public void SetText(Text txt, string str, SelectionLump.Result result)
    {
        txt.text = str;
        txt.gameObject.SetActive(true);
        txt.raycastTarget = true;
        txt.GetComponent<SelectionLump>().type = result;
    }

    public void ClosePanel()
    {
        InitSelectionpanel();
        selectionTimer.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    #endregion
}
