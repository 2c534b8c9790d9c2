/*
 * On enable, plays a random clip from clips through MapAudio when any are set. It then checks the
 * particle system every half second and, once it and its children stop, deactivates or destroys
 * the object.
 */
using System.Collections;
using UnityEngine;
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
    public AudioClip[] clips;

    void OnEnable()
    {
        if(clips.Length >0)
        {
            MapAudio.instance.StartUISound(clips[Random.Range(0,clips.Length)]);
        }
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive ()
	{
		ParticleSystem ps = this.GetComponent<ParticleSystem>();
		
		while(ps != null)
		{
			yield return new WaitForSeconds(0.5f);
			if(!ps.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else
					GameObject.Destroy(this.gameObject);

				break;
			}
		}
	}
}
