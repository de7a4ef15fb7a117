/*
 * Stores a list of tutorial page records as a Unity asset. Each record holds a scene name, id,
 * page id, title, text, version and sprite in serialized private fields. Get/set properties expose
 * those fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace VELBEVEX.Excel
{
	public class FirstTransitData : ScriptableObject
	{
		public List<Param> param = new List<Param>();

		[Serializable]
		public class Param
		{
			[SerializeField]
			private string sceneName;
			[SerializeField]
			private int id;
			[SerializeField]
			private int pageID;
			[SerializeField]
			private string title;
			[SerializeField]
			private string ｄescription;
			[SerializeField]
			private int version;
			[SerializeField]
			private Sprite bodySprite;

			public string SceneName { get { return sceneName; } set { sceneName = value; } }
			public int ID { get { return id; } set { id = value; } }
			public int PageID { get { return pageID; } set { pageID = value; } }
			public string Title { get { return title; } set { title = value; } }
			public string Ｄescription { get { return ｄescription; } set { ｄescription = value; } }
			public int Version { get { return version; } set { version = value; } }
			public Sprite BodySprite { get { return bodySprite; } set { bodySprite = value; } }

			/// <summary>
			/// Copies every value from the given record except the sprite, so this record keeps its
			/// own sprite. A null argument throws on the first field read.
			/// </summary>
			public virtual void SetData(Param param)
			{
				sceneName = param.sceneName;
				id = param.id;
				pageID = param.pageID;
				title = param.title;
				ｄescription = param.ｄescription;
				version = param.version;
			}
		}
	}
}
