/*
 * Plain holder for a trap's effect duration, whether the player activates it, and its TrapManager
 * type, all set once by the constructor.
 */
using UnityEngine;
public class TrapData 
{
	public float effectDuration;
	public bool activateByPlayer;
	public TrapManager.TrapType trapType;
	
	
	public TrapData( float effect_duration, bool activate_by_player, TrapManager.TrapType trap_type )
	{
		effectDuration = effect_duration;
		activateByPlayer = activate_by_player;
		trapType = trap_type;
	}
}
