/*
 * Unity asset holding a serialized list of id and description pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.LocalizeText
{
	public class TextData : ScriptableObject
	{
		public List<Param> param = new List<Param>();

		[Serializable]
		public class Param
		{
			[SerializeField]
			private int id;

			[SerializeField]
			private string description;

			public Param()
			{
			}

			public Param(int id, string description)
			{
				this.id = id;
				this.description = description;
			}

			public int Id
			{
				get
				{
					return this.id;
				}

				set
				{
					this.id = value;
				}
			}

			public string Description
			{
				get
				{
					return this.description;
				}

				set
				{
					this.description = value;
				}
			}

			/// <summary>
			/// Copies both fields from another Param, reading its private fields directly.
			/// </summary>
			public virtual void SetData(Param param)
			{
				this.id = param.id;
				this.description = param.description;
			}
		}
	}
}
