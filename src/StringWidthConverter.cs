/*
 * Converts each character by adding or subtracting 65248, mapping ASCII to full-width forms and
 * back; for example, '1' (U+0031) becomes '１' (U+FF11).
 */
using UnityEngine;

public class StringWidthConverter : MonoBehaviour
{
	private const int ConvertionConstant = 65248;

	public static string ConvertToFullWidth(string halfWidthStr)
	{
		// An empty input returns null rather than an empty string.
		string text = null;
		for (int i = 0; i < halfWidthStr.Length; i++)
		{
			text += (char)(halfWidthStr[i] + ConvertionConstant);
		}
		return text;
	}

	public static string ConvertToHalfWidth(string fullWidthStr)
	{
		string text = null;
		for (int i = 0; i < fullWidthStr.Length; i++)
		{
			text += (char)(fullWidthStr[i] - ConvertionConstant);
		}
		return text;
	}
}
