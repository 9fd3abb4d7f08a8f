using System.Globalization;
using UnityEngine;

public static class MyUtils
{
	//===========================================================================================
	public static Color HexToColor(string hex)
	{
		// "rrggbb", fully opaque.
		float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
		float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
		float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		return new Color(r, g, b, 1f);
	}

	//-------------------------------------------------------------------------------------------
	public static Color ConvertColorToColorblind(Color color)
	{
		// Daltonization for deuteranopia (Fidaner, Lin and Ozguven), with the LMS matrices of
		// Vienot, Brettel and Mollon: what a deuteranope loses of the colour is simulated, and
		// that error is moved into the channels they can still tell apart. Greys stay as they are.
		float l = 17.8824f * color.r + 43.5161f * color.g + 4.11935f * color.b;
		float m = 3.45565f * color.r + 27.1554f * color.g + 3.86714f * color.b;
		float s = 0.0299566f * color.r + 0.184309f * color.g + 1.46709f * color.b;

		// The deuteranope's M cone answer is rebuilt from L and S.
		m = 0.494207f * l + 1.24827f * s;

		float simR = 0.0809444479f * l - 0.130504409f * m + 0.116721066f * s;
		float simG = -0.0102485335f * l + 0.0540193266f * m - 0.113614708f * s;
		float simB = -0.000365296938f * l - 0.00412161469f * m + 0.693511405f * s;

		float errR = color.r - simR;
		float errG = color.g - simG;
		float errB = color.b - simB;

		float r = color.r;
		float g = color.g + 0.7f * errR + errG;
		float b = color.b + 0.7f * errR + errB;
		return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), color.a);
	}

	//-------------------------------------------------------------------------------------------
	public static string GetNumericEnding(int n, string one, string two, string five)
	{
		// The russian rule: 1, 21, 101 take one; 2-4, 22-24 take two; 0, 5-20, 25-30, 111-114
		// take five. The teens are five whatever their last digit.
		n = System.Math.Abs(n) % 100;
		if (n >= 11 && n <= 19) return five;

		n = n % 10;
		if (n == 1) return one;
		if (n >= 2 && n <= 4) return two;
		return five;
	}
}
