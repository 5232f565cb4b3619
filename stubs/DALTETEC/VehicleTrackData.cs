// Stand-in for the studio framework's VehicleTrackData: where a car is along a race track.
using UnityEngine;
using DALTETEC.Math;

/// <summary>
/// A car's place on a race track. An arena has no track: the tangent is zero unless set.
/// </summary>
public class VehicleTrackData : MonoBehaviour
{
	protected DALTETECVector3 tokenTangent;

	/// <summary>The track's direction at the car.</summary>
	public DALTETECVector3 TokenTangent
	{
		get { return tokenTangent; }
		set { tokenTangent = value; }
	}
}
