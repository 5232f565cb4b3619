// Stand-in for the Unity engine's WWW: sends nothing; the request is done at once and its address goes to the host.
namespace UnityEngine
{
	/// <summary>A web request that never leaves the machine: done at once with an empty answer; EngineHost.External gets its url.</summary>
	public sealed class WWW
	{
		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			EngineHost.RaiseExternal(url);
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return ""; } }
		public string error { get { return null; } }
	}
}
