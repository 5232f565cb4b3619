/*
 * Animates an electric effect by moving the material's horizontal texture offset 0.2 forward,
 * frequency times per second. EnableTrapFx and DisableTrapFx switch this script and its mesh
 * renderer on or off together.
 */
using UnityEngine;

public class ElectricFx : MonoBehaviour
{
	public float frequency = 12;
	public float speed = 1;
	
	protected float t = 0;
	
	void Update () 
	{
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		t+=dt;
		Vector2 offset = renderer.material.mainTextureOffset;
		// With frequency 12, a step comes once t passes about 0.083 s. Then t restarts at zero.
		if( t > 1.0f / frequency )
		{
			offset.x += 0.2f;
			t = 0;
		}
		offset.x = DALTETEC.Math.DALTETECMath.Frac( offset.x );
		renderer.material.mainTextureOffset = offset;
	}
	
	void EnableTrapFx()
	{
		enabled = true;
		gameObject.GetComponent <MeshRenderer>().enabled = true;
	}
	
	void DisableTrapFx()
	{
		gameObject.GetComponent <MeshRenderer>().enabled = false;
		enabled = false;
	}
}
