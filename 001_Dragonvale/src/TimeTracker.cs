using UnityEngine;
using System.Collections;
using Dalrovik.Platform.Coroutines;

/// <summary>
/// Times how long the player ponders a shot, and counts the time played, in seconds and whole
/// minutes, into the user data and for this session.
/// </summary>
public static class TimeTracker {

	private static float s_pondering_start_time = 0f;
	private static int s_seconds_this_session = 0;

	public static void beginShotPonderingTime() {
		s_pondering_start_time = Time.time;
	}

	// Seconds since the last beginShotPonderingTime.
	public static float endShotPonderingTime() {
		return Time.time - s_pondering_start_time;
	}

	public static int getMinutesThisSession() {
		return s_seconds_this_session / 60;
	}

	/// <summary>
	/// Counts the play time once a second; CoroutineManager runs it from its start. Whole seconds
	/// are counted from the game clock, so none is lost to the routine's own timing.
	/// </summary>
	public static IEnumerator EcountTimePlayed() {
		float start_time = Time.time;
		int seconds_counted = 0;
		while (true) {
			yield return new TimeRoutine(1f);

			int seconds = (int)(Time.time - start_time) - seconds_counted;
			seconds_counted += seconds;
			UserdataManager.incrementSecondsPlayed(seconds);

			int minutes_before = s_seconds_this_session / 60;
			s_seconds_this_session += seconds;
			for (int i = minutes_before; i < s_seconds_this_session / 60; i++) {
				UserdataManager.incrementMinutesPlayed();
			}
		}
	}
}
