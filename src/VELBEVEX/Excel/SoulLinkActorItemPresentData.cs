/*
 * Holds a list of serializable rows in a Unity ScriptableObject asset, each giving a character ID
 * with a facial ID and a pose name, read and written through plain properties over serialized
 * fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VELBEVEX.Excel
{
	public class SoulLinkActorItemPresentData : ScriptableObject
	{
		public List <Param> param = new List<Param>();

		[System.Serializable]
		public class Param
		{
			[SerializeField]
			private int characterID = 0;
			public int CharacterID { get { return characterID;} set { characterID = value; } }
			[SerializeField]
			private int facialID = 0;
			public int FacialID { get { return facialID;} set { facialID = value; } }
			[SerializeField]
			private string poseName = null;
			public string PoseName { get { return poseName;} set { poseName = value; } }
			
			/// <summary>
			/// Copies the three serialized fields from the given row, so the argument must not be
			/// null.
			/// </summary>
			public virtual void SetData(Param param)
			{
				this.characterID = param.characterID;
				this.facialID = param.facialID;
				this.poseName = param.poseName;
			}
		}
	}
}
