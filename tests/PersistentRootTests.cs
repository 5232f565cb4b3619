/*
 * Checks that the persistent root object lets go of its parent when told a new level is loading,
 * so the scene load destroys the old parent but not the root.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class PersistentRootTests
	{
		[Fact]
		public void RootTakenOutOfTheLevelRootSurvivesTheNextLoad()
		{
			Host host = Play.Start("wait 1");
			GameObject root = ((AdvRootBehaviour2)Object.FindObjectsOfType(typeof(AdvRootBehaviour2))[0]).gameObject;
			Assert.NotNull(root);
			GameObject level = new GameObject("level");
			// The root is made a child of an ordinary object that the next scene load destroys.
			root.transform.parent = level.transform;

			root.SendMessage("OnLoadNewLevel");
			EngineHost.LoadScene("empty_scene");

			Assert.True(root != null);
			Assert.Null(root.transform.parent);
			// Unity's destroyed objects compare equal to null, so this shows that the parent is
			// gone while the root is still alive.
			Assert.True(level == null);
		}
	}
}
