/*
 * When enabled, plays the Animator state named after the event type, but only if the base layer
 * has it.
 */
using UnityEngine;

public class StageEvent : MonoBehaviour
{
    #region PUBLIC_VALUE
    public Animator anim;

    public GameManager.eventType type;

    #endregion

    private void OnEnable()
    {
        anim = GetComponent<Animator>();

        // Without a matching state, nothing plays and the animator keeps its default state.
        if (anim.HasState(anim.GetLayerIndex("Base Layer"), Animator.StringToHash(type.ToString())))
        {
            anim.Play(type.ToString());
        }
    }
}
