// Stand-in for the studio framework's DALTETEC.Core.CoreUtils: array helpers.
namespace DALTETEC.Core
{
	/// <summary>
	/// Array helpers.
	/// </summary>
	public static class CoreUtils
	{
		/// <summary>
		/// Shuffles the array in place (Fisher-Yates), drawing from rng.
		/// </summary>
		public static void Shuffle<T>(T[] array, System.Random rng)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = rng.Next(i + 1);
				T tmp = array[i];
				array[i] = array[j];
				array[j] = tmp;
			}
		}
	}
}
