/*
 * Static wrappers over PlayerPrefs with typed getters that return a default for missing keys, plus
 * bool, date and Vector3 encodings stored as ints or strings. Init compares the stored app version
 * with Application.version to set the new-install and new-version flags, then records the current
 * version.
 */
using UnityEngine;

public class UserPrefs : MonoBehaviour
{
    static readonly string versionPPKey = "appVersion";
    public static bool isNewVersion = false;
    public static bool isNewInstall = false;
    public static string previousAppVersion = string.Empty;

    public static void Init()
    {
        // The flags are reset first so that a repeated Init reflects only this call.
        isNewVersion = false;
        isNewInstall = false;
        previousAppVersion = string.Empty;

        if (HasKey(versionPPKey))        //KEY EXIST
        {
            previousAppVersion = GetString(versionPPKey);
            if (previousAppVersion != Application.version)
            {
                isNewVersion = true;
            }
        }
        else                            // KEY DON'T EXIST
        {
            isNewInstall = true;
        }

        // Written on every call, so only the first Init after an update reports isNewVersion true.
        UserPrefs.SetString(versionPPKey, Application.version);

        Debug.Log("Application.version: " + Application.version + " isNewInstall: " + isNewInstall
                                                + " isNewVersion: " + isNewVersion + " previousAppVersion: " + previousAppVersion);
    }

	public static bool GetBool( string key, bool defaultValue = false )
	{
		if ( PlayerPrefs.HasKey (key) ) 
		{
			int val = PlayerPrefs.GetInt (key);
			// Stored as 1 or 0 by SetBool; any other non-zero int also reads as true.
			if ( val == 0 )
				return false;
			return true;
		}
		return defaultValue;
	}

	public static void SetBool( string key, bool value )
	{
		if ( value ) 
		{
			PlayerPrefs.SetInt (key, 1);
		} 
		else 
		{
			PlayerPrefs.SetInt (key, 0);
		}
	}

	/// <summary>
	/// A missing key returns -1 by default, as GetFloat does, not 0.
	/// </summary>
	public static int GetInt ( string key, int defaultValue = -1 )
	{
		if ( PlayerPrefs.HasKey( key ) )
			return PlayerPrefs.GetInt ( key );
		return defaultValue;
	}

	public static void SetInt ( string key, int value )
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat ( string key, float defaultValue = -1f )
	{
		if ( PlayerPrefs.HasKey( key ) )
			return PlayerPrefs.GetFloat ( key );
		return defaultValue;
	}

	public static void SetFloat ( string key, float value )
	{
		PlayerPrefs.SetFloat (key, value);
	}

	public static void SetString( string key, string value )
	{
		PlayerPrefs.SetString(key, value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key);
        return defaultValue;
    }

    public static void SetDate(string key, System.DateTime value)
    {
        // Uses the default DateTime format, which GetDate reads back with DateTime.Parse.
        PlayerPrefs.SetString(key, value.ToString());
    }

    public static System.DateTime GetDate(string key, System.DateTime defaultValue = new System.DateTime())
    {
        if (PlayerPrefs.HasKey(key))
        {
            // Throws if the stored text is not a parsable date; a missing key returns the default,
            // which is DateTime.MinValue unless one is given.
            return System.DateTime.Parse(PlayerPrefs.GetString(key));
        }
        return defaultValue;
    }

    public static void SetVector3( string key, Vector3 value ) 
	{
		// Stored as "x|y|z"; e.g. (1, 2.5, 3) becomes "1|2.5|3".
		PlayerPrefs.SetString( key, string.Format( "{0}|{1}|{2}", value.x, value.y, value.z ) );
	}

	public static Vector3 GetVector3( string key, Vector3 defaultValue = default(Vector3) ) 
	{
		if ( PlayerPrefs.HasKey( key ) )
		{
			Vector3 tempValue = defaultValue;
			string[] split = PlayerPrefs.GetString( key ).Split( '|' );
            // Any text without exactly three parts, or with a part that fails to parse, yields the
            // default and not a partly filled vector.
            if (split.Length == 3 && float.TryParse(split[0], out tempValue.x) && float.TryParse(split[1], out tempValue.y) && float.TryParse(split[2], out tempValue.z))
                return tempValue;
            return defaultValue;
        }
		return defaultValue;
	}

	public static void Save ()
	{
		PlayerPrefs.Save ();
	}

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static void DeleteKey(string key)
    {
        // The existence check skips the delete for keys that were never set.
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
}
