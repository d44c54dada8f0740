/*
 * Boots to the Lobby and checks the 60 frame cap, disabled logging and the recorded launch event.
 */
using UnityEngine;
using Xunit;
using Dorteria.Analytics;

namespace Tests
{
	public class AppStartTests
	{
		[Fact]
		public void J01_LoaderCapsFramesSilencesLogsSendsLaunchAndOpensLobby()
		{
			Kit.Boot();
			Assert.Equal("Lobby", Kit.Scene);
			Assert.Equal(60, Application.targetFrameRate);
			Assert.False(Debug.unityLogger.logEnabled);
			Assert.Contains(AppEventManager.events, e => e.name == "unity_app_launch");
		}
	}
}
