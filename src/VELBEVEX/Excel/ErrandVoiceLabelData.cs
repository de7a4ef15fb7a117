/*
 * Stores a serialized list of rows as a Unity asset, each row pairing an integer character ID with
 * a voice label string.
 */
namespace VELBEVEX.Excel
{
	using System.Collections.Generic;
	using UnityEngine;

	public class ErrandVoiceLabelData : ScriptableObject
	{
		[System.Serializable]
		public class Param
		{
			[SerializeField]
			private int characterID;
			[SerializeField]
			private string voiceLabel;

			public int CharacterID { get => characterID; set => characterID = value; }
			public string VoiceLabel { get => voiceLabel; set => voiceLabel = value; }

			/// <summary>
			/// Copies both fields from the given row over this one, so param must not be null.
			/// </summary>
			public virtual void SetData(Param param)
			{
				this.characterID = param.characterID;
				this.voiceLabel = param.voiceLabel;
			}
		}

		public List<Param> param = new List<Param>();
	}
}
