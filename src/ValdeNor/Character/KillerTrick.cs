/*
 * Holds one killer trick's ID, name, trio and long flags, description, and a TrickType derived
 * from the two flags. The constructors that receive flags, and the four-argument Set, call
 * SetKillerTrickType so that TrickType stays in step with IsTrio and IsLong. The two-argument
 * constructor and Set(id, name) do not call it.
 */
namespace ValdeNor.Character
{
		/// <summary>キラートリックデータ保持クラス</summary>
		public class KillerTrick
		{
				/// <summary>
				/// Reads the flags from the network record before deriving the type, since the type
				/// depends on them.
				/// </summary>
				public KillerTrick(VELBEVEX.Network.Common.KillerTrickData killerTrick)
				{
						KillerTrickID = killerTrick.KillerTrickId;
						KillerTrickName = killerTrick.KillerTrickName;
						IsLong = killerTrick.IsLong;
						IsTrio = killerTrick.IsTrio;
						Description = killerTrick.KillerTrickDescription;
						SetKillerTrickType();
				}

				public KillerTrick(int killerTrickID, string killerTrickName, bool isLong, bool isTrio)
				{
						KillerTrickID = killerTrickID;
						KillerTrickName = killerTrickName;
						IsLong = isLong;
						IsTrio = isTrio;
						SetKillerTrickType();
				}

				/// <summary>
				/// Both flags stay false, Description stays null, and TrickType keeps its default
				/// value of 0, which is DuoLong.
				/// </summary>
				public KillerTrick(int killerTrickID, string killerTrickName)
				{
						KillerTrickID = killerTrickID;
						KillerTrickName = killerTrickName;
				}

				#region Property

				//種類
				public KillerTrickType TrickType{ get; private set; }

				public int KillerTrickID { get; private set; }

				public string KillerTrickName { get; private set; }

				public bool IsLong { get; private set; }

				public bool IsTrio { get; private set; }

				public string Description { get; private set; }

				#endregion Property

				#region public method
				/// <summary>キラートリックセット</summary>
				public void Set(int killerTrickID, string killerTrickName)
				{
						KillerTrickID = killerTrickID;
						KillerTrickName = killerTrickName;
				}

				/// <summary>Debug用に使用</summary>
				/// <param name="killerTrickID"></param>
				/// <param name="killerTrickName"></param>
				/// <param name="isLong"></param>
				/// <param name="isTrio"></param>
				public void Set(int killerTrickID, string killerTrickName, bool isLong, bool isTrio)
				{
						KillerTrickID = killerTrickID;
						KillerTrickName = killerTrickName;
						IsLong = isLong;
						IsTrio = isTrio;

						// The type is re-derived here because the flags may have changed.
						SetKillerTrickType();
				}

				// キラートリックにタイプが追加され、IsTrio, IsLongはBoolなので、もしものときに切り替えやすいようにこの関数を定義しておく
				private void SetKillerTrickType()
				{
						//どちらもtrueの場合
						if (IsTrio && IsLong)
						{
								// The four branches cover every pairing of the two flags, so each
								// call assigns a type. For example, trio true with long false
								// gives TrioShort.
								TrickType = KillerTrickType.TrioLong;
						}
						//IsTrioのみtrueの場合
						else if (IsTrio && !IsLong)
						{
								TrickType = KillerTrickType.TrioShort;
						}
						//IsLongのみtrueの場合
						else if (!IsTrio && IsLong)
						{
								TrickType = KillerTrickType.DuoLong;
						}
						//どちらもfalseの場合
						else if (!IsTrio && !IsLong)
						{
								TrickType = KillerTrickType.DuoShort;
						}
				}

				#endregion public method

				/// <summary>
				/// The values are fixed at 0 to 3. DuoLong is 0, so it is also what an unset
				/// TrickType reads as.
				/// </summary>
				public enum KillerTrickType
				{
						DuoLong = 0,			//	Duo		ロング
						DuoShort = 1,			//	Duo		切り返し
						TrioLong = 2,		//	スリー	ロング
						TrioShort = 3		//	スリー	切り返し
				}
		}
}
