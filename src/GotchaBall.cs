using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One action ball of the coin-bet machine. Its colour is the bet that drew it, and skill is what
/// the pull queued on the hero.
/// </summary>
public class GotchaBall : MonoBehaviour
{
    /// <summary>
    /// One colour per bet: a bet of n coins gives (BallColor)(n - 1).
    /// </summary>
    public enum BallColor
    {
        Green, Blue, Purple, Gold
    }

    static readonly Color[] colors = { new Color(0.3f, 0.8f, 0.3f), new Color(0.3f, 0.5f, 1f), new Color(0.7f, 0.3f, 0.9f), new Color(1f, 0.8f, 0.2f) };

    public Image image;
    public BallColor ballColor;
    public Skill skill;

    public void SetBall(BallColor color, Skill _skill)
    {
        ballColor = color;
        skill = _skill;
        image.color = colors[(int)color];
    }
}
