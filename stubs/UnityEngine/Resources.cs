// Stand-in for the Unity engine's Resources: loading an asset by path gives a blank placeholder of the asked type.
using System;

namespace UnityEngine
{
	/// <summary>Asset loading. There are no assets: each load makes a blank object named after the path's last part.</summary>
	public sealed class Resources
	{
		/// <summary>
		/// A blank asset of systemTypeInstance named after the last part of path; a GameObject comes as a prefab
		/// (outside the scene, for Instantiate). Null for a type that cannot stand alone (a component).
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			return Placeholder(path, systemTypeInstance);
		}

		internal static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject))
				return EngineHost.MakePrefab(new GameObject(name));
			if (type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
