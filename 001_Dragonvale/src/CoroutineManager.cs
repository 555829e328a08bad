using UnityEngine;
using System.Collections;
using Dalrovik.Platform.Coroutines;

/// <summary>
/// Runs the game's coroutines (IEnumerators yielding routines, such as TimeRoutine, or service
/// responses) on a Coroutines component that steps them every frame. The component lives on a
/// GameObject kept across scene loads, made on the first call, which also starts the play-time
/// clock of TimeTracker.
/// </summary>
public static class CoroutineManager {

	private static Coroutines s_coroutines = null;

	public static IRoutine AddCoroutine(IEnumerator coroutine) {
		if (s_coroutines == null) {
			GameObject host = new GameObject("CoroutineManager");
			GameObject.DontDestroyOnLoad(host);
			s_coroutines = host.AddComponent<Coroutines>();

			s_coroutines.Add(TimeTracker.EcountTimePlayed());
		}
		return s_coroutines.Add(coroutine);
	}
}
