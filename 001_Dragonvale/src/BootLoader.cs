using UnityEngine;
using Dalrovik.Platform.Core;

/// <summary>
/// The script of RootScene: starts what nothing else starts (the platform services, the
/// achievements, the user data, the analytics session, the store's products and a silent sign-in),
/// keeps the version, then loads the current level through the loading screen. The starting is
/// done once for the life of the program; a later load of RootScene (the level's home button) only
/// loads the level.
/// </summary>
public class BootLoader : MonoBehaviour {

	static bool s_booted;

	void Start() {
		if (!s_booted) {
			s_booted = true;
			Platform.Start();
			// The achievements first: a first run's import of the older version's paper points checks them.
			AchievementsManager.importData();
			UserdataManager.initializeUserdata();

			AnalyticsManager.startSession();
			AnalyticsManager.sendSessionStartEvent(UserdataManager.getLastVersion());
			UserdataManager.setLastVersion(UtilityPlatformManager.getApplicationVersion());

			IAPManager.setProductDescriptions();
			GameServiceManager.attemptLogIn(true, null);
		}

		LevelLoader.loadLevelWithLoadScreen(UserdataManager.getCurrentLevel());
	}
}
