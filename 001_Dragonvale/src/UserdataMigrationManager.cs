/*
 * Copies saved progress from the native "game" library into UserdataManager: paper points first,
 * then each level's current and high score, then which throwables are owned. GameInformation's
 * level and throwable entries pair each name used here with the old_name that the native calls
 * expect.
 */
using System.Collections.Generic;
using Dalrovik.Platform.Extensions;
using UnityEngine;
using System.Runtime.InteropServices;

using Dalrovik.Platform;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.UserData;
using Dalrovik.SocialEngagement;

public class UserdataMigrationManager : MonoBehaviour
{
	/// <summary>
	/// Each native lookup is keyed by an entry's old_name string, except the paper-point count,
	/// which takes no key.
	/// </summary>
	[DllImport("game")] private static extern int BF_PT2_GetLevelScore(string level);
	[DllImport("game")] private static extern int BF_PT2_GetLevelHighScore(string level);
	[DllImport("game")] private static extern int BF_PT2_GetPaperPoints();
	[DllImport("game")] private static extern int BF_PT2_GetThrowableOwned(string throwable);
	
	public static void importUserdataFromPapertoss2()
	{
		Debug.Log("importUserdataFromPapertoss2");

		int pp = BF_PT2_GetPaperPoints();
		Debug.Log("paper points = " + pp);
		UserdataManager.incrementPaperPoints(pp);

		List<GameInformation.LevelEntry> levels  = GameInformation.getLevels();
		for(int i = 0; i < levels.Count; i++)
		{
			string level_name_estelle = levels[i].scene_name;
			string level_name_papertoss2 = levels[i].old_name;
			Debug.Log("Checking (old) level " + level_name_papertoss2);
			
			// The score is read under old_name but stored under scene_name, and the native int is
			// passed on unchecked.
			int score = BF_PT2_GetLevelScore(level_name_papertoss2);
			UserdataManager.setCurrentScoreForLevelFromMigration(level_name_estelle, score);
			
			int highscore = BF_PT2_GetLevelHighScore(level_name_papertoss2);
			UserdataManager.setHighScoreForLevelFromMigration(level_name_estelle, highscore);
			
			Debug.Log("current score is " + score + ", high is " + highscore);
		}
		
		List<GameInformation.ThrowableEntry> throwables  = GameInformation.getThrowables();
		for(int i = 0; i < throwables.Count; i++)
		{
			string throwable_name_estelle = throwables[i].throwable_name;
			string throwable_name_papertoss2 = throwables[i].old_name;
			
			// Only throwables whose int turns true through the ToBool extension get marked owned;
			// the rest are left untouched, never cleared.
			int owned_int = BF_PT2_GetThrowableOwned(throwable_name_papertoss2);
			bool owned_bool = owned_int.ToBool();
			if(owned_bool)
			{
				UserdataManager.setThrowableOwnedFromMigration(throwable_name_estelle);
			}
		}
	}
}
