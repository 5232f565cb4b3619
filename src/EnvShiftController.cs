/*
 * Rotates the reflection cubemap of the vehicle's reflective materials as the vehicle moves. On
 * wake it collects each distinct material, under the child mesh renderers, that uses the named
 * shader. Each frame it adds speed times frame time to an angle and writes a Y-axis rotation into
 * every collected material's _CubeMatrix; OnCarMaterialChanged rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// EnvShiftController
/// </summary>
public class EnvShiftController : MonoBehaviour
{
	protected DALTETEC.Racing.IVehiclePhysics physics;
	protected Material[] materials;
	protected float angle;
	protected Shader shader;
	
	
	private void Awake()
	{
		physics = gameObject.GetComponentInChildren <VehiclePhysics> ();
		SetupEnvShiftMaterials();
		
		angle = 0.0f;
	}
	
	private void SetupEnvShiftMaterials()
	{
		if(shader == null)
		{
			shader = Shader.Find ("Reflective/Bumped Specular RC");
		}
		
		List <Material> materialsList = new List<Material> ();
		MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren <MeshRenderer> ();
		
		foreach(MeshRenderer meshRenderer in meshRenderers)
		{
			// Reading sharedMaterials means the matrix reaches every renderer sharing a material,
			// and IndexOf keeps each material listed once.
			for(int i=meshRenderer.sharedMaterials.Length-1; i >= 0; i--)
			{
				Material material = meshRenderer.sharedMaterials[i];
				if(material.shader == shader && materialsList.IndexOf(material) < 0)
				{
					materialsList.Add (material);
				}
			}
		}
	
		materials = materialsList.ToArray ();
	}
	
	private void OnCarMaterialChanged()
	{
		SetupEnvShiftMaterials();
	}
	
	private void Update()
	{
		// AngleAxis takes degrees and the angle is never wrapped: at speed 20 and frame time 0.02
		// it gains 0.4 per frame.
		angle += physics.CurrentSpeed * 1.0f * TimeManager.Instance.MasterSource.DeltaTime;

		foreach (Material material in materials)
			material.SetMatrix ("_CubeMatrix", Matrix4x4.TRS (Vector3.zero, Quaternion.AngleAxis (angle, Vector3.up), Vector3.one));
	}
}
