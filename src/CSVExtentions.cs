/*
 * Extension helpers that split comma-separated strings into string, int or float arrays and join
 * strings back with commas. The int and float converters go through CSVSplit, so null or empty
 * input becomes a one-element array. Per-item parsing then turns exactly empty entries into the
 * supplied default.
 */
using System;
using UnityEngine;

/// <summary>
/// scvを配列へ変換するするための簡易処理
/// </summary>
public static class CSVExtentions
{
	private static char csvSeparateChar = ',';

	/// <summary>
	/// Splits on the shared separator with no quoting or trimming, so "1,,3" gives {"1", "", "3"};
	/// null or empty input gives {""}, never null.
	/// </summary>
	public static string[] CSVSplit(this string dest)
	{
		string[] values = null;
		if (!string.IsNullOrEmpty(dest)) {
			values = dest.Split(csvSeparateChar);
		} else {
			values = new string[1];
			values[0] = string.Empty;
		}
		return values;
	}

	public static string ReplaceSeparateChar(this string dest, char c)
	{
		string replace = dest.Replace(csvSeparateChar, c);
		return replace;
	}

	public static int[] ToIntArray(this string dest, int defaultValue = 0)
	{
		int[] values = null;
		if (!string.IsNullOrEmpty(dest)) {
			var splitted = dest.CSVSplit();
			values = splitted.StringToInt(defaultValue);
		} else {
			values = new int[1];
			values[0] = 0;
		}
		return values;
	}

	/// <summary>
	/// StringからInt配列へ変換
	/// </summary>
	/// <param name="dests"></param>
	/// <param name="defaultValue"></param>
	/// <returns></returns>
	public static int[] StringToInt(this string[] dests, int defaultValue = 0)
	{
		int length = dests.Length;
		int[] values = new int[length];
		for (int ii = 0; ii < length; ii++) {
			if (dests[ii] != string.Empty) {
				// A non-empty item that TryParse rejects logs a warning with the offending text.
				if (!int.TryParse(dests[ii], out values[ii])) {
					Debug.LogWarning(string.Format("Parser Error: {0}", dests[ii]));
				}
			} else {
				values[ii] = defaultValue;
			}
		}
		return values;
	}

	/// <summary>
	/// StringからFloat配列へ変換
	/// </summary>
	/// <param name="dest"></param>
	/// <param name="defaultValue"></param>
	/// <returns></returns>
	public static float[] ToFloatArray(this string dest, float defaultValue = 0)
	{
		// Null or empty input reaches StringToFloat as {""}, so the result is {defaultValue}.
		var splitted = dest.CSVSplit();
		return splitted.StringToFloat(defaultValue);
	}

	/// <summary>
	/// StringからFloat配列へ変換
	/// </summary>
	/// <param name="dests"></param>
	/// <param name="defaultValue"></param>
	/// <returns></returns>
	public static float[] StringToFloat(this string[] dests, float defaultValue = 0)
	{
		int length = dests.Length;
		float[] values = new float[length];
		for (int ii = 0; ii < length; ii++) {
			if (dests[ii] != string.Empty) {
				if (!float.TryParse(dests[ii], out values[ii])) {
					Debug.LogWarning(string.Format("Parser Error: {0}", dests[ii]));
					values[ii] = defaultValue;
				}
			} else {
				values[ii] = defaultValue;
			}
		}
		return values;
	}

	/// <summary>
	/// CSV変換
	/// </summary>
	public static string StringsToCSV(params string[] args)
	{
		string returnValue = string.Empty;
		int length = args.Length;
		// Appends the separator after every item except the last, so ("a", "b", "c") gives
		// "a,b,c", and no arguments give an empty string.
		for (int ii = 0; ii < length; ii++) {
			if (ii == length - 1) {
				returnValue += args[ii];
				break;
			}
			returnValue += args[ii] + csvSeparateChar;
		}
		return returnValue;
	}
}
