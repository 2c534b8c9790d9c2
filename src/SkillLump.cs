using UnityEngine;


///<summary>
/// 스킬의 정보를 가지고 있는 컴포넌트
///</summary>
public class SkillLump : MonoBehaviour
{
    /// <summary>
    /// Skill data attached to a GameObject.
    /// </summary>
    public Skill skill;
}
