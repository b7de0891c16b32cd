/*
 * Loads a word table from the MultiLanguages XML resource into per-language dictionaries keyed by
 * word code, picks the active language from the saved "UserLanguage" preference or the system
 * language, and translates codes into display text, falling back to the default language. All
 * state is static and is filled by the static constructor before first use. Labels that were
 * translated get an XLabelTextCode component holding their code, so CodeToText(GameObject) can
 * translate them again after SetCurrentLanguage switches language.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

public class XTools
{
	const string DEFAULT_LANGUAGE = "cht";

	/// <summary>
	/// The outer key is the child element name under each Word (used as the language code), and the
	/// inner dictionary maps word code to text.
	/// </summary>
	static private Dictionary<string, Dictionary<string, string>> __dictMultilanguage = new Dictionary<string, Dictionary<string, string>>();

	static private Dictionary<string, string> __dictCurrentLanguage = null;
	static private Dictionary<string, string> __dictDefaultLanguage = null;

	static private string __currentLanguage = DEFAULT_LANGUAGE;

	static private Dictionary<GameObject, string> __dictGameObjectCode = null;

	static private Dictionary<string, string> __dictLanguageCodeToText = null;
	static private Dictionary<string, string> __dictLanguageTextToCode = null;

	static XTools()
	{
		string languageFolder = Application.dataPath + "/StreamingAssets/";

		if (!Directory.Exists(languageFolder))
		{
			languageFolder = Application.dataPath + "/Raw/";
		}

		XmlDocument xmlDoc = new XmlDocument();
		// Resources.Load takes a name without extension, so the split yields "MultiLanguages".
		xmlDoc.LoadXml(Resources.Load("MultiLanguages.xml".Split('.')[0]).ToString());
		
		XmlNodeList nodeWordList = xmlDoc.SelectNodes("Multilanguage/Word");
		foreach ( XmlNode nodeWord in nodeWordList )
		{
			// Words without a code attribute are skipped, and a repeated code overwrites the
			// earlier text for each language it lists.
			if ( nodeWord.Attributes[ "code" ] == null ) continue;
			
			string code = nodeWord.Attributes[ "code" ].Value;
			
			foreach ( XmlNode nodeLanguage in nodeWord.ChildNodes )
			{
				if( ! __dictMultilanguage.ContainsKey(nodeLanguage.Name) )
				{
					__dictMultilanguage[ nodeLanguage.Name ] = new Dictionary<string, string>();
				}
				
				__dictMultilanguage[ nodeLanguage.Name ][ code ] = nodeLanguage.InnerText;
			}
		}

		// With no saved preference, only an English system language selects "en"; every other
		// system language, Chinese included, keeps the default.
		if(! PlayerPrefs.HasKey("UserLanguage"))
		{
			__currentLanguage = DEFAULT_LANGUAGE;
			
			if( Application.systemLanguage == SystemLanguage.English)
			{
				__currentLanguage = "en";
			}
			else if( Application.systemLanguage == SystemLanguage.Chinese)
			{
				__currentLanguage = DEFAULT_LANGUAGE;
			}
		}
		else
		{
			__currentLanguage = PlayerPrefs.GetString("UserLanguage");
		}
		
		if( __dictMultilanguage.ContainsKey(DEFAULT_LANGUAGE) )
		{
			__dictDefaultLanguage = __dictMultilanguage[DEFAULT_LANGUAGE];
		}
		// A saved or chosen language with no entries in the XML falls back to the default
		// language.
		if( __dictMultilanguage.ContainsKey( __currentLanguage ) )
		{
			__dictCurrentLanguage = __dictMultilanguage[ __currentLanguage ];
		}
		else
		{
			__currentLanguage = DEFAULT_LANGUAGE;
			__dictCurrentLanguage = __dictDefaultLanguage;
		}
		
		__dictGameObjectCode = new Dictionary<GameObject, string>();

		// These two maps let GetCurrentLanguage show a display name and let SetCurrentLanguage
		// accept either a code or a display name.
		__dictLanguageCodeToText = new Dictionary<string, string>
		{
			{"en", "English"},
			{"chs","简体中文"},
			{DEFAULT_LANGUAGE,"繁體中文"}
		};

		__dictLanguageTextToCode = new Dictionary<string, string>
		{
			{"English","en"},
			{"简体中文", "chs"},
			{"繁體中文", DEFAULT_LANGUAGE}
		};
	}

	static public string GetLanguageCode()
	{
		return __currentLanguage;
	}

	static private string AndroidGetLanguage()
	{
		try
		{
			AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			string result = locale.Call<string>("getLanguage");
			return result;
		}
		catch (Exception)
		{
			return "Error";
		}
	}

	static private string AndroidGetCountry()
	{
		try
		{
			AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			string result = locale.Call<string>("getCountry");
			return result;
		}
		catch (Exception)
		{
			return "Error";
		}
	}
	
	public static string GetCurrentLanguage()
	{
		// For example "en" gives "English", while a code missing from the map is returned
		// unchanged.
		return __dictLanguageCodeToText.ContainsKey( __currentLanguage ) ? __dictLanguageCodeToText[ __currentLanguage ] : __currentLanguage; 
	}
	
	static public bool SetCurrentLanguage( string lang )
	{
		// Returns false, and saves nothing, when the language is unknown or already current; for
		// example "English" while "cht" is current fails this check and is mapped to "en" by the
		// second branch. Labels already on screen keep their text until CodeToText is run on them
		// again.
		if( __dictMultilanguage.ContainsKey( lang ) && __currentLanguage.CompareTo( lang ) != 0 )//如果直接讀取當前語系的值的話~進入
		{
			__dictCurrentLanguage = __dictMultilanguage[ lang ];
			__currentLanguage = lang;
			
			//儲存當前語系
			PlayerPrefs.SetString( "UserLanguage", __currentLanguage );

			return true;
		}
		else if( __dictLanguageTextToCode.ContainsKey( lang ) && __dictMultilanguage.ContainsKey( __dictLanguageTextToCode[ lang ] ) && __currentLanguage.CompareTo( __dictLanguageTextToCode[ lang ] ) != 0 )
		{
			__dictCurrentLanguage = __dictMultilanguage[ __dictLanguageTextToCode[ lang ] ];
			__currentLanguage = __dictLanguageTextToCode[ lang ];
			
			//儲存當前語系
			PlayerPrefs.SetString( "UserLanguage", __currentLanguage );
			
			return true;
		}

		return false;
	}
	
	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = NGUITools.AddChild(parent, prefab);

		// Translates every label in the new instance, including inactive ones.
		CodeToText(child);
		
		return child;
	}
	
	static public void CodeToText(UILabel label, string text)
	{
		bool isCode = false;

		label.text = CodeToText(text, out isCode);

		if( isCode )
		{
			if( label.GetComponent<XLabelTextCode>() == null )
			{
				label.gameObject.AddComponent<XLabelTextCode>();
			}
			
			label.GetComponent<XLabelTextCode>().code = text;
		}
	}

	static public void CodeToText(GameObject gObj)
	{
		UILabel[] labels = gObj.GetComponentsInChildren<UILabel>( true );
		
		for( int i = 0; i < labels.Length; ++i )
		{
			// Labels marked with XUserContentText are never treated as codes.
			if( labels[i].GetComponent<XUserContentText>() != null ) continue;

			// A tagged label's current text is already translated and would not match a code, so
			// the stored code is used instead.
			if( labels[i].GetComponent<XLabelTextCode>() != null )
			{
				labels[i].text = CodeToText( labels[i].GetComponent<XLabelTextCode>().code );
			}
			else
			{
				bool isCode = false;
				// The original text is kept because the next line overwrites it with the
				// translation.
				string code = labels[i].text;

				labels[i].text = CodeToText( labels[i].text, out isCode );

				if( isCode )
				{
					if( labels[i].GetComponent<XLabelTextCode>() == null )
					{
						labels[i].gameObject.AddComponent<XLabelTextCode>();
					}
					
					labels[i].GetComponent<XLabelTextCode>().code = code;
				}
			}
		}
	}

	static public string CodeToText( string code )
	{
		bool isCode;
		return CodeToText( code, out isCode );
	}

	static public string CodeToText( string code, out bool isCode )
	{
		// An empty entry counts as missing; for example, a code with empty "en" text but non-empty
		// "cht" text returns the "cht" text with isCode true. If neither dictionary has it, the
		// code itself comes back with isCode false.
		if( __dictCurrentLanguage.ContainsKey( code ) && String.IsNullOrEmpty( __dictCurrentLanguage[ code ] ) == false )
		{
			isCode = true;
			return __dictCurrentLanguage[ code ];
		}
		else if( __dictDefaultLanguage.ContainsKey( code ) && String.IsNullOrEmpty( __dictDefaultLanguage[ code ] ) == false )
		{
			isCode = true;
			return __dictDefaultLanguage[ code ];
		}

		isCode = false;
		return code;
	}
}

/// <summary>
/// Marker component whose presence excludes a label from translation.
/// </summary>
public class XUserContentText : MonoBehaviour {}
