// Stand-in for the Unity engine's AssetBundle: a downloaded asset pack; here every asset asked for is a blank placeholder.
using System;

namespace UnityEngine
{
	/// <summary>An asset pack: Load gives a blank asset of the asked type (a GameObject as a prefab) named name.</summary>
	public sealed class AssetBundle : Object
	{
		bool m_Unloaded;

		public AssetBundle()
		{
			name = "";
		}

		/// <summary>A blank asset, or null once the bundle is unloaded.</summary>
		public Object Load(string name, Type type)
		{
			if (m_Unloaded)
				return null;
			return Resources.Placeholder(name, type);
		}

		/// <summary>Frees the bundle: later loads give nothing. Assets already loaded stay.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Unloaded = true;
		}
	}
}
