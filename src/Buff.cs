/*
 * Runs one status effect attached to a character, using Unity coroutines and UI components.
 * ActiveBuff applies or restacks the effect on a Stats target, usually by changing one of the
 * target's multipliers, and starts the TimerStart coroutine. When the timer runs out it calls
 * DeActiveBuff for one stack. DeActiveBuff reverses what was applied and asks the target to
 * DropBuff, except where stacks remain and the effect is re-applied. The field value carries the
 * factor or amount currently in force, and removal divides or subtracts it, so every application
 * must be matched by the removal that reads the same value. Update rebuilds the tooltip text each
 * frame, effectBuff plays the visual and sound, and CopyBuff mirrors another buff's timing for
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One effect on one target; value is what removal reverses, so changing how a case sets value
/// means changing its DeActiveBuff branch to match.
/// </summary>
public class Buff : MonoBehaviour
{
    [Header("Audio Clips")]
    public AudioClip[] activeClips;
    public AudioClip[] reactiveClips;

    [Header("Effect")] 
    public GameObject effect;
    /// <summary>
    /// Single persistent marker created from targetEffectPrefab the first time ActiveBuff runs, and
    /// destroyed by DeActiveBuff once fewer than one stack would remain.
    /// </summary>
    public GameObject targetEffect;
    public GameObject targetEffectPrefab;

    [Header("Value, Count, Time")]
    public float time;
    /// <summary>
    /// Elapsed seconds; a restack resets it to 0, which restarts the countdown of the timer already
    /// running.
    /// </summary>
    public float els;

    [Space(10f)]
    public int count;

    /// <summary>
    /// Current magnitude: a speed, accuracy or health factor near 1 for the multiplier cases, or a
    /// running total for the additive ones.
    /// </summary>
    public float value;
    /// <summary>
    /// Per-stack amount that FIRE and BLOODSTARVE pass back into ActiveBuff when they lose a stack
    /// and re-apply.
    /// </summary>
    public float addValue;

    [Header("Optional Value")]
    public float maxValue;
    /// <summary>
    /// Only shown in the description when nonzero; nothing here enforces it.
    /// </summary>
    public int maxCount;

    /// <summary>
    /// When true, ActiveBuff never starts TimerStart, so the effect does not expire through this
    /// class.
    /// </summary>
    public bool noTimer;

    [Header("Image, Text, Desc")]
    public Image image;
    public Text countText;
    /// <summary>
    /// Chooses the branch in Update, ActiveBuff and DeActiveBuff; types with no branch in a switch
    /// do nothing there.
    /// </summary>
    public BuffType type;

    public string desc;
    public string buffName;

    public enum BuffType
    {
        NORMAL,

        GUARD,
        EATTING,
        POISON,

        STUN,
        FROZEN,
        GLUE,
        FIRE,

        FIGHTER,
        LUNCHTIME,
        DARK,
        WETNESS,
        GOODTEMP,

        STEAL,
        HUNTER,
        ARMY,

        TARGET,

        _STONE,
        _BASEOFSURVIVE,
        _FROZENSIENTIST,

        HEAL,
        _DRUG,
        _ARMOR,
        _EYEATTACKER,

        BEGGING,
        _DIVIOUS,
        BLOOD,
        BLOODSTARVE,
        BIRDHELP,
        _DEXHAND,
        VITALUP,
        SHIELDBREAK,
        _SCARMAKE,

        SHIELDMAN,
        _GLUEARMOR,
        WARM,
        _FIREARMOR,
        PURPLELUMP,
        RETURNPURPLE
    }

    /// <summary>
    /// Shown in STEAL's name and passed on as the caster of the GOODTEMP and WETNESS effects this
    /// buff creates.
    /// </summary>
    public string caster = "UnKnown";

    /// <summary>
    /// Non-null means a timer coroutine has been started; FIRE and BLOODSTARVE clear it before
    /// re-applying so that a fresh timer is started while the expiring one finishes.
    /// </summary>
    public IEnumerator timerAnimation;
    /// <summary>
    /// False until ActiveBuff has run once; STUN and WETNESS use it to lift their marker only once,
    /// and SHIELDBREAK uses it to tell a restack from a first application.
    /// </summary>
    bool isActive;

    /// <summary>
    /// Rebuilds desc, buffName and countText every frame from the current value and count, so the
    /// tooltip follows restacks without being notified; the max-stack and max-value notes are
    /// appended after the switch.
    /// </summary>
    void Update()
    {
        switch (type)
        {
            case BuffType.GUARD:
                desc = value + " 피해를 막습니다";
                buffName = "방어";
                countText.text = value.ToString();
                break;

            case BuffType.STUN:
                desc = "정신을 못차리고 있습니다.";
                buffName = "기절";
                countText.text = string.Empty;
                break;

            case BuffType.EATTING:
                desc = "몬스터를 잡으면 " + value + "만큼 회복합니다.";
                buffName = "메뉴 지정";
                countText.text = count.ToString();
                break;

            case BuffType.FROZEN:
                // FROZEN's value is the product of remaining speed factors, so one minus it is the
                // total slowdown: num 0.1 and count 2 give value 0.81, shown as 19.
                desc = "공격속도가 " + (1-value)*100 + "% 만큼 느려집니다.";
                buffName = "추움";
                countText.text = count.ToString();
                break;
            case BuffType.GLUE:
                desc = "공격속도가 " + (1-value)*100 + "% 만큼 느려집니다.";
                buffName = "끈적임";
                countText.text = count.ToString();
                break;

            case BuffType.FIRE:
                // Matches FIRE's ActiveBuff, where value is num times count, by showing addValue
                // and count separately.
                desc = "몸이 불타고있습니다. " + addValue + " * " + count + "만큼 데미지를 입습니다.";
                buffName = "뜨거움";
                countText.text = count.ToString();
                break;

            case BuffType.DARK:
                desc = "암흑으로 뒤덮여 앞이 보이질 않습니다. " + value + "확률로 공격이 빗나갑니다.";
                buffName = "암흑";
                countText.text = count.ToString();
                break;

            case BuffType.WETNESS:
                desc = "몸이 축축합니다.";
                buffName = "축축함";
                countText.text = string.Empty;
                break;

            case BuffType.GOODTEMP:
                desc = "춤지도 덥지도 않습니다. 잠시동안 온도에 대한 영향을 받지 않습니다.";
                buffName = "딱 좋은 온도";
                countText.text = string.Empty;
                break;

            case BuffType.STEAL:
                desc = caster + "에게 뒷통수를 맞았습니다. HP를 훔쳐갔습니다.";
                buffName = caster + "의 뒷통수!";
                countText.text = string.Empty;
                break;

            case BuffType.TARGET:
                desc = "받는 모든 공격이 치명타가 됩니다. 상대 캐릭터가 우선적으로 공격합니다.";
                buffName = "사냥감";
                countText.text = string.Empty;
                break;

            case BuffType.LUNCHTIME:
                desc = "식사할 준비가 되어있습니다. " + value + "만큼 체력을 회복합니다.";
                buffName = "식사 시간";
                countText.text = string.Empty;
                break;

            case BuffType.HEAL:
                desc = value + "만큼 체력을 회복합니다.";
                buffName = "치유";
                countText.text = string.Empty;
                break;

            case BuffType.BEGGING:
                desc = "거지는 구걸중입니다. 사람들에게 동정심을 얻고있습니다.";
                buffName = "구걸중";
                countText.text = string.Empty;
                break;

            case BuffType.BLOOD:
                desc = "이 캐릭터에게서 피냄새가 진동합니다. " + value + "의 데미지를 입으며, 이 캐릭터를 공격한 적은 \"피의 갈망\" 효과를 얻습니다.";
                buffName = "피냄새";
                countText.text = string.Empty;
                break;

            case BuffType.BLOODSTARVE:
                // BLOODSTARVE's value is 1 + num*count, so subtracting 1 leaves the gain: num 0.1
                // and count 3 give 1.3, shown as 30.
                desc = "피냄새에 취해 공격속도가 " + (value - 1) * 100 + "%만큼 오릅니다.";
                buffName = "피의 갈망";
                countText.text = count.ToString();
                break;

            case BuffType.BIRDHELP:
                desc = "빨간 새들이 날아와 도움을 줍니다.";
                buffName = "새들의 도움";
                countText.text = string.Empty;
                break;

            case BuffType.VITALUP:
                // VITALUP's value grows by num per stack from 1, so value 1.4 reads as a 40
                // percent health increase.
                desc = "체력이 " + (value - 1) * 100 + "% 증가했습니다.";
                buffName = "체력 증가";
                // For this type the count label shows the percentage rather than the stack count.
                countText.text = ((value - 1) * 100).ToString();
                break;

            case BuffType.SHIELDBREAK:
                // SHIELDBREAK's value is the defense factor left, so value 0.7 reads as a 30
                // percent reduction.
                desc = "방어구가 산산조각 났습니다. 방어가 " + (1-value)*100 + "% 감소했습니다.";
                buffName = "방어구 손상";
                countText.text = count.ToString();
                break;

            case BuffType.WARM:
                desc = "따뜻함을 느끼고있습니다. 추위의 영향이 " + (1-value)*100 + "% 감소했습니다.";
                buffName = "따뜻함";
                countText.text = count.ToString();
                break;

            case BuffType.PURPLELUMP:
                desc = "보라색 덩어리가 몸속을 헤집고 다니고 있습니다. 잠시후 " + value + "데미지를 입습니다.";
                buffName = "보락색 덩어리";
                countText.text = count.ToString();
                break;
            case BuffType.RETURNPURPLE:
                desc = "보라색 덩어리를 불러들입니다.";
                buffName = "보락색 덩어리";
                countText.text = string.Empty;
                break;

            case BuffType._STONE:
                // These underscore types keep fractional chances or ratios in value, shown times
                // 100.
                desc = "행동할 때 " + value * 100 + "% 확률로 돌맹이를 던져 기절시킵니다.";
                buffName = "돌맹이";
                countText.text = count.ToString();
                break;

            case BuffType._BASEOFSURVIVE:
                desc = "전투가 끝난 뒤 잃은 체력의 " + value * 100 + "%를 회복합니다.";
                buffName = "생존의 기초";
                countText.text = count.ToString();
                break;

            case BuffType._FROZENSIENTIST:
                desc = "게임이 시작될 때 액체 질소 카드를 6개 얻습니다.";
                buffName = "얼음 과학자";
                countText.text = count.ToString();
                break;

            case BuffType._DRUG:
                desc = "약물에 취해 있어 굉장히 기분이 좋은 상태입니다." + value + "만큼 공격력이 오릅니다.";
                buffName = "약물에 취함";
                countText.text = string.Empty;
                break;

            case BuffType._ARMOR:
                desc = "갑옷을 입어 매 전투 시작시 " + value + "만큼 방어도가 오릅니다.";
                buffName = "갑옷";
                countText.text = count.ToString();
                break;

            case BuffType._EYEATTACKER:
                desc = "이 용병은 이제부터 눈만 공격합니다. 명중률이 " + value * 100 + "% 저하되지만 방어력을 무시합니다.";
                buffName = "눈 찌르기 달인";
                countText.text = string.Empty;
                break;

            case BuffType._DIVIOUS:
                desc = "이 용병은 교활합니다. 전투 시작 시 체력이 " + value * 100 + "% 이상일 때만 \"나쁜짓\" 카드를 얻습니다.";
                buffName = "교활함";
                countText.text = string.Empty;
                break;

            case BuffType._DEXHAND:
                desc = "재빠른 손을 가지고 있습니다. 공격시 " + value + "만큼 한번 더 공격합니다.";
                buffName = "재빠른 손";
                countText.text = value.ToString();
                break;

            case BuffType._SCARMAKE:
                desc = "상처를 헤집어 출혈이 생기게 합니다. 공격시 " + value * 100 + "% 확률로 대상에게 \"피냄새\" 효과를 줍니다.";
                buffName = "상처 내기";
                countText.text = count.ToString();
                break;

            case BuffType._GLUEARMOR:
                desc = "끈적한 갑옷을 입었습니다. 피격시 상대에게 \"끈적함\" 효과를 줍니다.";
                buffName = "끈적한 갑옷";
                countText.text = string.Empty;
                break;

            case BuffType._FIREARMOR:
                desc = "방화복을 입었습니다. 불에 대한 피해가 " + value * 100 + "% 감소합니다.";
                buffName = "방화복";
                countText.text = string.Empty;
                break;

            case BuffType.FIGHTER:
                desc = "잘 나가는 싸움꾼입니다. 공격 중 " + value + "확률로 일격 카드를 얻습니다.";
                buffName = "싸움꾼";
                countText.text = string.Empty;
                break;

            case BuffType.HUNTER:
                desc = "빠른 판단력으로 빠르게 사냥감을 처리합니다. 치명타 확률이 " + value + "% 증가합니다.";
                buffName = "사냥꾼";
                countText.text = string.Empty;
                break;

            case BuffType.ARMY:
                desc = "전우애로 똘똘 뭉친 군인입니다. 모험 시작부터 4명의 전우들과 함께합니다.";
                buffName = "군인";
                countText.text = string.Empty;
                break;

            case BuffType.SHIELDMAN:
                desc = "중무장한 기사입니다. 공격이 다양하고 공격도중 방어를 하기도 합니다.";
                buffName = "기사";
                countText.text = string.Empty;
                break;
        }
        // The max notes are added after the switch, so they follow whichever text the type set
        // this frame.
        if (maxCount != 0)
            desc += "(최대 중첩 : " + maxCount + ")";
        // A maxValue below 1 is treated as a fraction and shown times 100 (0.5 shows as 50); 1 or
        // more is shown as it is.
        if (maxValue != 0)
        {
            if (maxValue < 1)
                desc += "(최대 값 : " + maxValue * 100 + ")";
            else
                desc += "(최대 값 : " + maxValue + ")";
        }
    }

    /// <summary>
    /// Starts a coroutine that mirrors the target buff's time, elapsed time, count and value every
    /// frame, for a display copy.
    /// </summary>
    public void CopyBuff(Buff target)
    {
        StartCoroutine(CopyCoroutine(target));
    }

    IEnumerator CopyCoroutine(Buff target)
    {
        // A destroyed Unity object compares equal to null, so the copy stops once the source buff
        // is destroyed.
        while (target != null)
        {
            time = target.time;
            els = target.els;
            count = target.count;
            value = target.value;

            // Mathf.Lerp clamps its t to the 0 to 1 range, so the fill stays within range even
            // when els passes time.
            image.fillAmount = Mathf.Lerp(0, 1, els / time);

            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Shows a buff being applied: spawns effect under the target, plays a clip, and floats the
    /// buff's name unless noText is set.
    /// </summary>
    public void effectBuff<T>(T target, bool noText = false, bool reActive = false)
    {
        Transform transform = null;

        // Stats is matched by its compile-time type T and Section by its runtime type; any other
        // target leaves transform null, so the effect is spawned without a parent.
        if (typeof(T).IsSubclassOf(typeof(Stats)) || typeof(T).Equals(typeof(Stats)))
        {
            Stats _target = target as Stats;
            transform = _target.transform;
        }
        else if (target.GetType() == typeof(Section))
        {
            Section _target = target as Section;
            transform = _target.transform;
        }

        // Sounds are played only when there is an effect to spawn.
        if(effect != null)
        {
            GameObject tempEffect = Instantiate(effect, Vector3.zero, Quaternion.identity, transform);

            // If the selected clip array is empty, no sound is played.
            if (activeClips.Length > 0 && reActive == false)
            {
                MapAudio.instance.StartUISound(activeClips[Random.Range(0, activeClips.Length)]);
            }
            else if(reactiveClips.Length > 0 && reActive == true)
            {
                MapAudio.instance.StartUISound(reactiveClips[Random.Range(0, reactiveClips.Length)]);
            }

            // The effect prefab needs a RectTransform; zeroing its anchored position centers it on
            // the parent's anchor.
            RectTransform rectTransform = tempEffect.GetComponent<RectTransform>();

            rectTransform.anchoredPosition3D = Vector3.zero;
        }

        // ActiveBuff passes isSummon here, so summoned characters get the visual but no floating
        // name.
        if(noText == false)
            BattleManager.instance.BuffTextEffect(buffName, transform);
    }

    /// <summary>
    /// Applies one activation or restack; _addValue is the per-activation amount each case reads as
    /// num. Targets that are not Stats change nothing, though isActive is still set.
    /// </summary>
    public void ActiveBuff<T>(T target, float _addValue)
    {
        float num = _addValue;

        Stats _target = null;
        bool isSummon = false;

        if (target.GetType().IsSubclassOf(typeof(Stats)) || target.GetType().Equals(typeof(Stats)))
        {
            _target = target as Stats;
        }


        if (_target != null)
        {
            // A target with a parent counts as a summon.
            if (_target.parent != null) isSummon = true;

            // On a restack the running timer is kept and els is reset to 0, which extends the buff
            // to a full time from now; with noTimer set, els is reset and no timer is started.
            if (timerAnimation == null && !noTimer)
            {
                timerAnimation = TimerStart(target);
                StartCoroutine(timerAnimation);
            }
            else
                els = 0;


            // The marker is created once and kept across restacks until DeActiveBuff destroys it.
            if (targetEffectPrefab != null && targetEffect == null)
                targetEffect = Instantiate(targetEffectPrefab, _target.transform);

            //버프 활성화
            switch (type)
            {
                // Caps the shield at the target's max HP: maxHP 100, value 90 and num 20 give 100
                // rather than 110.
                case BuffType.GUARD:
                    maxValue = _target.data.maxHP;
                    effectBuff(_target);
                    if (maxValue > value + num)
                        value += num;
                    else
                        value = maxValue;
                    break;

                case BuffType.EATTING:
                    // Only the visual is shown; the heal amount in value is used by the
                    // description.
                    effectBuff(_target, isSummon);
                    break;

                case BuffType.POISON:
                    break;

                case BuffType.STUN:
                    // Lifts the stun marker by half the target's height, only on the first
                    // application, so restacks do not push it further up.
                    if (targetEffect != null && isActive == false)
                    {
                        targetEffect.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, _target.GetComponent<RectTransform>().rect.height / 2);
                    }
                    effectBuff(_target, isSummon);
                    // The animation stays stopped until DeActiveBuff's STUN branch calls
                    // RestartAnimation.
                    _target.StopAnimation(type);
                    break;

                case BuffType.FROZEN:
                    // Each activation multiplies frozen by 1-num, while value is recomputed as
                    // (1-num)^count; removal divides frozen by value, which undoes exactly what
                    // was applied when count equals the number of activations (num 0.2 and count 2
                    // give 0.64).
                    if (!_target.myBuff.ContainsKey(BuffType.GOODTEMP) && !_target.myBuff.ContainsKey(BuffType.FIRE))
                    {
                        effectBuff(_target, isSummon);
                        value = Mathf.Pow(1-num,count);
                        _target.frozen *= 1-num;
                        _target.AttackSpeedSet();
                    }
                    else if (_target.myBuff.ContainsKey(BuffType.GOODTEMP)){
                        _target.DropBuff(type);
                    }else if (_target.myBuff.ContainsKey(BuffType.FIRE))
                    {
                        // Dropped before GOODTEMP comes, whose removal of FROZEN would divide out
                        // a factor never applied.
                        _target.DropBuff(type);
                        _target.GetBuff(BuffType.GOODTEMP, caster);
                    }
                    break;

                // Replaces the previous slow factor with the new one rather than stacking it:
                // going from 0.9 (num 0.1, count 1) to 0.8 (count 2) multiplies slow by 0.8/0.9.
                case BuffType.GLUE:
                    effectBuff(_target, isSummon);
                    float temp = value;
                    value = 1 - num * count;
                    _target.slow *= value/temp;
                    _target.AttackSpeedSet();
                    // Each GLUE activation also applies WETNESS, which DeActiveBuff removes again
                    // by GLUE's count.
                    _target.GetBuff(BuffType.WETNESS, caster);
                    break;

                case BuffType.FIRE:
                    // Fire burns only when none of GOODTEMP, FROZEN or WETNESS is present; the
                    // checks below are ordered, so GOODTEMP wins over FROZEN and FROZEN over
                    // WETNESS.
                    if(!_target.myBuff.ContainsKey(BuffType.GOODTEMP) && !_target.myBuff.ContainsKey(BuffType.FROZEN) && !_target.myBuff.ContainsKey(BuffType.WETNESS))
                    {
                        // noText is true so the repeated burn ticks do not float the name each
                        // time.
                        effectBuff(target, true);
                        value = num * count;
                        // Each activation hits for half the per-stack amount; value keeps the
                        // num*count total for the description.
                        _target.Damaged(num / 2, type, true);
                    }
                    else if (_target.myBuff.ContainsKey(BuffType.GOODTEMP))
                    {
                        _target.DropBuff(type);
                    }else if (_target.myBuff.ContainsKey(BuffType.FROZEN))
                    {
                        // Fire meeting cold turns into GOODTEMP before the fire is dropped.
                        _target.GetBuff(BuffType.GOODTEMP, caster);
                        _target.DropBuff(type);
                    }else if (_target.myBuff.ContainsKey(BuffType.WETNESS))
                    {
                        // Wetness simply puts the fire out.
                        _target.DropBuff(type);
                    }
                    
                    break;

                case BuffType.LUNCHTIME:
                    // Lifts the marker by half the target's height on each activation.
                    effectBuff(_target, isSummon);
                    if (targetEffect != null)
                    {
                        targetEffect.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, _target.GetComponent<RectTransform>().rect.height / 2);
                    }
                    break;

                case BuffType.DARK:
                    // Accuracy is multiplied by 1-num per activation, and value tracks the same
                    // product so DeActiveBuff can divide it back out.
                    effectBuff(_target, isSummon);
                    value = Mathf.Pow(1 - num, count);
                    _target.data.accuracy *= 1-num;
                    break;

                case BuffType.WETNESS:
                    // Lifts the marker only on the first application, as STUN does.
                    if (targetEffect != null && isActive == false)
                    {
                        targetEffect.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, _target.GetComponent<RectTransform>().rect.height / 2);
                    }
                    // Removing all of FIRE's stacks makes its count minus the removed count zero,
                    // so FIRE drops instead of re-igniting.
                    if(_target.myBuff.ContainsKey(BuffType.FIRE))
                    {
                        _target.DeActiveBuff(BuffType.FIRE, _target.myBuff[BuffType.FIRE].count);
                    }
                    break;

                case BuffType.GOODTEMP:
                    // Clears FIRE and FROZEN in full through their own removal branches, so
                    // FROZEN's factor is divided back out of frozen.
                    if (_target.myBuff.ContainsKey(BuffType.FIRE))
                    {
                        _target.DeActiveBuff(BuffType.FIRE, _target.myBuff[BuffType.FIRE].count);
                    }
                    if(_target.myBuff.ContainsKey(BuffType.FROZEN))
                        _target.DeActiveBuff(BuffType.FROZEN, _target.myBuff[BuffType.FROZEN].count);
                    // The visual comes after the clearing, so it is shown even when nothing was
                    // removed.
                    effectBuff(target, isSummon);
                    break;

                case BuffType.STEAL:
                    // Refreshed before effectBuff so the floating name uses the current caster.
                    buffName = caster + "의 뒷통수!";
                    effectBuff(_target, isSummon);
                    break;

                case BuffType.TARGET:
                    // value keeps the total added to Agro so removal can take it back.
                    buffName = "사냥감";
                    value += num;
                    _target.data.Agro += (int)num;
                    effectBuff(_target);
                    break;

                case BuffType.HEAL:
                    // No visual or timer-dependent effect here; each activation heals num at once.
                    value = num;
                    _target.RecoveryHP(value);
                    break;

                case BuffType.BEGGING:
                    _target.StopAnimation(type);
                    // The random index is cast straight to a Character, which requires the enum's
                    // values to run 0 to Length-1 without gaps.
                    System.Array Values = System.Enum.GetValues(typeof(StatData.Character));
                    int ran = UnityEngine.Random.Range(0, Values.Length);
                    // IntendSoldier is rerolled until another character comes up.
                    while (ran == (int)StatData.Character.IntendSoldier)
                    {
                        ran = UnityEngine.Random.Range(0, Values.Length);
                    }
                    // Integer Random.Range excludes its upper bound, so the ally's level is from
                    // level-1 to level+1 and the last argument is 1 or 2; a target on neither the
                    // location 0 side nor Right spawns nothing.
                    if ((int)_target.location == 0)
                        BattleManager.instance.MakePlayerAlly((StatData.Character)ran, UnityEngine.Random.Range(_target.data.level - 1, _target.data.level + 2), UnityEngine.Random.Range(1, 3),_target);
                    else if (_target.location == Stats.Location.Right)
                        BattleManager.instance.MakeMonsterAlly((StatData.Character)ran, UnityEngine.Random.Range(_target.data.level - 1, _target.data.level + 2), UnityEngine.Random.Range(1, 3), _target);
                    break;

                case BuffType.BLOOD:
                    effectBuff(_target, isSummon);
                    value = num;
                    _target.Damaged(value,BuffType.BLOOD,true);
                    break;

                // Divides out the factor applied so far, skipped when it is 0 on the first
                // application, then applies 1 + num*count: num 0.1 and count 3 give 1.3.
                case BuffType.BLOODSTARVE:

                    float temp1 = value;
                    if (temp1 != (float)0)
                    {
                        _target.slow /= temp1;
                    }
                    value = 1+(num*count);
                    _target.slow *= value;
                    _target.AttackSpeedSet();
                    break;

                case BuffType.BIRDHELP:

                    // A bird is summoned only while the target's side has fewer than 5 allies;
                    // otherwise the target heals 100.
                    if (BattleManager.instance.FindAlly(_target).Count < 5)
                    {
                        if ((int)_target.location == 0)
                            BattleManager.instance.MakePlayerAlly(StatData.Character.RedBird, UnityEngine.Random.Range(_target.data.level - 1, _target.data.level + 2), UnityEngine.Random.Range(2, 3), _target);
                        else if (_target.location == Stats.Location.Right)
                            BattleManager.instance.MakeMonsterAlly(StatData.Character.RedBird, UnityEngine.Random.Range(_target.data.level - 1, _target.data.level + 2), UnityEngine.Random.Range(2, 3),_target);
                    }
                    else
                    {
                        // Random.Range(2, 3) in the calls above always returns 2.
                        _target.RecoveryHP(100);
                    }
                    break;

                case BuffType.VITALUP:
                    // Keeps the current-to-max HP ratio across the health change: 50 of 100 with
                    // health scaled by 1.2 becomes 60 of 120.
                    float temp2 = ((float)_target.data.currentHP / (float)_target.GetHP());
                    float temp3 = value;
                    // A zero value means the buff is being applied for the first time, so there is
                    // no previous factor to divide out. The same pattern is used in the WARM
                    // and _FIREARMOR cases below.
                    if (temp3 != 0)
                    {
                        _target.health /= temp3;
                        value = (temp3 + num);
                    }
                    else
                    {
                        value = 1 + num;
                    }
                    // Each stack adds num to the factor linearly, so 1.2 becomes 1.4 rather than
                    // 1.44.
                    _target.health *= value;
                    _target.data.currentHP = _target.GetHP() * temp2;
                    break;

                case BuffType.SHIELDBREAK:
                    // isActive, not a zero value, tells a restack: a shield broken down to 0
                    // stays broken.
                    float temp4 = value;
                    if (isActive)
                    {
                        value = (temp4 - num);
                    }
                    else
                    {
                        value = 1 - num;
                    }
                    if (value < 0)
                        value = 0;
                    // A nonzero maxValue caps the reduction: maxValue 0.6 keeps value at 0.4 or
                    // above.
                    if (maxValue != 0)
                    {
                        if (1 - maxValue <= value)
                        {
                        }
                        else
                            value = 1 - maxValue;
                    }
                    // def is this buff's factor alone, so it is set rather than multiplied: a
                    // factor of 0 could not be divided back out.
                    _target.def = value;

                    // Breaking the shield also removes GUARD entirely and floats its lost amount
                    // as a negative guard number.
                    if (_target.myBuff.ContainsKey(BuffType.GUARD))
                    {
                        BattleManager.instance.BattleTextEffect("-" + (int)_target.myBuff[BuffType.GUARD].value, _target.transform, BattleManager.TextEffect.Guard);
                        _target.DropBuff(BuffType.GUARD);
                    }
                    break;

                case BuffType.WARM:
                    // Same divide-out-then-add pattern as VITALUP, applied to warm.
                    float temp5 = value;
                    if (temp5 != (float)0)
                    {
                        _target.warm /= temp5;
                        value = (temp5 + num);
                    }
                    else
                    {
                        value = 1 + num;
                    }
                    _target.warm *= value;
                    // Attack speed is recomputed because warm is one of the factors set by
                    // AttackSpeedSet.
                    _target.AttackSpeedSet();
                    break;

                case BuffType.PURPLELUMP:
                    // Damage held until removal, when DeActiveBuff's PURPLELUMP branch deals
                    // value.
                    value = num * count;
                    break;
                case BuffType.RETURNPURPLE:
                    // The target itself is the only destination of the returning shots.
                    List<Stats> enemys = BattleManager.instance.FindEnemy(_target);
                    List<Stats> returnList = new List<Stats>();
                    returnList.Add(_target);

                    foreach (Stats s in enemys)
                    {
                        if (s.myBuff.ContainsKey(BuffType.PURPLELUMP))
                        {
                            // Requires the target to own a "ReturnHome" skill, since the
                            // dictionary indexer throws when the key is absent; its first casting
                            // is set to fire one shot per lump stack at that enemy's per-stack
                            // amount.
                            _target.mySkillDictionary["ReturnHome"].casting[0].bulletData.multiShot = s.myBuff[BuffType.PURPLELUMP].count;
                            _target.mySkillDictionary["ReturnHome"].casting[0].buffValue = s.myBuff[BuffType.PURPLELUMP].addValue;

                            s.AttackFromBulletLoc(returnList, s.transform, _target.mySkillDictionary["ReturnHome"].casting[0].rangePrefab, _target.mySkillDictionary["ReturnHome"].casting[0].bulletData, _target.data,RangeAttack.RangeType.SKILL,_target.mySkillDictionary["ReturnHome"].casting[0], _target.mySkillDictionary["ReturnHome"]);
                            // Removing 0 stacks still runs PURPLELUMP's removal, which deals the
                            // stored damage to that enemy and drops the lump.
                            s.DeActiveBuff(BuffType.PURPLELUMP, 0);
                        }
                    }
                    break;

                case BuffType._STONE:
                    // These passive types only accumulate value here; their description reads it.
                    value += num;
                    break;

                case BuffType._BASEOFSURVIVE:
                    value += num;
                    break;

                case BuffType._FROZENSIENTIST:
                    value += num;
                    break;

                // attValue is raised by num each time and value keeps the sum, which removal
                // subtracts in one step.
                case BuffType._DRUG:
                    value += num;
                    _target.data.attValue += num;
                    break;

                case BuffType._ARMOR:
                    value += num;
                    break;

                // Accuracy is lowered additively here, while DARK changes it multiplicatively;
                // each removal reverses only its own change.
                case BuffType._EYEATTACKER:
                    value += num;
                    _target.data.accuracy -= num;
                    break;

                case BuffType._DIVIOUS:
                    value += num;
                    break;

                // Keeps value between 0 and maxValue when a cap is set.
                case BuffType._DEXHAND:
                    value += num;
                    if (value < 0)
                        value = 0;
                    if (maxValue != 0)
                    {
                        if (maxValue >= value)
                        {
                        }
                        else
                            value = maxValue;
                    }
                    break;

                case BuffType._SCARMAKE:
                    value += num;
                    break;

                case BuffType._GLUEARMOR:
                    value += num;
                    // The WETNESS is credited to this buff's name rather than to caster.
                    _target.GetBuff(BuffType.WETNESS, buffName);
                    break;

                case BuffType._FIREARMOR:
                    // Same divide-out-then-add pattern as VITALUP, applied to fireDef.
                    float temp6 = value;
                    if (temp6 != (float)0)
                    {
                        _target.fireDef /= temp6;
                        value = (temp6 + num);
                    }
                    else
                    {
                        value = 1 + num;
                    }
                    _target.fireDef *= value;
                    break;

                case BuffType.FIGHTER:
                    // Both add num to a target stat and keep the sum in value, which removal
                    // subtracts.
                    value += num;
                    _target.cardPercentage[Card.CardType.ATTACKCARD] += num;
                    break;

                case BuffType.HUNTER:
                    value += num;
                    _target.data.criticalPer += num;
                    break;
            }
        }
        // Set after the switch, so the isActive checks above still see false on the first
        // application.
        isActive = true;
    }

    /// <summary>
    /// Reverses the effect for _count stacks, one when called by TimerStart; most branches end with
    /// DropBuff, while FIRE, WETNESS and BLOODSTARVE can keep remaining stacks instead.
    /// </summary>
    public void DeActiveBuff<T>(T target, int _count)
    {
        Stats _target = null;

        if (target.GetType().IsSubclassOf(typeof(Stats)) || target.GetType().Equals(typeof(Stats)))
        {
            _target = target as Stats;
        }

        if (_target != null)
        {
            // The marker is destroyed once fewer than one stack would remain, including the
            // 0-stack call from RETURNPURPLE when count is 0.
            if (targetEffect != null && count - _count < 1)
                Destroy(targetEffect);

            switch (type)
            {
                case BuffType.GUARD:
                    _target.DropBuff(type);
                    break;

                case BuffType.EATTING:
                    _target.DropBuff(type);
                    break;

                case BuffType.POISON:
                    _target.DropBuff(type);
                    break;

                case BuffType.STUN:
                    _target.RestartAnimation(type);
                    _target.DropBuff(type);
                    break;

                case BuffType.FROZEN:
                    // Divides out the product that ActiveBuff kept in value.
                    _target.frozen /= value;
                    _target.AttackSpeedSet();
                    _target.DropBuff(type);
                    break;

                case BuffType.GLUE:
                    // Dividing by value undoes the latest factor, since ActiveBuff replaced
                    // earlier factors rather than stacking them.
                    _target.slow /= value;
                    _target.AttackSpeedSet();
                    // Removes the WETNESS stacks that GLUE's activations added, one per GLUE
                    // stack.
                    _target.DeActiveBuff(BuffType.WETNESS, count);
                    _target.DropBuff(type);
                    break;

                case BuffType.FIRE:
                    // The expiry tick deals addValue/2 with the reactive sound; the re-application
                    // below deals another num/2, so with addValue 10 and count 2 the target takes
                    // 5, 5, then 5 before FIRE drops.
                    if (!_target.myBuff.ContainsKey(BuffType.GOODTEMP) && !_target.myBuff.ContainsKey(BuffType.FROZEN) && !_target.myBuff.ContainsKey(BuffType.WETNESS))
                    {
                        // noText is true and reActive is true, so the reactive clips are used and
                        // no name floats.
                        effectBuff(target, true, true);
                        _target.Damaged(addValue / 2, type, true);
                    }
                    else if (_target.myBuff.ContainsKey(BuffType.GOODTEMP))
                    {
                    }
                    else if (_target.myBuff.ContainsKey(BuffType.FROZEN))
                    {
                        _target.GetBuff(BuffType.GOODTEMP, caster);
                    }
                    else if (_target.myBuff.ContainsKey(BuffType.WETNESS))
                    {
                    }

                    // Clearing timerAnimation makes ActiveBuff start a new timer; the coroutine
                    // that called this then finishes.
                    if (count - _count > 0)
                    {
                        count -= _count;
                        els = 0;
                        timerAnimation = null;
                        ActiveBuff(_target, addValue);
                    }
                    else
                    {
                        _target.DropBuff(type);
                    }

                    break;

                case BuffType.LUNCHTIME:
                    // When the target has an "EatLunch" skill, it is queued with value as its heal
                    // amount; otherwise the buff is dropped with no heal.
                    if(_target.mySkillDictionary.ContainsKey("EatLunch"))
                    {
                        
                        _target.mySkillDictionary["EatLunch"].casting[0].buffValue = value;
                        _target.skillQue.Enqueue(_target.mySkillDictionary["EatLunch"]);
                        value = 0;
                    }
                    _target.DropBuff(type);
                    break;

                case BuffType.DARK:
                    // Divides out the product ActiveBuff applied to accuracy.
                    _target.data.accuracy /= value;
                    _target.DropBuff(type);
                    break;

                case BuffType.WETNESS:
                    // Lowers the stack count when some remain; the marker was already destroyed
                    // above once fewer than one would remain.
                    if(count - _count > 0)
                    {
                        count -= _count;
                    }
                    else
                    _target.DropBuff(type);
                    break;

                case BuffType.GOODTEMP:
                    _target.DropBuff(type);
                    break;

                case BuffType.STEAL:
                    _target.DropBuff(type);
                    break;

                case BuffType.TARGET:
                    // Subtracts the running total kept in value, cast to int.
                    _target.data.Agro -= (int)value;
                    _target.DropBuff(type);
                    break;

                case BuffType.HEAL:
                    _target.DropBuff(type);
                    break;

                case BuffType.BEGGING:
                    // Summons whose summoner is this target are killed along with the buff.
                    _target.RestartAnimation(BuffType.BEGGING);
                    List<Stats> allys = BattleManager.instance.FindAlly(_target);
                    for (int i = 0; i < allys.Count; i++)
                    {
                        if (allys[i].summoner == _target)
                            allys[i].Die(null, "self");
                    }
                    _target.DropBuff(type);
                    break;

                case BuffType.BLOOD:
                    _target.DropBuff(type);
                    break;

                case BuffType.BLOODSTARVE:
                    if (count > 1)
                    {
                        count--;
                        els = 0;
                        timerAnimation = null;
                        ActiveBuff(_target, addValue);
                    }
                    else
                    {
                        // Only the last stack divides the factor out; earlier expiries re-apply
                        // with one stack fewer, which recomputes the factor.
                        _target.slow /= value;
                        _target.AttackSpeedSet();
                        _target.DropBuff(type);
                    }
                    break;

                case BuffType.BIRDHELP:
                    List<Stats> allyBirdHelp = BattleManager.instance.FindAlly(_target);
                    for (int i = 0; i < allyBirdHelp.Count; i++)
                    {
                        if (allyBirdHelp[i].summoner == _target)
                            allyBirdHelp[i].Die(null, "self");
                    }
                    _target.DropBuff(type);
                    break;

                case BuffType.VITALUP:
                    // Keeps the HP ratio again: 60 of 120 with the factor 1.2 removed becomes 50
                    // of 100.
                    float temp2 = ((float)_target.data.currentHP / (float)_target.GetHP());
                    _target.health /= value;
                    _target.data.currentHP = _target.GetHP() * temp2;
                    _target.DropBuff(type);
                    break;

                case BuffType.SHIELDBREAK:
                    // def holds only this buff's factor, so it is reset to 1 rather than divided.
                    _target.def = 1;
                    _target.DropBuff(type);
                    break;

                case BuffType.WARM:
                    _target.warm /= value;
                    _target.AttackSpeedSet();
                    _target.DropBuff(type);
                    break;

                case BuffType.PURPLELUMP:
                    // The damage stored in value is dealt on removal, whether by expiry or by
                    // RETURNPURPLE.
                    _target.Damaged(value, BuffType.PURPLELUMP, true);
                    _target.DropBuff(type);
                    break;
                case BuffType.RETURNPURPLE:
                    _target.DropBuff(type);
                    break;

                case BuffType._STONE:
                    _target.DropBuff(type);
                    break;

                case BuffType._BASEOFSURVIVE:
                    _target.DropBuff(type);
                    break;

                case BuffType._FROZENSIENTIST:
                    _target.DropBuff(type);
                    break;

                case BuffType._DRUG:
                    // A 10-second stun follows when the timer has run past time, as on natural
                    // expiry where els overshoots; a removal before expiry has no stun.
                    if (els > time)
                        _target.GetBuff(BuffType.STUN, _target.data.characterName, 10f);
                    _target.data.attValue -= value;
                    _target.DropBuff(type);
                    break;

                case BuffType._ARMOR:
                    _target.DropBuff(type);
                    break;

                case BuffType._EYEATTACKER:
                    // Gives back the accuracy total that ActiveBuff subtracted.
                    _target.data.accuracy += value;
                    _target.DropBuff(type);
                    break;

                case BuffType._DIVIOUS:
                    _target.DropBuff(type);
                    break;

                case BuffType._DEXHAND:
                    _target.DropBuff(type);
                    break;

                case BuffType._SCARMAKE:
                    _target.DropBuff(type);
                    break;

                case BuffType._GLUEARMOR:
                    // Removes WETNESS stacks equal to this buff's count.
                    _target.DeActiveBuff(BuffType.WETNESS, count);
                    _target.DropBuff(type);
                    break;

                case BuffType._FIREARMOR:
                    // Divides out the factor ActiveBuff applied to fireDef.
                    _target.fireDef /= value;
                    _target.DropBuff(type);
                    break;

                case BuffType.FIGHTER:
                    // Subtracts the chance total kept in value.
                    _target.cardPercentage[Card.CardType.ATTACKCARD] -= value;
                    _target.DropBuff(type);
                    break;

                case BuffType.HUNTER:
                    _target.data.criticalPer -= value;
                    _target.DropBuff(type);
                    break;

                case BuffType.SHIELDMAN:
                    _target.DropBuff(type);
                    break;
            }
        }
    }

    IEnumerator TimerStart<T>(T target)
    {
        // Time.deltaTime is scaled time, so the countdown pauses when the time scale is 0; a
        // restack that resets els keeps this same loop running longer.
        while (els < time)
        {
            els += Time.deltaTime;

            image.fillAmount = Mathf.Lerp(0, 1, els / time);

            yield return null;
        }

        // Exactly one stack is removed per expiry; FIRE and BLOODSTARVE may re-apply and start a
        // new timer from inside this call.
        DeActiveBuff(target, 1);

        yield return null;
    }
}
