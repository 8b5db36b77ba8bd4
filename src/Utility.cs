using UnityEngine;

public static class Utility
{
	private const string RandomCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

	/// <summary>
	/// Letters and digits drawn with UnityEngine.Random.
	/// </summary>
	public static string RandomString(int length)
	{
		char[] chars = new char[length];
		for(int i = 0; i < length; i++)
		{
			chars[i] = RandomCharacters[Random.Range(0, RandomCharacters.Length)];
		}
		return new string(chars);
	}

	/// <summary>
	/// "HEADS_UP" gives "Heads Up"; an index type puts the point before the last two digits, so
	/// "INDEX1050" gives "10.50 Index".
	/// </summary>
	public static string FriendlyRaceType(string raceType)
	{
		if(raceType.StartsWith("INDEX") && raceType.Length > 7)
		{
			string digits = raceType.Substring(5);
			return digits.Substring(0, digits.Length - 2) + "." + digits.Substring(digits.Length - 2) + " Index";
		}

		string[] words = raceType.Split('_');
		for(int i = 0; i < words.Length; i++)
		{
			if(words[i].Length > 0)
			{
				words[i] = words[i].Substring(0, 1).ToUpper() + words[i].Substring(1).ToLower();
			}
		}
		return string.Join(" ", words);
	}

	public static GameObject[] AddToGameObjectArray(GameObject item, GameObject[] array)
	{
		GameObject[] result = new GameObject[array.Length + 1];
		array.CopyTo(result, 0);
		result[array.Length] = item;
		return result;
	}

	public static int[] AddToIntArray(int item, int[] array)
	{
		int[] result = new int[array.Length + 1];
		array.CopyTo(result, 0);
		result[array.Length] = item;
		return result;
	}

	public static float Round(float value, int digits)
	{
		return (float)System.Math.Round(value, digits);
	}

	/// <summary>
	/// One gold per 100 cash, rounded up, never less than 1.
	/// </summary>
	public static int CashCostToGoldCost(int cashCost)
	{
		return Mathf.Max(1, Mathf.CeilToInt(cashCost / 100f));
	}
}
