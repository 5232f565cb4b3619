/*
 * Shows glass damage by shifting the main texture. OnGlassDamaged moves the texture by offset and
 * plays a sound. OnDeattachAddon suppresses that reaction until OnReset restores origOffset.
 */
using UnityEngine;

public class GlassShiftTexture : MonoBehaviour 
{
	public GameObject playerRef;
	public Vector2 offset;
	public Vector2 origOffset;
	protected DD_VehicleSounds vehicleSounds;
	
	private void Awake()
	{
		// Reading material gives this renderer its own material instance, so the offset does not
		// reach other objects.
		gameObject.GetComponent <MeshRenderer>().material.mainTextureOffset = origOffset;
		
		vehicleSounds = playerRef.GetComponentInChildren <DD_VehicleSounds>();
	}
	
	private void OnGlassDamaged()
	{
		if(!isEnabled)
			return;
		
		gameObject.GetComponent <MeshRenderer>().material.mainTextureOffset = origOffset + offset;
		vehicleSounds.SendMessage ("PlayGlassDamagedSound");
	}

	public bool isEnabled = true;
	
	private void OnDeattachAddon()
	{
		isEnabled = false;
	}
	
	private void OnReset()
	{
		isEnabled = true;
		gameObject.GetComponent <MeshRenderer>().material.mainTextureOffset = origOffset;
	}
}
