using UnityEngine;
using System;
using System.Collections;
using Dalrovik.Platform.Coroutines;

/// <summary>
/// The paper-points boost won from the rewarded video: a multiplier on every hit's paper points
/// for a period of wall-clock time. The boost is saved in the user data, so it is found again
/// after a restart or a suspension, and counted down with the clock updaters told the time left
/// every second and once more, with zero, when it ends. At most five boosts are given in a day.
/// </summary>
public static class TimedBoostManager {

	public delegate void clockUpdater(TimeSpan remaining);
	public static clockUpdater m_clock_updater;

	// The user data keeps the times of the last five boosts.
	private static readonly TimeSpan BOOST_LIMIT_PERIOD = TimeSpan.FromDays(1);

	private static int s_multiplier = 1;
	private static DateTime s_expiration_time = DateTime.MinValue;
	private static DateTime s_offer_suppressed_until = DateTime.MinValue;
	private static IRoutine s_countdown = null;

	public static bool PPBoostEnabled {
		get { return DateTime.Now < s_expiration_time; }
	}

	// 1 while no boost runs.
	public static int PPBoostMultiplier {
		get {
			if (PPBoostEnabled) {
				return s_multiplier;
			}
			return 1;
		}
	}

	public static bool MultiplierOfferSuppressed {
		get { return DateTime.Now < s_offer_suppressed_until; }
	}

	public static void beginMultiplierBoostPeriod(int multiplier, TimeSpan duration) {
		DateTime now = DateTime.Now;
		s_multiplier = multiplier;
		s_expiration_time = now + duration;

		UserdataManager.setPPBoostMultiplier(multiplier);
		UserdataManager.setPPBoostExpirationTime(s_expiration_time);
		UserdataManager.recordPPBoostAtTime(now);

		startCountdown();
	}

	/// <summary>
	/// Picks up a boost saved in the user data that has not expired yet.
	/// </summary>
	public static void checkForExistingBoost() {
		DateTime expiration_time = UserdataManager.getPPBoostExpirationTime();
		if (DateTime.Now < expiration_time) {
			s_multiplier = UserdataManager.getPPBoostMultiplier();
			s_expiration_time = expiration_time;
			startCountdown();
		}
	}

	// The wall clock went on while the game was suspended: the clocks are told the time left now.
	// A boost that ran out meanwhile is ended by the countdown's next step.
	public static void updateClocksAfterSuspension() {
		checkForExistingBoost();
		if (PPBoostEnabled) {
			updateClocks();
		}
	}

	public static void suppressMultiplierOffer(float seconds) {
		s_offer_suppressed_until = DateTime.Now.AddSeconds(seconds);
	}

	/// <summary>
	/// A boost can be won while none runs and the oldest of the last five boosts is more than a
	/// day old.
	/// </summary>
	public static bool ppBoostRewardIsAvailable() {
		if (PPBoostEnabled) {
			return false;
		}
		return DateTime.Now - UserdataManager.getTimeOfOldestPPBoost() > BOOST_LIMIT_PERIOD;
	}

	private static void startCountdown() {
		if (s_countdown.IsNullOrDone()) {
			s_countdown = CoroutineManager.AddCoroutine(EcountDown());
		}
	}

	private static IEnumerator EcountDown() {
		while (PPBoostEnabled) {
			updateClocks();
			yield return new TimeRoutine(1f);
		}
		s_multiplier = 1;
		updateClocks();
	}

	private static void updateClocks() {
		TimeSpan remaining = TimeSpan.Zero;
		if (PPBoostEnabled) {
			remaining = s_expiration_time - DateTime.Now;
		}
		if (m_clock_updater != null) {
			m_clock_updater(remaining);
		}
	}
}
