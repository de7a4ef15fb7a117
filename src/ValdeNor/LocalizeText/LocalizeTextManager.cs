/*
 * Returns localized strings from a TextData asset that is loaded from Resources on first use and
 * then cached.
 */
using System;
using UnityEngine;
using System.Linq;
using Object = System.Object;

namespace ValdeNor.LocalizeText
{
	public static class LocalizeTextManager
	{
		private static TextData textData = null;

		private const string assetName = "LocalizeTextData";

		private static TextData TextData
		{
			get
			{

				// If the asset is missing, Resources.Load returns null, so the load is retried on
				// each access.
				if (textData == null)
				{
					textData = Resources.Load<TextData>(assetName);
				}

				return textData;

			}
		}




       
		public static string GetText(int id)
		{
			var param = TextData.param.FirstOrDefault(item => item.Id == id);
			return param == null ? null : param.Description;
		}

		public static string GetText(Enum textType)
		{
			// The enum's hash code is used as a list position, rather than matched against Id as
			// the int overload does.
			return TextData.param[textType.GetHashCode()].Description;
		}

	}
}
