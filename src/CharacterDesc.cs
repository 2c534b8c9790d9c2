/*
 * Fills a character info panel: it clears the skill grid, writes the character's description, and
 * adds one skill card per entry in the character's skill array. Each card's text has placeholder
 * tokens that are replaced with numbers from that skill's castings and with names and times from
 * the buff prefabs. SizeFilter then resizes the description panel to fit the text plus one grid
 * row per card, and SetSize does the rect arithmetic for it.
 */
using UnityEngine;
using UnityEngine.UI;
public class CharacterDesc : MonoBehaviour
{
    public GridLayoutGroup SkillGrid;
    public GameObject Skill;
    public Text desc;
    public Transform descPanel;

    public Sprite attackSprite;
    public Sprite skillSprite;

    /// <summary>
    /// Rebuilds the whole panel from the given Stats, so calling it again for another character
    /// replaces the previous cards.
    /// </summary>
    public void WriteHisPaper(Stats status)
    {
        InitSkillDesc();
        desc.text = status.data.description;
        var arr = status.mySkill;
        for(int i = 0; i < arr.Length; i++)
        {
            // Each skill gets its own card prefab instance parented under the grid, which lays the
            // cards out.
            var data = Instantiate(this.Skill, SkillGrid.transform);
            CharacterSkillDesc sda = data.GetComponent<CharacterSkillDesc>();
            // NORMAL skills use the attack icon, while SKILL and AFTERSKILL both use the skill
            // icon; any other kind keeps the prefab's own sprite and texts, and the token
            // replacement below then runs on that text.
            if (arr[i].skillOrNormal == global::Skill.SkillOrNormal.NORMAL) 
            {
                sda.img.sprite = attackSprite;
                sda.desc.text = arr[i].desc;
                sda.skillName.text = arr[i].skillName;
            }
            else if(arr[i].skillOrNormal == global::Skill.SkillOrNormal.SKILL)
            {
                sda.img.sprite = skillSprite;
                sda.desc.text = arr[i].desc;
                sda.skillName.text = arr[i].skillName;
            }
            else if(arr[i].skillOrNormal == global::Skill.SkillOrNormal.AFTERSKILL)
            {
                sda.img.sprite = skillSprite;
                sda.desc.text = arr[i].desc;
                sda.skillName.text = arr[i].skillName;
            }
       
            // Done once per skill, before the per-casting tokens, and it gives the number of
            // castings.
            sda.desc.text = sda.desc.text.Replace("castingCount", arr[i].casting.Length.ToString());
            
            // Tokens carry the casting's index as a suffix, so "value0" refers to casting 0 and
            // "value1" to casting 1; for example, a value of 0.25 on casting 0 turns "value0" into
            // "0.25".
            for(int s = 0; s < arr[i].casting.Length; s++)
            {
                sda.desc.text = sda.desc.text.Replace("multi"+s, arr[i].casting[s].bulletData.multiShot.ToString());
                sda.desc.text = sda.desc.text.Replace("value" + s, arr[i].casting[s].value.ToString());
                // The same value shown as a percentage: 0.25 becomes "25".
                sda.desc.text = sda.desc.text.Replace("percent"+s, (arr[i].casting[s].value*100f).ToString());
                sda.desc.text = sda.desc.text.Replace("buffValue" + s, arr[i].casting[s].buffValue.ToString());
                sda.desc.text = sda.desc.text.Replace("buffCount" + s, arr[i].casting[s].buffCount.ToString());
                sda.desc.text = sda.desc.text.Replace("buffTime" + s, arr[i].casting[s].buffTime.ToString());
              
                // NORMAL has no entry looked up in the buff list, so its buff name and time
                // tokens stay as written.
                if (arr[i].casting[s].buff != Buff.BuffType.NORMAL)
                {
                    // The display name comes from the Buff component on the prefab that
                    // BuffManager.buffList stores for this buff type.
                    sda.desc.text = sda.desc.text.Replace("buff" +s, BuffManager.buffList[arr[i].casting[s].buff].GetComponent<Buff>().buffName );
                }
                if (arr[i].casting[s].buff != Buff.BuffType.NORMAL)
                {
                    // Gives the buff prefab's own duration, which is separate from this casting's
                    // buffTime.
                    sda.desc.text = sda.desc.text.Replace("defaultBufffTime" + s, BuffManager.buffList[arr[i].casting[s].buff].GetComponent<Buff>().time.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Height is the description text's height plus one grid cell per card; for example, text 200
    /// high, cells 120 high and 3 cards give 560.
    /// </summary>
    public void SizeFilter()
    {
        SetSize(descPanel.GetComponent<RectTransform>(), new Vector2(desc.GetComponent<RectTransform>().rect.width,desc.GetComponent<RectTransform>().rect.height+SkillGrid.cellSize.y * SkillGrid.transform.childCount));
    }
    /// <summary>
    /// Adjusts the offsets so the rect reaches newSize. The width change is split by the pivot's x,
    /// and the whole height change is applied to the bottom edge, so the panel only grows or
    /// shrinks downward.
    /// </summary>
    void SetSize(RectTransform trans,Vector2 newSize)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = newSize - oldSize;
        //0이면 height의 원점이 아래쪽 1 이면 위쪽 그 사이면 턱걸이 상태
       
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * 1f);
        // The y of offsetMax stays 0, so the top edge does not move; with pivot.x 0.5 and a
        // 20-unit width increase, each side moves 10 units.
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), 0f);
    }
    public void InitSkillDesc()
    {
        if(SkillGrid.transform.childCount > 0)
        {
            for (int i = 0; i < SkillGrid.transform.childCount; i++)
            {
                // Unity's Destroy takes effect at the end of the frame, so childCount stays the
                // same during this loop and every index still points to an existing child.
                Destroy(SkillGrid.transform.GetChild(i).gameObject);
            }
        }
      
        
    }
}
