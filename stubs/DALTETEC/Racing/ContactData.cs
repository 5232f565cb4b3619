// Stand-in for the studio framework's DALTETEC.Racing.ContactData: where and on what a wheel touches the ground.
using DALTETEC.Math;

namespace DALTETEC.Racing
{
	/// <summary>
	/// A wheel's contact with the ground: point, surface normal and kind of surface.
	/// </summary>
	public class ContactData
	{
		/// <summary>The kind of surface under a wheel (None: nothing to leave marks on).</summary>
		public enum SurfaceType
		{
			None,
			Ground
		}

		protected DALTETECVector3 position;
		protected DALTETECVector3 normal;
		protected SurfaceType typeOfSurface;

		public ContactData(DALTETECVector3 position, DALTETECVector3 normal, SurfaceType typeOfSurface)
		{
			this.position = position;
			this.normal = normal;
			this.typeOfSurface = typeOfSurface;
		}

		public DALTETECVector3 Position
		{
			get { return position; }
		}

		public DALTETECVector3 Normal
		{
			get { return normal; }
		}

		public SurfaceType TypeOfSurface
		{
			get { return typeOfSurface; }
		}
	}
}
