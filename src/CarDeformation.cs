using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dents the car's meshes around impact points and can move them back toward the mesh copied in
/// Start, either fully or partly.
/// </summary>
public class CarDeformation : MonoBehaviour
{
	public MeshFilter [] optionalMeshList;
	private List<Vector3[]>origMeshes;
	private MeshFilter[] meshfilters;
	
	public float maxMoveDelta = 0.3f; // max distance of every vertex that is closer then DemolutionRange
	
	public float maxCollisionStrength = 50.0f;
	
	public float YforceDamp = 0.05f;
	
    public float demolutionRange = 0.45f;
    private float sqrDemRange;
		
	public float impactDirManipulator = 0.85f; // between 0 and 1
	
    public void Awake()
    {
		if(optionalMeshList.Length > 0)
			meshfilters = optionalMeshList;
		else
		{
			meshfilters = new MeshFilter[1];
			meshfilters[0] = GetComponent<MeshFilter>();
		}
		
        sqrDemRange = demolutionRange * demolutionRange;
    }
	
	/// <summary>
	/// The original vertices are stored only for objects that have PlayerKeyboardInputs. On other
	/// objects origMeshes stays null, so OnReset would throw.
	/// </summary>
	void Start()
	{
		if(GetComponent<PlayerKeyboardInputs>() == null)
			 return;
        
        Debug.Log("START OF CARDEFORMATION ... PlayerKeyboardInputs = " + GetComponent<PlayerKeyboardInputs>());
		
		origMeshes = new List<Vector3[]>();
        for(int j=0;j<meshfilters.Length;j++)
		{
			Vector3[] originalMesh = new Vector3[meshfilters[j].mesh.vertexCount];
	        for(int i=0; i<meshfilters[j].mesh.vertexCount; i++)
	        {
	            Vector3 tmp = meshfilters[j].mesh.vertices[i];
	            originalMesh[i] = new Vector3(tmp.x, tmp.y, tmp.z);
	        }
			origMeshes.Add(originalMesh);
		}
	}
    	
    public void OnReset()
    {
        Debug.Log("*** OnReset ***");

		for(int j=0;j<meshfilters.Length;j++)
		{
	        meshfilters[j].mesh.vertices = origMeshes[j]; // setting back to original Mesh (whole car is going back to the original (intact) meshesh)
	        meshfilters[j].mesh.RecalculateBounds();
		}
    }
    
    private void OnHealthRestored(float newEnergy)
    {
        if (GetComponent<PlayerKeyboardInputs>() == null) return;

        // The energy is read as a percentage of the way back to the original mesh, for example 30
        // moves each vertex 30% of the remaining distance.
        float coeff = newEnergy * 0.01f;
        Debug.Log("OnHealthRestored newEnergy " + newEnergy + " coeff " + coeff);

        for (int i = 0; i < meshfilters.Length; i++)
        {
            // Skips hidden parts and parts that have a Rigidbody of their own, which would be
            // detached pieces.
            if (meshfilters[i].gameObject.GetComponent<MeshRenderer>().enabled == false || meshfilters[i].gameObject.GetComponent<Rigidbody>() != null)
            {
                continue;
            }

            Vector3[] mesh = meshfilters[i].mesh.vertices;
            Vector3[] origMesh = origMeshes[i];
            for (int k = 0; k < mesh.Length; k++)
            {
                mesh[k] = mesh[k] + (origMesh[k] - mesh[k]) * coeff;
            }

            meshfilters[i].mesh.vertices = mesh;
            meshfilters[i].mesh.RecalculateBounds();
        }
    }

	public void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit)
	{
		Vector3 relativeVelocity = vehicleCollisionHit.collision.relativeVelocity;
		// Damps the vertical part of the impact so bumps from above or below dent less.
		relativeVelocity.y *= YforceDamp;
		for (int i=0; i<vehicleCollisionHit.collision.contacts.Length; ++i)
		{
			// Every contact point gets the same force. For example, intensity 1 at 25 m/s against
			// a maximum of 50 gives 0.5.
			float intensity = vehicleCollisionHit.intensity * relativeVelocity.magnitude;
			OnMeshForce(vehicleCollisionHit.collision.contacts[i].point, Mathf.Clamp01(intensity/maxCollisionStrength));
		}
	}
	
	public void OnMeshForce(Vector3 originPos, float force)
	{
		force = Mathf.Clamp01(force);
		
		for (int j=0; j<meshfilters.Length; j++)
		{
			if (meshfilters[j].gameObject.GetComponent<MeshRenderer>().enabled == false || meshfilters[j].gameObject.GetComponent<Rigidbody>() != null)
			{
				continue;
			}
			Vector3[] mesh = meshfilters[j].mesh.vertices;
			Vector3 meshPos = meshfilters[j].transform.position;
			Quaternion meshRot = meshfilters[j].transform.rotation;
			Quaternion invTr = Quaternion.Inverse(transform.rotation); // for trasforming world position to local car position
			for (int i = 0; i < mesh.Length; i++)
			{
				Vector3 vertexPos = Vector3.Scale(mesh[i], transform.localScale);

				Vector3 worldVertexPos = meshPos + meshRot * vertexPos;

				Vector3 impactDir = worldVertexPos - originPos; // dir between the vertex and the impact
				
				Vector3 invImpactDir = transform.position - worldVertexPos; // inverse dir, between car's gracvity center and the vertex
				invImpactDir.y = 0;
				
				// Only vertices within demolutionRange of the impact are moved. The push falls off
				// linearly with squared distance, from maxMoveDelta * force at the centre to 0 at
				// the edge.
				if (impactDir.sqrMagnitude < sqrDemRange) // impact distance from the vertex is shorter then DemolutionRange (the radius).
				{
					float distanceFromVertex = Mathf.Clamp01(impactDir.sqrMagnitude / sqrDemRange); // distance coeff between 0 (mid of impact) and 1 (the border of the radius = try to smooth with near neighbours to avoid triangle like edges)
						
					float softImpactFactor = force * (1f - distanceFromVertex) * maxMoveDelta; // how many power impact has on this vertex ---- all *force* for contact
					
					// Blends the direction away from the impact with the direction toward the car
					// centre, so dents point inward rather than only along the hit.
					Vector3 dirForVertex = Vector3.Slerp(impactDir, invImpactDir, impactDirManipulator).normalized * softImpactFactor; // dir for the vertex
	
					mesh[i] += invTr * dirForVertex; // trasforming from world position to local car position
				}
			}
			
			meshfilters[j].mesh.vertices = mesh; // setting new pos
			meshfilters[j].mesh.RecalculateBounds();
		}
	}
}
