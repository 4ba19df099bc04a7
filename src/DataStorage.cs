/*
 * Keeps a single "all puzzles unlocked" flag and wraps EasySave reads and writes of ints and of
 * int, float, bool and string arrays under a file name. The flag is a one-element string array
 * whose first entry must equal a fixed code. SetAllPuzzlesUnlocked writes it and
 * AreAllPuzzlesUnlocked reads it back through the same string-array wrappers. The array readers
 * return null for a missing file, so callers check for null or call FileExists first.
 */
using UnityEngine;

//All puzzles are unlocked via an auth code rather than a bool for more security. 
//This way they can't just overwrite a bool in one file.
[System.Serializable]
public class DataStorage : MonoBehaviour
{
	/// <summary>
	/// The setter and the getter both use this name, so changing it leaves earlier saves unread.
	/// </summary>
	static string ANIMATED_PUZZLE_SAVE_FILE_NAME = "animatedToddlerPuzzles.fcx";
	//Written directly into the code, so its a bit obfuscated
	static string ALL_PUZZLES_UNLOCKED_AUTH_STRING = "jFy681";
	
	/// <summary>
	/// Returns false for a missing or empty file. Otherwise it is true only when the first entry
	/// matches the code exactly, since Equals is case-sensitive. The existence check comes first
	/// because ReadStringArrayFile returns null for a missing file.
	/// </summary>
	public static bool AreAllPuzzlesUnlocked ()
	{
		if ( !EasySave.fileExists ( ANIMATED_PUZZLE_SAVE_FILE_NAME ) )
			return false;
		string[] saveData = ReadStringArrayFile ( ANIMATED_PUZZLE_SAVE_FILE_NAME );
		return saveData.Length > 0 && saveData[0].Equals ( ALL_PUZZLES_UNLOCKED_AUTH_STRING );
	}
	
	public static void SetAllPuzzlesUnlocked ( bool isUnlocked )
	{
		// One entry is written over the whole file each time. Locking stores a different string
		// rather than deleting the file.
		string[] data = new string[1];
		if ( isUnlocked )
			data[0] = ALL_PUZZLES_UNLOCKED_AUTH_STRING;
		else
			data[0] = "abc123"; //Write anything else to lock
		
		WriteStringArrayFile ( ANIMATED_PUZZLE_SAVE_FILE_NAME, data );
	}
	
	//----------<EasySave wrapper functions>----------

	public static bool FileExists ( string fileName )
	{
		return EasySave.fileExists ( fileName );
	}

	/// <summary>
	/// Probes whether saving works. It removes a leftover probe file and fails if that file
	/// survives deletion. It then saves a short string and returns true only if the file appears,
	/// deleting it again.
	/// </summary>
	public static bool CanWriteFiles()
	{
		//Create check file
		string writeCheck = "writeCheck.txt";
		if ( EasySave.fileExists ( writeCheck ) )
		{
			EasySave.deleteFile ( writeCheck );
			if ( EasySave.fileExists ( writeCheck ) )
				return false;
		}

		EasySave.saveString ( "abcdef", writeCheck );
		if ( EasySave.fileExists ( writeCheck ) )
		{
			EasySave.deleteFile ( writeCheck );
			return true;
		}
		else
			return false;
	}

	public static int ReadIntFile ( string fileName )
	{
		return EasySave.loadInt ( fileName );
	}

	public static void WriteIntFile ( string fileName, int data )
	{
		EasySave.saveInt ( data, fileName );
	}

	/// <summary>
	/// Like the other array readers, this returns null rather than an empty array when the file
	/// does not exist.
	/// </summary>
	public static int[] ReadIntArrayFile ( string fileName )
	{
		if ( EasySave.fileExists ( fileName ) )
			return EasySave.loadIntArray ( fileName );
		return null;
	}

	public static void WriteIntArrayFile ( string fileName, int[] data )
	{
		EasySave.save ( data, fileName );
	}

	public static float[] ReadFloatArrayFile ( string fileName )
	{
		if ( EasySave.fileExists ( fileName ) )
			return EasySave.loadFloatArray ( fileName );
		return null;
	}

	public static void WriteFloatArrayFile ( string fileName, float[] data )
	{
		EasySave.save ( data, fileName );
	}

	public static bool[] ReadBooleanArrayFile ( string fileName )
	{
		if ( EasySave.fileExists ( fileName ) )
			return EasySave.loadBoolArray ( fileName );
		return null;
	}

	public static void WriteBooleanArrayFile ( string fileName, bool[] data )
	{
		EasySave.save ( data, fileName );
	}

	public static string[] ReadStringArrayFile ( string fileName )
	{
		if ( EasySave.fileExists ( fileName ) )
			return EasySave.loadStringArray ( fileName );
		return null;
	}

	public static void WriteStringArrayFile ( string fileName, string[] data )
	{
		EasySave.save ( data, fileName );
	} 
	
}
