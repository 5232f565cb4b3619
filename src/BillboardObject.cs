/*
 * Turns the object about the vertical axis so it faces the main camera, and bobs it above its
 * spawn point every frame. Awake caches the camera, found by its MainCamera tag, and the start
 * position that Update offsets from.
 */
using UnityEngine;
using LibUniSWF;
using Events;

public class BillboardObject : MonoBehaviour
{
	
	
	//#region NON SERIALIZABLE MEMBERS
	protected Camera camRef;
	protected bool started = false;
	protected Vector3 startPos;

	//#endregion
	
	
	//#region PUBLIC MEMBERS


	public float floatingAmplitude = 0.5f;
	//#endregion
	
	
	//#region EVENTS
	void OnLevelStarted()
	{

		started = true;

	}
	//#endregion
	
	
	//#region UNITY CALLS
	void Awake()
	{
		camRef = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		startPos = transform.position;
	}
	
	void Update()
	{
		
		Vector3 camDir = camRef.transform.position - this.transform.position;
		// Zeroing y keeps the facing direction horizontal, so the object only turns about the
		// vertical axis and never tilts toward the camera.
		camDir.y = 0;
		camDir.Normalize();

		transform.LookAt(transform.position + camDir * 5, Vector3.up);

		// The value 1+sin runs from 0 to 2, so the object rises from startPos up to
		// 2*floatingAmplitude above it, which is 0 to 1 with the default 0.5. It never sinks below
		// startPos.
		transform.position = startPos + new Vector3(0, (1+Mathf.Sin(TimeManager.Instance.MasterSource.TotalTime)) * floatingAmplitude, 0);
		
	}
	
	//#endregion
}
