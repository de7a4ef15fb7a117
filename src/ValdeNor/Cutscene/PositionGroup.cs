/*
 * Declares position value kinds, a PositionInfo struct that can carry an int, a string or a
 * Vector3, and a colon-separated text form for a Vector3. ObjectGroup binds a timeline group to a
 * scene Transform and exposes it as the group's entity. It resolves the Transform by name when the
 * name is set, or on initialization if none is bound.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;

	using Utage;
	using CynoTra;

	/// <summary>
	/// 位置类型
	/// </summary>
	[System.Serializable]
	public enum PositionValueType
	{
		Undefined,//未定义
		Int,
		String,
		V3
	}

	/// <summary>
	/// 位置信息
	/// </summary>
	[System.Serializable]
	public struct PositionInfo
	{
		/// <summary>
		/// 位置类型
		/// </summary>
		[HideInInspector]
		public PositionType type;

		/// <summary>
		/// 整数数据
		/// </summary>
		[HideInInspector]
		public int intValue;

		/// <summary>
		/// 文本数据
		/// </summary>
		[HideInInspector]
		public string stringValue;

		/// <summary>
		/// 三维向量数据
		/// </summary>
		[HideInInspector]
		public Vector3 vector3Value;

		//对 Vector3 数据进行编码
		public static string EncodeVector3( Vector3 v )
		{
			// Produces x:y:z using the current culture's number format, so (1, 2.5, 3) becomes
			// 1:2.5:3.
			return string.Format("{0}:{1}:{2}",v.x,v.y,v.z);
		}


		//对 Vector3 数据进行解码
		public static Vector3 DecodeVector3( string str )
		{
			if( string.IsNullOrEmpty( str ) )
			{
				return Vector3.zero;
			}
			// Needs at least three parts and ignores any extra ones; a part that fails to parse
			// leaves that axis at 0, because TryParse writes 0 on failure.
			string[] tmp = str.Split(':');
			if( tmp.Length < 3 )
			{
				Debug.LogWarningFormat ("str cant convert to vector3. [{0}]", str);
				return Vector3.zero;
			}

			Vector3 v = Vector3.zero;
			float.TryParse( tmp[0] , out v.x );
			float.TryParse( tmp[1] , out v.y );
			float.TryParse( tmp[2] , out v.z );
			return v;
		}
	}

	/// <summary>
	/// 实体对象组行为
	/// </summary>
	public sealed class ObjectGroup : TimelineGroup
	{
		//实体对象[3D 控件]
		[SerializeField] Transform			m_object;

		//实体名字
		[SerializeField] string				m_objectName;

		//实体名字
		public string ObjectName
		{
			get
			{
				return m_objectName;
			}
			set
			{
				// An unchanged name skips the lookup, and an empty name keeps whatever object is
				// already bound.
				if( m_objectName == value )
				{
					return;
				}
				m_objectName = value;

				if( !string.IsNullOrEmpty( m_objectName ) )
				{
					m_object = this.FindActor(m_objectName);
				}
			}
		}

		//初始化时机
		protected override void OnInitialize()
		{
			//如果实体对象没有&&实体名字已指定
			if( m_object == null && !string.IsNullOrEmpty(m_objectName ) )
			{
				m_object = this.FindActor(m_objectName);
			}
			base.OnInitialize();
		}


		//根据名称查找实体对象
		Transform FindActor( string actorName )
		{
			return null;
		}

		//实体是否已经初始化
		public override bool IsInitialized
		{
			get{ return (m_object != null);}
		}

		//终止时机
		protected override void OnTerminate()
		{
			base.OnTerminate();
			m_object = null;
		}

		public override object Entity
		{
			get{ return m_object; }
		}
	}
}
