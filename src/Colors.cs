/*
 * Converts a colour into a text colour code: the prefix "^c" followed by one hex digit per
 * channel, in red, green, blue and alpha order.
 */
using UnityEngine;

public class Colors {
	public static Color blue = Color.cyan;
	
	public static string ColorToHex(Color clr) {
		string str = "^c";
		str += floatToHex(clr.r);
		str += floatToHex(clr.g);
		str += floatToHex(clr.b);
		str += floatToHex(clr.a);
		return str;
	}
	
	private static string floatToHex(float flt) {
		char[] chars = { '0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F' };

    	int remainder;
    	// Scales a 0-to-1 channel to 0-15 and truncates, so 0.5 gives 7 and 1 gives F.
    	remainder = (int)(15 * flt);
    	char hex = chars[remainder];
		
    	return hex.ToString();
	}
}
