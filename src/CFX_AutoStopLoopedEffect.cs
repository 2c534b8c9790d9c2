/*
 * Counts effectDuration down from each enable and, when it runs out, stops the particle system and
 * its child systems and disables any CFX_Demo_Translate on the same object.
 */
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;
	private float d;

	void OnEnable()
	{
		d = effectDuration;
	}

    void  Update()
    {
	    if (d > 0)
	    {
		    d -= Time.deltaTime;
		    if (d <= 0)
		    {
			    //Stop particle system
			    GetComponent<ParticleSystem>().Stop(true);
			    //Disable translate script
			    CFX_Demo_Translate _script = gameObject.GetComponent<CFX_Demo_Translate>();
			    if (_script!=null)
			    _script.enabled = false;		    
		    }
	    }
    }
}
