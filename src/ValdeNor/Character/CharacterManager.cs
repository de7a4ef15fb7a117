/*
 * Keeps a single scene-wide collection of CharacterData built from the server array passed to
 * InitSet. It exposes pass-through lookups and updates keyed by CharacterID. InitSet must run
 * first, and most accessors dereference GetCharacterData directly, so an unknown ID throws instead
 * of returning null. It also loads face icons, bust-ups and SD sprites through AssetLoader
 * observables. Face icons and bust-ups are cached per character ID, and each subscription is tied
 * to this component's lifetime through AddTo(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELBEVEX.Network.Common;
using VELBEVEX.AssetBundle;
using ValdeNor.Team;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.Excel;
using VELBEVEX;

namespace ValdeNor.Character
{
		/// <summary>キャラクターの情報を管理するクラス</summary>
		public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
		{
				/// <summary>
				/// This list is filled by InitSet and cleared in OnDestroy.
				/// </summary>
				private List<CharacterData> characterDataList = new List<CharacterData>();
				/// <summary>
				/// Sprite caches keyed by character ID. Entries are never removed individually.
				/// </summary>
				private Dictionary<int, Sprite> charaIconDict = new Dictionary<int, Sprite>();
				private Dictionary<int, Sprite> charaBustUpDict = new Dictionary<int, Sprite>();

				/// <summary>
				/// Sora is the default until a caller assigns another ID.
				/// </summary>
				private CommonEnums.CharacterID cardListCharaID = CommonEnums.CharacterID.Sora;

				public CommonEnums.CharacterID CardListCharaID
				{
						get
						{
								return cardListCharaID;
						}
						set
						{
								cardListCharaID = value;
						}
				}

				#region public method
				/// <summary>初期登録処理</summary>
				/// <param name="characterDataList"></param>
				public void InitSet(VELBEVEX.Network.Common.CharacterData[] characterDataList)
				{
						// Clearing first means a second call replaces the characters instead of
						// appending duplicates.
						this.characterDataList.Clear();

						for (var i = 0; i < characterDataList.Length; i++)
						{
								this.characterDataList.Add(new CharacterData(characterDataList[i]));
						}
				}

				/// <summary>キャラクターの数を返す</summary>
				public int GetCharacterCount()
				{
						return this.characterDataList.Count;
				}

				/// <summary>公式チームの数を返す</summary>
				public int GetOfficialTeamCount()
				{
						// This is integer division, so characters that do not fill a whole team
						// are dropped. With a team size of 3, for example, 7 characters would give
						// 2.
						return this.characterDataList.Count / TeamManager.MemberNum;
				}

				/// <summary>対象キャラのキャラクターデータを取得</summary>
				public CharacterData GetCharacterData(CommonEnums.CharacterID characterID)
				{
						// Returns null when no character has this ID.
						var chara = characterDataList.FirstOrDefault(item => item.CharacterID == characterID);
						return chara;
				}

				/// <summary>キラートリックを取得する</summary>
				/// <param name="characterID"></param>
				/// <param name="trickID"></param>
				/// <returns></returns>
				public KillerTrick GetKillerTrick(CommonEnums.CharacterID characterID, int trickID)
				{
						// Throws if the character is missing, and returns null if only the trick
						// is missing.
						return GetCharacterData(characterID).GetKillerTrick(trickID);

				}

				/// <summary>ソウルリンクリストを取得する</summary>
				/// <param name="characterID"></param>
				/// <returns></returns>
				public List<SoulLinkData> GetSoulLinkList(CommonEnums.CharacterID characterID)
				{
						return GetCharacterData(characterID).SoulLinkList;
				}

				/// <summary>ソウルリンクを取得する</summary>
				/// <param name="characterID"></param>
				/// <returns></returns>
				public SoulLinkData GetSoulLink(CommonEnums.CharacterID characterID, CommonEnums.CharacterID targetID)
				{
						// Returns null when the character has no link toward targetID.
						return GetSoulLinkList(characterID).FirstOrDefault(targetSoulLink => targetSoulLink.CharacterID == targetID);
				}

				/// <summary>コスチュームデータを取得する</summary>
				/// <param name="characterID"></param>
				/// <returns></returns>
				public CostumeData GetCostumeData(CommonEnums.CharacterID characterID, int costumeID)
				{
						return GetCharacterData(characterID).GetCostumeData(costumeID);
				}

				/// <summary>コスチュームデータリストを取得する</summary>
				/// <param name="characterID"></param>
				/// <returns></returns>
				public List<CostumeData> GetCostumeDataList(CommonEnums.CharacterID characterID)
				{
						return GetCharacterData(characterID).CostumeList;
				}

				/// <summary>キラートリックを追加</summary>
				public void AddKillerTrick(KillerTrickData killerTrickData, CommonEnums.CharacterID characterID)
				{
						GetCharacterData(characterID).AddKillerTrick(killerTrickData);
				}

				/// <summary>コスチュームを追加</summary>
				public void AddCostume(VELBEVEX.Network.Common.CostumeData costumeData, CommonEnums.CharacterID characterID)
				{
						GetCharacterData(characterID).AddCostume(costumeData);
				}

				/// <summary>ソウルリンク情報更新</summary>
				public void SetSoulLinkData(CommonEnums.CharacterID characterID, SoulLinkData[] dataArray)
				{
						// Entries are applied in order, so if a target appears twice the later
						// values win.
						foreach (var data in dataArray)
						{
								SetSoulLinkData(characterID, data);
						}
				}

				/// <summary>ソウルリンク情報更新</summary>
				/// <param name="characterID">ソウルリンクの親になるキャラID</param>
				/// <param name="data">子になるキャラのソウルリンク情報</param>
				public void SetSoulLinkData(CommonEnums.CharacterID characterID, SoulLinkData data)
				{
						var soullinkData = GetSoulLink(characterID, data.CharacterID);
						// This updates an existing link in place. A link toward data.CharacterID
						// must already exist, or the null result throws.
						soullinkData.Set(data.CharacterID, data.Level, data.CurrentExp, data.NeedExp);
				}

				/// <summary>顔アイコン読み込み</summary>
				public void LoadCharaIcon(int charaID, Image image)
				{
						// On a cache hit the sprite is shown at once, without the preserveAspect
						// setting the load path applies.
						if (charaIconDict.ContainsKey(charaID))
						{
								image.sprite = charaIconDict[charaID];
								image.color = Color.white;
						}
						else
						{
								// The image is hidden while loading. The error callback always
								// calls its ignore argument, so if no sprite arrives the image
								// simply stays transparent.
								image.color = Color.clear;
								AssetLoader.LoadAsObservable<Sprite>(AssetPath.FaceIcon(charaID), true, (ex, retry, critical, ignore) => ignore())
								.Subscribe(data =>
								{
										if (data != null)
										{
												var sprite = data as Sprite;

												if (sprite != null)
												{
														// The key is checked again because two loads for the
														// same ID can be in flight. The first to finish
														// fills the cache and the later one skips Add, which
														// would throw on a duplicate key.
														if (!charaIconDict.ContainsKey(charaID))
														{
																charaIconDict.Add(charaID, sprite);
														}

														image.sprite = sprite;
														image.color = Color.white;
														image.preserveAspect = true;
												}
										}
								}).AddTo(this);
						}
				}

				/// <summary>バストアップ読み込み</summary>
				public void LoadCharaBustUp(int charaID, Image image, Vector2 size = default(Vector2))
				{
						if (charaBustUpDict.ContainsKey(charaID))
						{
								image.sprite = charaBustUpDict[charaID];
								// The default (0,0) size, or any size with a zero component, keeps
								// the image's current dimensions.
								if (size.x != 0f && size.y != 0f)
								{
										image.rectTransform.sizeDelta = size;
								}
								image.color = Color.white;
						}
						else
						{
								image.color = Color.clear;
								AssetLoader.LoadAsObservable<Sprite>(AssetPath.CharaBustUp(charaID), true, (ex, retry, critical, ignore) => ignore())
								.Subscribe(data =>
								{
										if (data != null)
										{
												var sprite = data as Sprite;

												if (sprite != null)
												{
														if (!charaBustUpDict.ContainsKey(charaID))
														{
																charaBustUpDict.Add(charaID, sprite);
														}

														image.sprite = sprite;
														if (size.x != 0f && size.y != 0f)
														{
																image.rectTransform.sizeDelta = size;
														}
														image.color = Color.white;
												}
										}
								}).AddTo(this);
						}
				}

				/// <summary>SD画像読み込み</summary>
				public void LoadCharaSDImage(int charaID, Image image, Vector2 size = default(Vector2), Action endAction = null)
				{
						// SD images are not cached, and the image is made opaque right away, so
						// any previous sprite stays visible until the new one replaces it.
						// endAction runs only after a sprite has been applied.
						image.color = Color.white;
						AssetLoader.LoadAsObservable<Sprite>(AssetPath.CharaSDImage(charaID), true, (ex, retry, critical, ignore) => ignore())
						.Subscribe(data =>
						{
								if (data != null)
								{
										var sprite = data as Sprite;

										if (sprite != null)
										{
												image.sprite = sprite;
												if (size.x != 0f && size.y != 0f)
												{
														image.rectTransform.sizeDelta = size;
												}
												image.color = Color.white;
												if (endAction != null)
												{
														endAction();
												}
										}
								}
						}).AddTo(this);
				}
				#endregion public method

				#region protected method

				/// <summary>
				/// Drops the character list and the face-icon cache, then lets the singleton base
				/// finish its own teardown.
				/// </summary>
				protected override void OnDestroy()
				{
						for (int i = 0; i < characterDataList.Count; i++)
						{
								characterDataList[i] = null;
						}
						characterDataList.Clear();
						characterDataList = null;

						charaIconDict.Clear();
						charaIconDict		= null;



						base.OnDestroy();
				}
				#endregion protected method

		}
}
