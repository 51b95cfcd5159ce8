/*
 * Capitalises the first character and puts a space before each later upper-case letter, so
 * "subDamage" becomes "Sub Damage".
 */
using UnityEngine;

public static class StringLib
{
	public static string CamelToSpaces(string instring)
	{
		string newString = string.Empty;
		
		for (int i = 0; i < instring.Length; i++)
		{
			char c = instring[i];

			if (i == 0)
				c = char.ToUpper(c);
			else if (char.IsUpper(c))
				newString += " ";
			
			newString += c;
		}
		
		return newString;
	}
}
