/*
 * Holds a list of serializable rows in a Unity ScriptableObject asset. Each row maps a character
 * ID and a pleasure rating type to a facial ID, a pose name and a voice label. The private fields
 * are serialized, and the properties read and write them directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VELBEVEX.Excel
{
	public class SoulLinkActorItemGetData : ScriptableObject
	{
		public List <Param> param = new List<Param>();

		[System.Serializable]
		public class Param
		{
			[SerializeField]
			private int characterID = 0;
			public int CharacterID { get { return characterID;} set { characterID = value; } }
			[SerializeField]
			private int pleasureRatingType = 0;
			public int PleasureRatingType { get { return pleasureRatingType;} set { pleasureRatingType = value; } }
			[SerializeField]
			private int facialID = 0;
			public int FacialID { get { return facialID;} set { facialID = value; } }
			[SerializeField]
			private string poseName = null;
			public string PoseName { get { return poseName;} set { poseName = value; } }
			[SerializeField]
			private string voiceLabel = null;
			public string VoiceLabel{ get { return voiceLabel;} set { voiceLabel = value; } }
			
			/// <summary>
			/// Copies all five serialized fields from the given row into this one, so the argument
			/// must not be null.
			/// </summary>
			public virtual void SetData(Param param)
			{
				this.characterID = param.characterID;
				this.pleasureRatingType = param.pleasureRatingType;
				this.facialID = param.facialID;
				this.poseName = param.poseName;
				this.voiceLabel = param.voiceLabel;
			}
		}
	}
}
