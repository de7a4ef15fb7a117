/*
 * Builds resource paths and asset names from IDs and type values, using string.Format with
 * zero-padding specifiers. D2, D3 and D5 pad a number to at least that many digits and never cut
 * longer numbers short. The card section joins readonly folder and name constants, choosing among
 * them by CardResourceType and the isChanged flag. The item section sends an ItemType through two
 * parallel switches, one for the folder and one for the file name, and then joins them. The note
 * section returns unfilled format templates that callers must format themselves. No state is held
 * apart from the constants.
 */
using ValdeNor.Card;
using ValdeNor.Item;

namespace ValdeNor
{
		public class AssetPath
		{
			#region scenario data path

				public static string ScenarioAnimation()
				{
						// There are no placeholders, so string.Format returns the literal
						// unchanged.
						return string.Format("Scenario/ScenarioActorAnimationData");
				}

				public static string BgImage(string id)
				{
						return string.Format("BGImages/{0}", id);
				}

				public static string Chara2dImage(int charaId, int faceId)
				{
						// Character ID 5 with face 3 gives "CharacterImages/2DchrImg/ch005_03". An
						// ID of 1234 gives "ch1234", since padding never truncates.
						return string.Format("CharacterImages/2DchrImg/ch{0:D3}_{1:D2}", charaId, faceId);
				}

				public static string StillImage(string stillName)
				{
						return string.Format("Stills/{0}", stillName);
				}
				public static string StillThumbnailImage(string stillName)
				{
						return string.Format("Stills/stl_s_Thumbnail/{0}", stillName);
				}
				public static string MainStoryChapterImage(int ID)
				{
						// ID 7 gives "StorySelect/MainChapter/uc_btnChapter07".
						return string.Format("StorySelect/MainChapter/uc_btnChapter{0:D2}", ID);
				}

				public static string StoryCharacterSelectImage(int ID)
				{
						return string.Format("StorySelect/Character/uc_btnStoryChr{0:D2}", ID);
				}

				public static string EventStorySelectImage(int ID)
				{
						// This event button name puts an underscore before a three-digit ID, so ID
						// 4 gives "uc_btnEvent_004".
						return string.Format("StorySelect/EventSelect/uc_btnEvent_{0:D3}", ID);
				}
			#endregion

			#region large card
			/// <summary>
			/// These constants are combined by CardBundleName and CardName. Changing any of them
			/// changes every card path built from it.
			/// </summary>
			private static readonly string cardDataPath = "CardData/";
			private static readonly string largeCardDataPath = "LargeCardData/";
			private static readonly string defaultPath = "Default/";
			private static readonly string changedPath = "Changed/";
			/// <summary>
			/// The folder and the default-card file use the same "Card_{0}" pattern, so a default
			/// card's folder and file share one name.
			/// </summary>
			private static readonly string cardFolderName = "Card_{0}";
			private static readonly string cardDataFormat = "Card_{0}";
			/// <summary>
			/// {1} is filled with 1 for a changed card and 0 otherwise, so card 12 changed gives
			/// "Card_12_1_LL".
			/// </summary>
			private static readonly string largeFormat = "Card_{0}_{1}_LL";

			/// <summary>カードのパス</summary>
			/// <param name="type"></param>
			/// <param name="cardID"></param>
			/// <param name="isChanged"></param>
			/// <returns></returns>
			public static string Card(CardResourceType type, int cardID, bool isChanged)
			{
				// A default card needs a folder plus a file name, for example card 12 unchanged
				// gives "CardData/Default/Card_12/Card_12". Every other type returns the bundle
				// name alone, because that name already ends in the asset name, as in
				// "LargeCardData/Changed/Card_12_1_LL".
				if (type == CardResourceType.Default)
				{
					return CardBundleName(type, cardID, isChanged) + "/" + CardName(type, cardID, isChanged);
				}

				return CardBundleName(type, cardID, isChanged);
			}


			/// <summary>カードの名前を指定</summary>
			/// <param name="type"></param>
			/// <param name="cardID"></param>
			/// <param name="isChanged"></param>
			/// <returns></returns>
			public static string CardBundleName(CardResourceType type, int cardID, bool isChanged)
			{
				if (type == CardResourceType.Default)
				{
					// For default cards the bundle is a folder per card, for example
					// "CardData/Changed/Card_12".
					return cardDataPath + GetChangedPath(isChanged) + string.Format(cardFolderName, cardID);
				}

				// For non-default types the last path segment is the large file name itself, so
				// the changed flag appears twice: once in the folder and once as the 1 or 0
				// suffix.
				return largeCardDataPath + GetChangedPath(isChanged) + CardName(type, cardID, isChanged);
			}

			/// <summary>カードの名前を指定</summary>
			/// <param name="cardID"></param>
			/// <param name="isChanged"></param>
			/// <returns></returns>
			public static string CardName(CardResourceType type, int cardID, bool isChanged)
			{
				if (type == CardResourceType.Default)
				{
					return string.Format(cardDataFormat, cardID);
				}

				return string.Format(largeFormat, cardID, isChanged ? 1 : 0);
			}

			/// <summary>変更かデフォルトかでパスを指定</summary>
			/// <param name="isChanged"></param>
			/// <returns></returns>
			public static string GetChangedPath(bool isChanged)
			{
				// True selects "Changed/" and false selects "Default/". Both end in a slash so
				// they can be joined directly.
				return isChanged ? changedPath : defaultPath;
			}
				#endregion large card

			#region chara sprite

			public static string FaceIcon(int id)
			{
						// ID 3 gives "CharacterImages/FaceIcon/CharaIcon_03".
						return string.Format("CharacterImages/FaceIcon/CharaIcon_{0:D2}", id);
			}

			public static string CostumeIcon(int charaID, int costumeID)
			{
						// Character 2 with costume 15 gives "CharacterImages/Costume/c002_015".
						return string.Format("CharacterImages/Costume/c{0:D3}_{1:D3}", charaID, costumeID);
			}

			public static string CostumeIconL(int charaID, int costumeID)
			{
						// This uses the same file name as CostumeIcon, placed one folder deeper in
						// Lsize.
						return string.Format("CharacterImages/Costume/Lsize/c{0:D3}_{1:D3}", charaID, costumeID);
			}

			public static string CharaBustUp(int charaID)
			{
						return string.Format("CharacterImages/CharaBustUp/chrImg_{0:D2}", charaID);
			}

			public static string CharaProfileImage(int id)
			{
						return string.Format("CharacterImages/Profile/chrProfile_{0:D2}", id);
			}

			public static string CharaSDImage(int id)
			{
						return string.Format("CharacterImages/chrImgSD/chrImgSD_{0:D2}", id);
			}
			#endregion chara sprite

			#region movie resource

			public static string OPMovie()
			{
						return string.Format("op/dankira_OP_4M");
			}

			#endregion movie resource

			#region event

			public static string EventAssetBundlePath(int id)
			{
						// This is the bundle path. EventAssetDataPath below gives the matching
						// asset name with the same unpadded suffix, so ID 8 gives
						// "Event/EventAssetData_8" and "EventAssetData_8".
						return string.Format("Event/EventAssetData_{0}", id);
			}

			public static string EventAssetDataPath(int id)
			{
						return string.Format("EventAssetData_{0}", id);
			}
			#endregion event

			#region GachaM

			public static string GachaImage(int id)
			{
						return string.Format("Gacha/Gacha_{0:D3}", id);
			}

			public static string GachaMovie(int id)
			{
						// Movie IDs are padded to five digits, so ID 12 gives "gacha/gacha_00012".
						return string.Format("gacha/gacha_{0:D5}", id);
			}

			public static string GachaLoadingMovie()
			{
						return string.Format("gacha/gacha_loadingmovie");
			}
			#endregion GachaM

			#region item

			public static string ItemIconImage(int id, ItemType itemType)
			{
						// Joins the folder and the name chosen by the two switches below. For
						// example, a Ticket with ID 42 gives "ItemIcon/Item/Item_042", Star gives
						// "ItemIcon/Star/Item_000", and Title gives "ItemIcon/Reward/Icon_Title".
						// An unlisted type gives "ItemIcon/Reward/".
						return ItemFolderName(itemType) + "/" + ItemName(id, itemType);
			}

			public static string ItemImage(int id)
			{
						return string.Format("ItemIcon/Item/Item_{0:D3}", id);
			}

			public static string SkillTreeIconImage(SkillTreeItemType itemType)
			{
						// Skill-tree icons always come from the Reward folder. An unlisted type
						// gives "ItemIcon/Reward/".
						return "ItemIcon/Reward/" + SkillTreeItemName(itemType);
			}

			public static string ItemImageBundleName()
			{
						// This pairs with ItemImageName: the bundle "Item" and an asset name such
						// as "Item_007".
						return string.Format("Item");
			}

			public static string ItemImageName(int id)
			{
						return string.Format("Item_{0:D3}", id);
			}

			public static string ShopItemImage(int id)
			{
						return string.Format("ItemIcon/Shop/Item_{0:D3}", id);
			}

			private static string ItemFolderName(ItemType itemType)
			{
						// The groups here must stay in step with ItemName. A type moved to a new
						// folder without a matching name would point at a file that is not in that
						// folder.
						switch (itemType)
						{
								case ItemType.Item:
								case ItemType.Ticket:
								case ItemType.Material:
								case ItemType.InGame:
								case ItemType.Point:
								case ItemType.StarDust:
								case ItemType.SoulLink:
											return "ItemIcon/Item";
								case ItemType.FreeStar:
								case ItemType.Star:
											return "ItemIcon/Star";
								default:
											return "ItemIcon/Reward";
						}
			}

			private static string ItemName(int id, ItemType itemType)
			{
						switch (itemType)
						{
								case ItemType.Item:
								case ItemType.Ticket:
								case ItemType.Material:
								case ItemType.InGame:
								case ItemType.Point:
								case ItemType.StarDust:
								case ItemType.SoulLink:
										return string.Format("Item_{0:D3}", id);
								case ItemType.FreeStar:
								case ItemType.Star:
										// Both star types share a single icon, so the ID is
										// ignored.
										return string.Format("Item_000");
								case ItemType.Title:
										return "Icon_Title";
								case ItemType.Voice:
										return "Icon_Voice";
								case ItemType.Costume:
										return "Icon_Costume";
								case ItemType.KillerTrick:
										return "Icon_KillerTrick";
								case ItemType.StoryMain:
								case ItemType.StoryChara:
								case ItemType.StorySoulLink:
								case ItemType.StoryEvent:
										return "Icon_Story";
								default:
										// An unlisted type yields an empty name, which leaves only
										// the folder path.
										return string.Empty;
						}
			}

			private static string SkillTreeItemName(SkillTreeItemType itemType)
			{
					switch (itemType)
					{
						case SkillTreeItemType.Active:
								return "Icon_Active";
						case SkillTreeItemType.Stylish:
								return "Icon_Stylish";
						case SkillTreeItemType.Elegant:
								return "Icon_Elegant";
						case SkillTreeItemType.IllustChanged:
								return "Icon_IllustChanged";
						case SkillTreeItemType.Voice:
								return "Icon_Voice";
						case SkillTreeItemType.KillerTrick:
								return "Icon_KillerTrick";
						case SkillTreeItemType.CharaStory:
								return "Icon_Story";
						case SkillTreeItemType.Coustume:
								return "Icon_Costume";
						case SkillTreeItemType.Title:
								return "Icon_Title";
						default:
								return string.Empty;
					}
			}

			public static string specialLoginBonusImagePath(int id)
			{
					// ID 2 gives "LoginBonus/LoginBonus_002".
					return string.Format("LoginBonus/LoginBonus_{0:D3}", id);
			}

			#endregion item

			#region music select

			public static string WorksImage(int id)
			{
						return string.Format("MusicSelect/WorksImage_{0:D2}", id);
			}

			public static string FieldImage(int id)
			{
						// ID 1 gives "MusicSelect/Banner_Field01".
						return string.Format("MusicSelect/Banner_Field{0:D2}", id);
			}

			#endregion music select

			#region note
			
			public static string LaneSettlingList
			{
					get
					{
						return "Note/NoteLaneSettingList";
					}
			}

			/// <summary>
			/// This is returned unformatted, and the caller supplies {0}. For example, formatting
			/// with "001" gives "NotesSheet/mus_001".
			/// </summary>
			public static string NoteSheetRootFormat
			{
					get
					{
						return "NotesSheet/mus_{0}";
					}
			}

			public static string NoteSheetFormat
			{
					get
					{
						// The caller formats this with an integer padded to two digits, so 3 gives
						// "NotesSheet03".
						return "NotesSheet{0:D2}";
					}
			}

			public static string FieldFormat()
			{
					// This is also a template the caller formats with a field name, even though it
					// is a method rather than a property.
					return "scenes/field/{0}";
			}
			#endregion note

			#region communication

			public static string TitleImage(int id)
			{
						// The ID is not padded, so 7 gives "NameTag/NameTag_7".
						return string.Format("NameTag/NameTag_{0}", id);
			}
			#endregion communication
		}
}
