// Stand-in for the Unity engine's Shader: a named shader; the same name always gives the same shader.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader known by name only.</summary>
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				s_Shaders.Add(name, shader);
			}
			return shader;
		}
	}
}
