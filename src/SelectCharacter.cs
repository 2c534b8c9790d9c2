/*
 * Fills a character card with a portrait, a name, stat texts and skill descriptions, either from a
 * Stats component or from a CharacterManager entry. The second way also colours the name by rarity
 * and remembers the entry. Close and Select pass this card's index or the card itself to
 * GameManager's selectCharacterGotcha. OnEnable resizes the stat and skill grids to fit the panel.
 */
using UnityEngine;
using UnityEngine.UI;
public class SelectCharacter : MonoBehaviour
{
    public Image characterImg;
    public Text characterName;
    public CharacterDesc characterDesc;

    public GameObject statusPanel;
    public GridLayoutGroup statusListGroup;
    public StatusText[] statusText;
    public Transform stamp;
    public Button selectButton;
    public Button closeButton;
    public CharacterManager.CharacterStatus thisStatus;
    public int index;


    public GameObject bottom;
    private void OnEnable()
    {
        // Splits the panel height into five rows after taking off 5 units; a panel 255 high gives
        // rows 50 high.
        statusListGroup.cellSize = new Vector2(statusPanel.GetComponent<RectTransform>().rect.width, (statusPanel.GetComponent<RectTransform>().rect.height-5) / 5f);
        statusListGroup.spacing = new Vector2(0, 1);
        // Skill cards are 120 high, and CharacterDesc.SizeFilter uses this cell height for each
        // card when it sizes the description panel.
        characterDesc.SkillGrid.cellSize = new Vector2(characterDesc.SkillGrid.GetComponent<RectTransform>().rect.width,120);
    }
    public void Close()
    {
        GameManager.instance.selectCharacterGotcha.DropPaper(index);
    }
    public void CloseCharacterInfo()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 확률 뽑기용
    /// </summary>
    /// <param name="status"></param>
    public void WritePaper(Stats status)
    {
        // This overload leaves the name colour and thisStatus unchanged; only the overload that
        // takes a CharacterManager entry sets them.
        characterImg.sprite = status.img;
        characterName.text = status.data.characterName;
        characterDesc.WriteHisPaper(status);
        for (int i = 0; i < statusText.Length; i++)
        {
            switch (statusText[i].type)
            {
                case StatusText.Type.Attack:
                    statusText[i].txt.text = status.data.attValue.ToString();
                    break;
                case StatusText.Type.Guard:
                    statusText[i].txt.text = status.data.defValue.ToString();
                    break;
                case StatusText.Type.AttackSpeed:
                    // Attack speed is shown with a fixed label in front of it.
                    statusText[i].txt.text = "5초당 " + status.data.attSpeed.ToString();
                    break;
                case StatusText.Type.Critical:
                    // The critical value is displayed unchanged, so it is stored as a percentage:
                    // 15 is shown as "15%".
                    statusText[i].txt.text = (status.data.criticalPer).ToString() + "%";
                    break;
                case StatusText.Type.Accurary:
                    // Accuracy is stored as a fraction: 0.85 is shown as "85%".
                    statusText[i].txt.text = (status.data.accuracy*100f).ToString() + "%";
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 캐릭터 판매용
    /// </summary>
    /// <param name="status"></param>
    public void WritePaper(CharacterManager.CharacterStatus status)
    {
        // The three-argument Color constructor sets alpha to 1, so each tier changes only the hue,
        // and any tier without a case keeps the current colour.
        switch (status.epic)
        {
            case CharacterManager.EpicType.Normal:
                characterName.color = new Color(1, 1, 1);
                break;
            case CharacterManager.EpicType.Stronger:
                characterName.color = new Color(1, 0, 0);
                break;
            case CharacterManager.EpicType.Magic:
                characterName.color = new Color(0, 0, 1);
                break;
            case CharacterManager.EpicType.Honor:
                characterName.color = new Color(0.8f, 0.8f, 0f);
                break;
            case CharacterManager.EpicType.Legend:
                characterName.color = new Color(0.2f, 0.2f, 0f);
                break;
            default:
                break;
        }

        // Uses the Stats under the entry's prefab, which CharacterManager.DataCome may have
        // updated with loaded data.
        var data = status.playerPrefab.GetComponentInChildren<Stats>();
        characterImg.sprite = data.img;
        characterName.text = data.data.characterName;
        characterDesc.WriteHisPaper(data);
        thisStatus = status;
        for (int i = 0; i < statusText.Length; i++)
        {
            switch (statusText[i].type)
            {
                case StatusText.Type.Attack:
                    statusText[i].txt.text = data.data.attValue.ToString();
                    break;
                case StatusText.Type.Guard:
                    statusText[i].txt.text = data.data.defValue.ToString();
                    break;
                case StatusText.Type.AttackSpeed:
                    statusText[i].txt.text = "5초당 " + data.data.attSpeed.ToString();
                    break;
                case StatusText.Type.Critical:
                    statusText[i].txt.text = (data.data.criticalPer).ToString() + "%";
                    break;
                case StatusText.Type.Accurary:
                    statusText[i].txt.text = (data.data.accuracy*100f).ToString() + "%";
                    break;
                default:
                    break;
            }
        }
    }
    public void Select()
    {
        GameManager.instance.selectCharacterGotcha.PaperSelect(this);
    }
  
}
