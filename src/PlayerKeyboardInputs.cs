using DALTETEC.Math;
using UnityEngine;


/// <summary>
/// This class is an example of simple keyboard inputs handler. 
/// Can be replaced by your own inputs output provier or even touch screen inputs.
/// </summary>
public class PlayerKeyboardInputs : VehicleInputs 
{	
	/// <summary>
	/// Gets the throttle input value in range [-1, 1]. 
	/// </summary>
	/// <value>The throttle.</value>
	public override float Throttle
	{
		get
		{
			return Input.GetAxis ( "Vertical" );
		}
	}
	
	/// <summary>
	/// Gets the steering input value in range [-1, 1]. 
	/// </summary>
	/// <value>The steering.</value>
	public override float Steering
	{
		get
		{
			float value = Input.GetAxis ( "Horizontal" );
			if (value >= 0.0f)
			{
				return DALTETECMath.Pow ( value, 0.55f );
			}
			else
			{
				return -DALTETECMath.Pow ( -value, 0.55f ); 	
			}
		}
	}

	/// <summary>
	/// Gets the handbrake input state.
	/// </summary>
	/// <value><c>true</c> if handbrake is pressed; otherwise, <c>false</c>.</value>
	public override bool Handbrake
	{
		get
		{
			return Input.GetKey ( KeyCode.X );
		}
	}
	
	/// <summary>
	/// Keyboard input is off whenever AI drives.
	/// </summary>
	private void SetAIEnabled(bool flag)
	{
		enabled = !flag;
	}
	
	private void DisableInputs()
	{
		enabled = false;
	}
	
}
