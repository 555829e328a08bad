using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Swrve;

/// <summary>
/// Remote settings, read as Swrve resource attributes. Every attribute the game reads has a
/// default in Resources "Swrve/resource_defaults" (CSV: resource, attribute, value). The defaults
/// are handed to the Swrve service once, and answer alone when there is no service or the service
/// answers with an error.
/// </summary>
public static class SwrveManager {

	private const string DEFAULTS_PATH = "Swrve/resource_defaults";

	private static Dictionary<string, Dictionary<string, string>> s_defaults = null;
	// The service the defaults were last handed to.
	private static ISwrveService s_service_with_defaults = null;

	public static string getResourceAttributeString(string resource, string attribute) {
		ISwrveService service = getService();
		if (service != null) {
			string value;
			if (service.GetResourceAttributeAsString(resource, attribute, out value) == null) {
				return value;
			}
		}
		return getDefault(resource, attribute);
	}

	public static float getResourceAttributeFloat(string resource, string attribute) {
		ISwrveService service = getService();
		if (service != null) {
			float value;
			if (service.GetResourceAttributeAsFloat(resource, attribute, out value) == null) {
				return value;
			}
		}
		return float.Parse(getDefault(resource, attribute), CultureInfo.InvariantCulture);
	}

	public static int getResourceAttributeInt(string resource, string attribute) {
		ISwrveService service = getService();
		if (service != null) {
			int value;
			if (service.GetResourceAttributeAsInt(resource, attribute, out value) == null) {
				return value;
			}
		}
		return int.Parse(getDefault(resource, attribute), CultureInfo.InvariantCulture);
	}

	public static bool getResourceAttributeBool(string resource, string attribute) {
		ISwrveService service = getService();
		if (service != null) {
			bool value;
			if (service.GetResourceAttributeAsBool(resource, attribute, out value) == null) {
				return value;
			}
		}
		return bool.Parse(getDefault(resource, attribute));
	}

	private static ISwrveService getService() {
		ISwrveService service = ServiceRegistry.GetService<ISwrveService>();
		if (service != null && service != s_service_with_defaults) {
			foreach (KeyValuePair<string, Dictionary<string, string>> resource in getDefaults()) {
				service.SetResouceDefaults(resource.Key, resource.Value);
			}
			s_service_with_defaults = service;
		}
		return service;
	}

	private static string getDefault(string resource, string attribute) {
		return getDefaults()[resource][attribute];
	}

	private static Dictionary<string, Dictionary<string, string>> getDefaults() {
		if (s_defaults == null) {
			s_defaults = new Dictionary<string, Dictionary<string, string>>();

			TextAsset defaults_file = Resources.Load<TextAsset>(DEFAULTS_PATH);
			string[,] grid = CSVReader.SplitCsvGrid(defaults_file.text);

			// Row 0 is the header; rows with no resource are skipped.
			for (int i = 1; i < grid.GetUpperBound(1); i++) {
				string resource = grid[0, i];
				if (string.IsNullOrEmpty(resource)) {
					continue;
				}
				if (!s_defaults.ContainsKey(resource)) {
					s_defaults.Add(resource, new Dictionary<string, string>());
				}
				s_defaults[resource].Add(grid[1, i], grid[2, i]);
			}
		}
		return s_defaults;
	}
}
