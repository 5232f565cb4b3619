/*
 * Plays particle systems and turns colliders on or off, each picked by name from the two
 * inspector-assigned arrays. ExecuteInEditMode makes the component run in the editor as well as in
 * play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimEvents : MonoBehaviour
{
    public ParticleSystem[] emitters;
    public Collider[] colliders;

    public void PlayEmitter(string name)
    {
        // This is a substring match, so every emitter whose name contains the argument plays; an
        // argument of "Dust" would start both "Dust" and "DustBig".
        foreach (ParticleSystem obj in emitters)
        {
            if (obj.name.Contains(name))
            {
                obj.Play();
            }
        }
    }

    public void EnableCollider(string name)
    {
        Debug.Log("enable" + name);
        foreach (Collider obj in colliders)
        {
            Debug.Log("name to check" + obj.name);
            // Exact name match here, unlike PlayEmitter; this activates the whole GameObject and
            // enables the Collider component that DisableCollider disables.
            if (obj.name == name)
            {
                Debug.Log("found");
                obj.gameObject.active = true;
                obj.enabled = true;
            }
        }
    }


    /// <summary>
    /// Only the Collider component is switched off; the GameObject that EnableCollider activates
    /// stays active.
    /// </summary>
    public void DisableCollider(string name)
    {
        foreach (Collider obj in colliders)
        {
            if (obj.name == name)
            {
                obj.enabled = false;
            }
        }
    }
}
