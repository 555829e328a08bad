/*
 * Loads localized strings from CSV resources into a static key-to-text dictionary and resolves
 * keys with numbered %n arguments. The first public call runs initialize, which picks a language
 * code and loads the base table; addLocalizationEntriesByFilename merges further tables into it.
 * In each table, row 0 holds the language headers, column 0 holds the keys, and the text column is
 * chosen by header prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using Dalrovik.Platform.Core;

public class LocalizationManager : MonoBehaviour 
{
	/// <summary>
	/// Bundles a key with its arguments for later resolution. The single-key constructor uses an
	/// empty array, while setArgs and the array constructor keep the caller's array as given, which
	/// may be null.
	/// </summary>
	public class LocalizedString
	{
		private string localization_key;
		private string[] args;
		
		public LocalizedString(string key)
		{
			localization_key = key;
			args = new string[0];
		}
		
		public LocalizedString(string key, string[] new_args)
		{
			localization_key = key;
			args = new_args;
		}
		
		public LocalizedString(string key, string arg1)
		{
			localization_key = key;
			args = new string[1];
			args[0] = arg1;
		}
		
		public LocalizedString(string key, string arg1, string arg2)
		{
			localization_key = key;
			args = new string[2];
			args[0] = arg1;
			args[1] = arg2;
		}
		
		public LocalizedString(string key, string arg1, string arg2, string arg3)
		{
			localization_key = key;
			args = new string[3];
			args[0] = arg1;
			args[1] = arg2;
			args[2] = arg3;
		}
		
		public void setArgs(string[] new_args)
		{
			args = new_args;
		}
		
		public string Key 
		{ 
			get 
			{
				return localization_key;
			}
		}
		
		public string[] Args
		{
			get
			{
				return args;
			}
		}
	}

	private static bool s_initialized = false;
	private static string s_language_key;
	
	public static void addLocalizationEntriesByFilename(string filename)
	{
		initialize();
		extendLocalizationDictionary(filename);
	}
	
	public static string getResolvedText(string key, string[] arg = null)
	{
		// A null or empty key returns a placeholder before initialization runs. A key missing from
		// the dictionary logs an error and returns a marker string.
		if (key == null || key == string.Empty)
			return "(EMPTY)";
			
		initialize();
	
		string resolved_string;
		bool result = s_localized_text_dictionary.TryGetValue(key, out resolved_string);
		
		if (result)
		{
			arg = arg ?? new string[0];
			for (int i = 0; i < arg.Length; ++i)
			{
				// Argument i replaces every %(i+1), so args {"Bob", "3"} turn "%1 has %2" into
				// "Bob has 3".
				resolved_string = resolved_string.Replace("%" + (i + 1), arg[i]);
			}
			
			return resolved_string;
		} 
		else 
		{
			Debug.LogError("String not found for key "+key);
			return "!!! STRING NOT FOUND !!!";
		}
	}
	
	private static void initialize()
	{
		if (s_initialized)
		{
			return;
		}
		
		if (Application.isPlaying)
			s_language_key = getLanguageKey();
		else 
			s_language_key = "en";
		
		// The flag is set before loading, so if populateLocalizationDictionary throws, later calls
		// will not retry it.
		s_initialized = true;
		populateLocalizationDictionary();
	}
	
	private static void extendLocalizationDictionary(string filename)
	{
		// The caller initializes first, so the dictionary and the language key are set.
		TextAsset bindata = Resources.Load<TextAsset>(filename);
       	string[,] grid = CSVReader.SplitCsvGrid(bindata.text); 
       	
       	var language_index = getLanguageIndex(grid, s_language_key);
		
		// Loading starts at row 1, after the headers. Because of the grid's spare row, the upper
		// bound equals the line count, so the loop covers every line. Rows with an empty key, such
		// as a trailing blank line, are skipped.
		for (int i = 1; i < grid.GetUpperBound(1); ++i)
		{
			if (!string.IsNullOrEmpty(grid[0, i]))
			{
				Debug.Log("Adding entry by extension: " + grid[0, i]);
				// Dictionary.Add throws on a key that is already present, including one loaded
				// from the base table.
				s_localized_text_dictionary.Add(grid[0, i], grid[language_index, i]);
			}
		}
	}
	
	private static Dictionary<string, string> s_localized_text_dictionary = null;
	
	private static void populateLocalizationDictionary()
	{
		s_localized_text_dictionary = new Dictionary<string, string>();
		
		TextAsset bindata = Resources.Load<TextAsset>("Localization/lstrings"); 
		string[,] grid = CSVReader.SplitCsvGrid(bindata.text); 
		 
		var language_index = getLanguageIndex(grid, s_language_key);
		
		for (int i = 1; i < grid.GetUpperBound(1); ++i)
		{
			if (!string.IsNullOrEmpty(grid[0, i]))
			{
				s_localized_text_dictionary.Add(grid[0, i], grid[language_index, i]);
			}
		}
	}
	
	private static int getLanguageIndex(string[,] parsed_csv, string language_key)
	{
		int index = 0;
		
		// Headers match by prefix, so "en" selects a header such as "en_US", and the first
		// matching column wins.
		for (int i = 0; i < parsed_csv.GetUpperBound(0); ++i)
		{
			if (language_key.Length > parsed_csv[i,0].Length)
				continue;
				
			string substring = parsed_csv[i,0].Substring(0, language_key.Length);
			if(substring == language_key)
			{
				index = i;
				break;
			}
		}
		
		// Index 0 is the key column, so it also serves as the not-found value, and the lookup
		// falls back to column 1.
		if (index == 0)
		{
			// No valid language provided, default to 1st on list
			Debug.LogError("Language key not found: " + language_key);
			return 1;
		}
		else
		{
			return index;
		}
	}
	
	private static string getLanguageKey()
	{
		string language_code_string = string.Empty;

		IInformationService locationService = ServiceRegistry.GetService<IInformationService>();
        if ( locationService != null )
        {
            locationService.Query("locale.language_code", out language_code_string);

            Debug.Log("Device language is " + language_code_string);
        }
        
        // When the service is absent, when it answers with an empty string, and outside play mode,
        // English is used.
        if (language_code_string == string.Empty)
        {
			Debug.LogError("No device language detected, falling back to English");
			
			// populate with default english
			language_code_string = "en";
        }
		
		return language_code_string;
	}
}
