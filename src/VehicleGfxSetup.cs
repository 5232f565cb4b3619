/*
 * Loads a per-car texture from Resources and puts it on every material whose name starts with
 * mdd_player.
 */
using UnityEngine;

public class VehicleGfxSetup : MonoBehaviour {
	
	public void SetupVehicleGfx(int idx) {
		

		string texturePath = "VehicleTextures/";
		
		// The index is padded to two digits: idx 3 on an enemy loads "VehicleTextures/Enemy03",
		// and idx 12 on the Player-tagged car loads "VehicleTextures/Player12_D". If the resource
		// is missing, tex is null and null is assigned.
		if (!gameObject.CompareTag("Player"))
		{
			texturePath += "Enemy";
						
			if (idx < 10) {
				texturePath += "0";
			}
			
			texturePath += idx.ToString();
		}
		else
		{
			texturePath += "Player";
			if (idx < 10) {
				texturePath += "0";
			}
			
			texturePath += idx.ToString() + "_D";
		}
		
		Texture  tex = Resources.Load(texturePath, typeof(Texture)) as Texture;
				
		MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
		
		for (int i = 0; i < rends.Length; i++) {
			// Renderer.materials returns per-renderer instances, so only this car's materials
			// change.
			for (int j = 0; j < rends[i].materials.Length; j++) {
				Material mat = rends[i].materials[j];
				
				if (mat.name.StartsWith("mdd_player")) {
					mat.mainTexture = tex;
				}
			}
		}
	}
}
