using System;
using System.Collections.Generic;

/// <summary>
/// The catalogue of the game: throwables, power-ups, levels and store items, with their costs,
/// icons (Resources sprite paths) and localization keys. Store buttons are named after the title
/// key (the missions look up "rewind_name", "bigger_basket_name", "rubberband_ball_name" and
/// "boss_level_name"), and an IAP's display name is looked up as its name plus "_name".
/// </summary>
public static class GameInformation {

	public class PowerupEntry {
		public string powerup_name;
		public string icon;
		public LocalizationManager.LocalizedString title;
		public LocalizationManager.LocalizedString description;
		public int cost;

		public PowerupEntry(string name, int cost) {
			powerup_name = name;
			icon = "PowerupIcons/" + name;
			title = new LocalizationManager.LocalizedString(name + "_name");
			description = new LocalizationManager.LocalizedString(name + "_description");
			this.cost = cost;
		}

		/// <summary>
		/// The price grows with the multiplier meter: cost times the meter level, so a boost from
		/// level 1 costs cost and one from level 5 costs five times as much.
		/// </summary>
		public int getTieredCost(int meter_level) {
			return cost * meter_level;
		}
	}

	public class ThrowableEntry : IComparable<ThrowableEntry> {
		public string throwable_name;	// the prefab's ball_type
		public string old_name;			// the name the previous game stored it under (migration)
		public string icon;
		public LocalizationManager.LocalizedString title;
		public LocalizationManager.LocalizedString description;
		public int cost;
		public string prerequisite_achievement;

		public ThrowableEntry(string name, int cost, string prerequisite_achievement) {
			throwable_name = name;
			old_name = name;
			icon = "ThrowableIcons/" + name;
			title = new LocalizationManager.LocalizedString(name + "_name");
			description = new LocalizationManager.LocalizedString(name + "_description");
			this.cost = cost;
			this.prerequisite_achievement = prerequisite_achievement;
		}

		// Store order: cheapest first.
		public int CompareTo(ThrowableEntry other) {
			if (cost != other.cost) {
				return cost.CompareTo(other.cost);
			}
			return string.CompareOrdinal(throwable_name, other.throwable_name);
		}
	}

	public class LevelEntry {
		public string scene_name;
		public string old_name;			// the name the previous game stored its scores under (migration)
		public string icon;
		public LocalizationManager.LocalizedString title;

		public LevelEntry(string scene) {
			scene_name = scene;
			old_name = scene;
			icon = "LevelIcons/" + scene;
			title = new LocalizationManager.LocalizedString(scene.ToLowerInvariant() + "_level_name");
		}
	}

	public class IAPEntry {
		public string iap_name;			// the key IAPManager maps to a store product
		public string purchase_sfx;
		public string icon;
		public LocalizationManager.LocalizedString title;
		public LocalizationManager.LocalizedString description;
		public int payout;				// paper points granted
		public float dollar_value;

		public IAPEntry(string name, int payout, float dollar_value) {
			iap_name = name;
			purchase_sfx = "applause";
			icon = "IAPIcons/" + name;
			title = new LocalizationManager.LocalizedString(name + "_name");
			description = new LocalizationManager.LocalizedString(name + "_description");
			this.payout = payout;
			this.dollar_value = dollar_value;
		}
	}

	// The achievements that unlock a throwable name it as their throwable_to_unlock.
	private static List<ThrowableEntry> s_throwables = new List<ThrowableEntry> {
		new ThrowableEntry("paper_ball", 0, null),
		new ThrowableEntry("crushedcola", 100, null),
		new ThrowableEntry("banana", 150, null),
		new ThrowableEntry("football", 200, null),
		new ThrowableEntry("tomato", 250, "miss_shots"),
		new ThrowableEntry("stapler", 300, null),
		new ThrowableEntry("watermelon", 400, null),
		new ThrowableEntry("frisbee", 500, null),
		new ThrowableEntry("cola", 600, null),
		new ThrowableEntry("bouncy_ball", 750, null),
		new ThrowableEntry("rubberband_ball", 900, "bounce"),
		new ThrowableEntry("ragdoll", 1000, "airplane_3_hard"),
		new ThrowableEntry("burning_ball", 1250, null),
		new ThrowableEntry("grenade", 1500, null),
		new ThrowableEntry("eight_ball", 1750, "tough_crowd"),
		new ThrowableEntry("airplane", 2000, "airport_reach_x6"),
	};

	private static List<PowerupEntry> s_powerups = new List<PowerupEntry> {
		new PowerupEntry("rewind", 50),
		new PowerupEntry("bigger_basket", 75),
		new PowerupEntry("swipe_path", 100),
		new PowerupEntry("vacuum", 150),
		new PowerupEntry("multiplier_boost", 25),
		new PowerupEntry("off_switch", 50),
		new PowerupEntry("freeze", 100),
	};

	// The first level is the one a new player starts on.
	private static List<LevelEntry> s_levels = new List<LevelEntry> {
		new LevelEntry("Cubicle"),
		new LevelEntry("Easy"),
		new LevelEntry("Medium"),
		new LevelEntry("Hard"),
		new LevelEntry("Airport"),
		new LevelEntry("Restroom"),
		new LevelEntry("Boss"),
		new LevelEntry("Warehouse"),
		new LevelEntry("Basement"),
		new LevelEntry("Intern"),
	};

	// The ad buyout's dollar value matches the one HUDRelay.purchaseAdBuyout records.
	private static List<IAPEntry> s_iaps = new List<IAPEntry> {
		new IAPEntry("pp_tier1", 500, 0.99f),
		new IAPEntry("pp_tier2", 1500, 2.99f),
		new IAPEntry("pp_tier3", 3000, 4.99f),
		new IAPEntry("pp_tier4", 7500, 9.99f),
		new IAPEntry("pp_tier5", 20000, 19.99f),
		new IAPEntry("ad_buyout", 0, 0.99f),
	};

	public static List<ThrowableEntry> getThrowables() {
		return s_throwables;
	}

	public static List<PowerupEntry> getPowerups() {
		return s_powerups;
	}

	public static List<LevelEntry> getLevels() {
		return s_levels;
	}

	public static List<IAPEntry> getIAPs() {
		return s_iaps;
	}
}
