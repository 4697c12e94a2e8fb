/*
 * Destroys its GameObject once the attached particle system is no longer alive.
 */
using UnityEngine;

public class FXAutoDestroy : MonoBehaviour
{
	private ParticleSystem ps;
	
	//=======

	private void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}
	
	private void Update()
	{
		if(!ps.IsAlive())
		{
			Destroy(gameObject);
		}
	}
}
