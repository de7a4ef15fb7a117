/*
 * Stores character profile rows as a Unity asset: a ScriptableObject whose public list holds one
 * Param per character. Each Param is a serializable record keyed by an integer character ID and a
 * team ID, with the rest of the profile kept as plain text. Unity saves the private fields because
 * they are marked SerializeField. The properties read and write those same fields, and SetData
 * copies a whole row across from another row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.Excel
{
		public class CharacterProfileData : ScriptableObject
		{
				/// <summary>
				/// Serializable is needed so that Unity writes Param objects stored inside the
				/// param list of the asset; without it the rows would not be saved.
				/// </summary>
				[Serializable]
				public class Param
				{
						[SerializeField]
						private int characterID;
						[SerializeField]
						private string characterName;
						[SerializeField]
						private string englishName;
						[SerializeField]
						private int teamID;
						[SerializeField]
						private string birthday;
						[SerializeField]
						private string bloodType;
						[SerializeField]
						private string constellation;
						[SerializeField]
						private string height;
						[SerializeField]
						private string weight;
						[SerializeField]
						private string hobby;
						[SerializeField]
						private string specialSkill;
						[SerializeField]
						private string like;
						[SerializeField]
						private string hate;
						[SerializeField]
						private string catchCopy;
						[SerializeField]
						private string school;
						[SerializeField]
						private string room;
						[SerializeField]
						private string family;
						[SerializeField]
						private string cv;

						#region property

						public int CharacterID { get { return this.characterID; } set { this.characterID = value; } }
						public string CharacterName { get { return this.characterName; } set { this.characterName = value; } }
						public string EnglishName { get { return this.englishName; } set { this.englishName = value; } }
						public int TeamID { get { return this.teamID; } set { this.teamID = value; } }
						public string Birthday { get { return this.birthday; } set { this.birthday = value; } }
						public string BloodType { get { return this.bloodType; } set { this.bloodType = value; } }
						public string Constellation { get { return this.constellation; } set { this.constellation = value; } }
						/// <summary>
						/// Height and weight are kept as strings, so any units or formatting are
						/// stored exactly as entered and are never parsed here.
						/// </summary>
						public string Height { get { return this.height; } set { this.height = value; } }
						public string Weight { get { return this.weight; } set { this.weight = value; } }
						public string Hobby { get { return this.hobby; } set { this.hobby = value; } }
						public string SpecialSkill { get { return this.specialSkill; } set { this.specialSkill = value; } }
						public string Like { get { return this.like; } set { this.like = value; } }
						public string Hate { get { return this.hate; } set { this.hate = value; } }
						public string CatchCopy { get { return this.catchCopy; } set { this.catchCopy = value; } }
						public string School { get { return this.school; } set { this.school = value; } }
						public string Room { get { return this.room; } set { this.room = value; } }
						public string Family { get { return this.family; } set { this.family = value; } }
						public string Cv { get { return this.cv; } set { this.cv = value; } }

						#endregion property

						/// <summary>
						/// Copies all eighteen fields from another row into this one, leaving both
						/// rows with identical values. The strings are shared rather than cloned,
						/// which is harmless because strings are immutable. Passing a null row
						/// throws when its first field is read.
						/// </summary>
						public virtual void SetData(Param param)
						{
								this.characterID = param.characterID;
								this.characterName = param.characterName;
								this.englishName = param.englishName;
								this.teamID = param.teamID;
								this.birthday = param.birthday;
								this.bloodType = param.bloodType;
								this.constellation = param.constellation;
								this.height = param.height;
								this.weight = param.weight;
								this.hobby = param.hobby;
								this.specialSkill = param.specialSkill;
								this.like = param.like;
								this.hate = param.hate;
								this.catchCopy = param.catchCopy;
								this.school = param.school;
								this.room = param.room;
								this.family = param.family;
								this.cv = param.cv;
						}
				}
				/// <summary>
				/// This is a public field so that Unity serializes it with the asset. It starts as
				/// an empty list, so a newly created asset holds no rows.
				/// </summary>
				public List<Param> param = new List<Param>();
		}
}
