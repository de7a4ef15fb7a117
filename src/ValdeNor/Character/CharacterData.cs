/*
 * Converts one character record from the network into client-side objects for its killer tricks,
 * soul links and costumes. When the server sends no killer tricks or no costumes, it adds one
 * generated default of each, so both collections hold at least one entry after construction.
 * Lookups return the first entry with a matching ID, or null if none matches. The Add methods
 * append, and UpdateSoulLink overwrites existing soul-link entries in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELBEVEX.Network.Common;

namespace ValdeNor.Character
{
		/// <summary>キャラクターデータ保持クラス</summary>
		public class CharacterData
		{
				public CharacterData(VELBEVEX.Network.Common.CharacterData data)
				{
						CharacterID = (CommonEnums.CharacterID)data.CharacterId;

						// Both null and empty lists take the fallback branch.
						if (data.KillerTrickList != null && data.KillerTrickList.Length > 0)
						{
								KillerTrickArray = new KillerTrick[data.KillerTrickList.Length];
								for (int i = 0; i < KillerTrickArray.Length; i++)
								{
										KillerTrickArray[i] = new KillerTrick(data.KillerTrickList[i]);
								}
						}
						else
						{
								KillerTrickArray = new KillerTrick[1];
								// The fallback trick comes from CreateKillerTrick, which also
								// writes a debug log line.
								KillerTrickArray[0] = CreateKillerTrick(CharacterID);
						}

						// Unlike the other two lists, the soul-link list is read without a null
						// check, so the server record must carry a non-null array here.
						SoulLinkList = new List<SoulLinkData>(data.SoulLinkList.Length);
						for (int i = 0; i < data.SoulLinkList.Length; i++)
						{
								SoulLinkList.Add(new SoulLinkData(data.SoulLinkList[i]));
						}

						if (data.CostumeList != null && data.CostumeList.Length > 0)
						{
								CostumeList = new List<CostumeData>(data.CostumeList.Length);
								for (int i = 0; i < data.CostumeList.Length; i++)
								{
										CostumeList.Add(new CostumeData(data.CostumeList[i]));
								}
						}
						else
						{
								//たぶんここにくることはないが、データ不整合を起こさないように入れておく
								CostumeList = new List<CostumeData>();
								// The fallback costume has ID 1.
								var costume = new CostumeData(1, "ダンキラウェア", "デフォルト衣装");
								CostumeList.Add(costume);
						}

				}

				#region Property

				public CommonEnums.CharacterID CharacterID { get; private set; }
				public KillerTrick[] KillerTrickArray { get; private set; }
				public List<SoulLinkData> SoulLinkList { get; private set; }
				public List<CostumeData> CostumeList { get; private set; }

				#endregion Property

				/// <summary>キラートリックを取得</summary>
				/// <param name="trickID"></param>
				/// <returns></returns>
				public KillerTrick GetKillerTrick(int trickID)
				{
						// Array.Find returns null when no trick has this ID, and returns the first
						// match when IDs repeat.
						var killerTrick = Array.Find(KillerTrickArray, item => item.KillerTrickID == trickID);
						return killerTrick;
				}

				/// <summary>コスチュームの取得</summary>
				public CostumeData GetCostumeData(int costumeID)
				{
						// Returns null when no costume matches.
						return CostumeList.FirstOrDefault(c => c.CostumeID == costumeID);
				}

				/// <summary>キラートリック追加</summary>
				public void AddKillerTrick(KillerTrickData trick)
				{
						// Builds a new array one slot longer and copies the old references across.
						// Any code still holding the previous array will not see the added trick.
						KillerTrick[] oldArray = KillerTrickArray;
						KillerTrickArray = new KillerTrick[oldArray.Length + 1];

						for (int i = 0; i < oldArray.Length; i++)
						{
								KillerTrickArray[i] = oldArray[i];
						}

						KillerTrickArray[KillerTrickArray.Length - 1] = new KillerTrick(trick);
				}

				/// <summary>キラートリック追加(デバッグで使用)</summary>
				public void AddKillerTrick(KillerTrick trick)
				{
						KillerTrick[] oldArray = KillerTrickArray;
						KillerTrickArray = new KillerTrick[oldArray.Length + 1];

						for (int i = 0; i < oldArray.Length; i++)
						{
								KillerTrickArray[i] = oldArray[i];
						}

						KillerTrickArray[KillerTrickArray.Length - 1] = trick;
				}

				/// <summary>ソウルリンク情報更新</summary>
				public void UpdateSoulLink(VELBEVEX.Network.Common.CharacterData.SoulLinkData data)
				{
						// Every entry whose character ID matches is overwritten. If none matches,
						// nothing is added.
						for (int i = 0; i < SoulLinkList.Count; i++)
						{
								if ((int)SoulLinkList[i].CharacterID == data.CharacterId)
								{
										SoulLinkList[i].Set(data);
								}
						}
				}

				/// <summary>コスチューム追加</summary>
				/// <param name="data"></param>
				public void AddCostume(CostumeData data)
				{
						// Duplicate costume IDs are accepted. GetCostumeData will then return the
						// first one.
						CostumeList.Add(data);
				}

				/// <summary>コスチューム追加</summary>
				public void AddCostume(VELBEVEX.Network.Common.CostumeData data)
				{
						CostumeList.Add(new CostumeData(data));
				}

				/// <summary>
				/// The finalizer nulls each entry and then drops the three collections.
				/// </summary>
				~CharacterData()
				{
						if (KillerTrickArray != null)
						{
								for (int i = 0; i < KillerTrickArray.Length; i++)
								{
										KillerTrickArray[i] = null;
								}
						}
						KillerTrickArray	= null;

						if (SoulLinkList != null)
						{
								for (int i = 0; i < SoulLinkList.Count; i++)
								{
										SoulLinkList[i] = null;
								}
						}
						SoulLinkList.Clear();
						SoulLinkList = null;

						if (CostumeList != null)
						{
								for (int i = 0; i < CostumeList.Count; i++)
								{
										CostumeList[i] = null;
								}
						}
						CostumeList.Clear();
						CostumeList = null;
				}

				/// <summary>Debugで使用</summary>
				/// <param name="charaID"></param>
				/// <returns></returns>
				public static KillerTrick CreateKillerTrick(CommonEnums.CharacterID charaID)
				{
						int trickID = 0;
						string trickName = string.Empty;
						bool isLong = false;
						bool isTrio = false;
						// Sora, Reiji and Mahiru get trick 10 "メリータワー" with isTrio true and isLong
						// false, which gives TrioShort in KillerTrick. Noeru, Akira and Kei get
						// trick 11 with both flags false, which gives DuoShort. Any other ID falls
						// back to the same values as Sora.
						switch (charaID)
						{
								case CommonEnums.CharacterID.Sora:
								case CommonEnums.CharacterID.Reiji:
								case CommonEnums.CharacterID.Mahiru:
										trickID = 10; trickName = "メリータワー";isLong = false;isTrio = true;
										break;
								case CommonEnums.CharacterID.Noeru:
								case CommonEnums.CharacterID.Akira:
								case CommonEnums.CharacterID.Kei:
										trickID = 11; trickName = "アラベスク"; isLong = false; isTrio = false;
										break;
								default:
										trickID = 10; 
										trickName = "メリータワー";
										isLong = false;
										isTrio = true;
										break;
						}

						UnityEngine.Debug.LogFormat("Debug用キラートリック作成 id:{0} name:{1} charaID:{2}", trickID, trickName, charaID);

						return new KillerTrick(trickID, trickName, isLong, isTrio);
				}
		}
}
