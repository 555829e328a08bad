/*
 * A uGUI Text that shows a localized string. It keeps a key and its arguments, resolves them
 * through LocalizationManager in Start and in every setter, and assigns the result to its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : Text
{
	public string localization_key;
	private string[] args;
	private string resolved_text;
	
  	protected override void Start()
	{
		base.Start();
		// Until a setter runs, args is null, and getResolvedText treats null as no arguments.
		resolved_text = LocalizationManager.getResolvedText(localization_key, args);
		
		this.text = resolved_text;
	}
	
	public void setTextArguments(string[] new_args)
	{
		args = new_args;
		resolved_text = LocalizationManager.getResolvedText(localization_key, args);
		
		this.text = resolved_text;
	}
	
	public void setTextArguments(string arg_0)
	{
		args = new[] { arg_0 };
		
		// The array overload stores the array again and does the resolving.
		setTextArguments(args);
	}
	
	public void setTextArguments(string arg_0, string arg_1)
	{
		args = new[] { arg_0, arg_1 };
		
		setTextArguments(args);
	}
	
	public void setLocalizedString(string lstring_entry)
	{
		// The wrapper here adds nothing: the key goes through unchanged, with an empty argument
		// array.
		var temp_string = new LocalizationManager.LocalizedString(lstring_entry);
		localization_key = temp_string.Key;
		args = temp_string.Args;
		
		resolved_text = LocalizationManager.getResolvedText(localization_key, args);
		
		this.text = resolved_text;
	}
	
	public void setLocalizedString(LocalizationManager.LocalizedString lstring)
	{
		localization_key = lstring.Key;
		args = lstring.Args;
		resolved_text = LocalizationManager.getResolvedText(localization_key, args);
		
		this.text = resolved_text;
	}
	
	public void setEmpty()
	{
		// Resolves the "wildcard" entry with one empty argument, so what appears depends on that
		// table entry.
		localization_key = "wildcard";
		args = new[] { "" };
		resolved_text = LocalizationManager.getResolvedText(localization_key, args);
		
		this.text = resolved_text;
	}
}
