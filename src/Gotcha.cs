using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's coin-bet machine. A fighter bets n coins, the bet gives a ball of colour n - 1, and
/// the colour decides by chance between the fighter's special skills and its normal ones. The drawn
/// skill is queued on the fighter, and its units draw by the same ball; the turn loops use the
/// queues. The hero's pulls are shown as balls, oldest first, and each ball leaves once the hero
/// has used its skill.
/// </summary>
public class Gotcha : MonoBehaviour
{
    public static Gotcha instance;

    /// <summary>
    /// The player's bet, from 1 to the number of ball colours.
    /// </summary>
    public static int currentCoin = 1;

    static readonly int colorCount = System.Enum.GetValues(typeof(GotchaBall.BallColor)).Length;

    public bool auto;

    [Header("Balls")]
    public GameObject ballPrefab;
    public Transform ballParent;

    [Header("Bet")]
    public Text coinText;
    public Image autoImage;

    List<GotchaBall> balls = new List<GotchaBall>();

    private void Awake()
    {
        instance = this;
        CoinInit();
    }

    /// <summary>
    /// The hero's queue is used by the battle loop, so the oldest balls leave once fewer of their
    /// skills are left in it than balls are shown. Skills queued by orbs or buffs are not counted.
    /// </summary>
    private void Update()
    {
        if (balls.Count == 0)
            return;
        int queued = 0;
        foreach (Skill s in BattleManager.instance.playerST.skillQue)
        {
            if (balls.Exists(b => b.skill == s))
                queued++;
        }
        while (balls.Count > queued)
        {
            Destroy(balls[0].gameObject);
            balls.RemoveAt(0);
        }
    }

    public void AutoAnimation(bool on)
    {
        auto = on;
        autoImage.color = on ? new Color(1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// The auto button: turns auto on or off.
    /// </summary>
    public void Auto()
    {
        AutoAnimation(!auto);
    }

    /// <summary>
    /// Removes the balls shown. The skills already queued stay queued.
    /// </summary>
    public void BallInit()
    {
        foreach (GotchaBall b in balls)
        {
            Destroy(b.gameObject);
        }
        balls.Clear();
    }

    public void CoinInit()
    {
        currentCoin = 1;
        coinText.text = currentCoin.ToString();
    }

    /// <summary>
    /// Raises the bet by one, up to the number of colours.
    /// </summary>
    public void Right()
    {
        if (currentCoin < colorCount)
            currentCoin++;
        coinText.text = currentCoin.ToString();
    }

    public void Click()
    {
        StartGotcha(BattleManager.instance.playerST, currentCoin);
    }

    /// <summary>
    /// Takes n coins from fighter and queues the drawn skill on it, and a skill drawn by the same
    /// ball on each of its living units. Nothing happens when the fighter has fewer than n coins,
    /// n is not a colour, or it has no skill to draw.
    /// </summary>
    public void StartGotcha(Stats fighter, int n)
    {
        if (n < 1 || n > colorCount || fighter.coin < n)
            return;
        GotchaBall.BallColor color = (GotchaBall.BallColor)(n - 1);
        Skill skill = Draw(fighter, color);
        if (skill == null)
            return;
        fighter.coin -= n;
        fighter.skillQue.Enqueue(skill);
        foreach (Stats unit in fighter.units)
        {
            Skill unitSkill = unit.condition != Stats.Condition.Die ? Draw(unit, color) : null;
            if (unitSkill != null)
                unit.skillQue.Enqueue(unitSkill);
        }
        if (fighter == BattleManager.instance.playerST)
        {
            GotchaBall ball = Instantiate(ballPrefab, ballParent).GetComponent<GotchaBall>();
            ball.SetBall(color, skill);
            balls.Add(ball);
        }
    }

    /// <summary>
    /// A ball of colour c draws a SKILL with chance (c + 1) / (colours + 1), so 20% for one coin up
    /// to 80% for four, and a NORMAL otherwise. A fighter without one kind draws the other;
    /// AFTERSKILL skills are never drawn.
    /// </summary>
    Skill Draw(Stats fighter, GotchaBall.BallColor color)
    {
        List<Skill> skills = new List<Skill>();
        List<Skill> normals = new List<Skill>();
        foreach (Skill s in fighter.mySkill)
        {
            if (s.skillOrNormal == Skill.SkillOrNormal.SKILL)
                skills.Add(s);
            else if (s.skillOrNormal == Skill.SkillOrNormal.NORMAL)
                normals.Add(s);
        }
        bool special = Random.Range(0f, 1f) < ((int)color + 1f) / (colorCount + 1f);
        List<Skill> pool = (special && skills.Count > 0) || normals.Count == 0 ? skills : normals;
        if (pool.Count == 0)
            return null;
        return pool[Random.Range(0, pool.Count)];
    }
}
