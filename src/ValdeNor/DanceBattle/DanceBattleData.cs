/*
 * Holds the setup for one dance battle: music, cutscene and demo names, difficulty, both teams'
 * decks, auto-play settings and the timed field-attribute schedule. The DanceBattleData
 * constructor builds both DanceBattleTeamDeck objects first, then Initialize precomputes
 * per-attribute, per-lane base scores from them, which is why that call must follow the deck
 * assignments. Each deck holds DanceBattleActor entries wrapping a DanceBattleCard with three stat
 * values. Team deck constructors also register killer tricks with KillerTrickMaster as a side
 * effect.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using VELBEVEX.Network.Common;
using CommonEnums;
using ValdeNor.Common;
using ValdeNor.User;
using ValdeNor.Character;
using ValdeNor.Card;
using ValdeNor.Menu;
using ValdeNor.Team;
using ValdeNor.DanceBattle.Note;

namespace ValdeNor.DanceBattle {

    [Serializable]
    public class DanceBattleData {
        [SerializeField]
        private string danceCutscene = "dnc_000";
        [SerializeField]
        private string openingDemo = "op_010";
        [SerializeField]
        private string endingDemo = "ed_101";
        [SerializeField]
        private string selectedMusicID;

        [SerializeField, HideInInspector]
        private string notesSheetName;

        [SerializeField]
        private string musicName = "Keep On Movin'";
        [SerializeField]
        private string selectedField;
        [SerializeField]
        private MusicDifficulty difficulty;
        [SerializeField]
        private int musicLevel = 1;
        [SerializeField]
        private RivalLevel rivalLevel;
        [SerializeField]
        private DanceBattleTeamDeck playerTeamDeck;
        [SerializeField]
        private DanceBattleTeamDeck rivalTeamDeck;
        [SerializeField]
        private DemoLevel demoLevelData;
        [SerializeField]
        private AutoPlayInfo autoPlayInfo;
        [SerializeField]
        private bool useRivalKillerTrick;
        /// <summary>
        /// Outer key is the field attribute and inner key the note lane; values are filled by
        /// Initialize from GetBaseScore.
        /// </summary>
        private Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>> playerBaseCalcDict;
        private Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>> rivalBaseCalcDict;

        /// <summary>
        /// Public field that MusicAttributeArray also returns, so both refer to the same array.
        /// </summary>
        public FieldAttributeData[] musicAttributeArray;

        public DanceBattleData(WorksSelectData worksData, TeamDeck playerTeamDeck) {
            // MusicID 7 yields "BGM_DANCE_007" here and "dnc_007" on the next line.
            string selectedMusicID = "BGM_DANCE_" + string.Format("{0:D3}", worksData.MusicID);
            string selectedDanceCutscene = "dnc_" +string.Format("{0:D3}", worksData.MusicID);
            string fieldName = worksData.FieldName;
            this.selectedMusicID = selectedMusicID;
            this.musicName = worksData.MusicName;
            this.selectedField = fieldName;
            this.danceCutscene = selectedDanceCutscene;
            this.difficulty = worksData.Difficulty;
            this.musicLevel = worksData.MusicLevel;
            // Probabilities are passed only in auto-play; otherwise the player deck leaves its
            // EvaluateProbability unassigned.
            int[] evaluateProbability =  worksData.IsAutoPlay ? worksData.AutoPlayInfo.EvaluateProbabilities : null;
            this.autoPlayInfo = worksData.AutoPlayInfo;
            this.playerTeamDeck = new DanceBattleTeamDeck(TeamID.Player, playerTeamDeck, worksData.UserCardList, evaluateProbability);
            this.rivalTeamDeck = new DanceBattleTeamDeck(TeamID.Rival, worksData.RivalData);
            this.UseRivalKillerTrick = worksData.RivalData.IsUseKillerTrick;
            // The rival level is always set to Intermediate here, whatever the works data
            // contains.
            this.rivalLevel = RivalLevel.Intermediate;
            this.demoLevelData = worksData.DemoLevel;
            // DemoLevelData reads demoLevelData, so this must follow the assignment above it.
            this.openingDemo = "op_" + string.Format("{0:D3}", DemoLevelData.DemoLevelData.OpeningId);
            // The literal "{0}" stays in the text, so EndingId 1 gives the format string
            // "ed_{0}01" with one placeholder still to fill.
            this.endingDemo = "ed_" + "{0}" + string.Format("{0:D2}", DemoLevelData.DemoLevelData.EndingId);
            this.FieldImageName = worksData.FieldImageName;
            this.IsAutoPlay = worksData.IsAutoPlay;

            // Initialize reads both team decks, so it must run after they are assigned above.
            Initialize();

            InitMusicAttrTable(worksData.MusicAttributeList);
        }

        public string MusicName { get { return musicName; } }
        public string SelectedMusicID { get { return selectedMusicID; } }
        public string DanceCutscene { get { return danceCutscene; } }
        public string NotesSheetName { get { return notesSheetName; } }
        public DemoLevel DemoLevelData {  get { return demoLevelData; } }
        public string OpeningDemo {  get { return openingDemo; } }
        public string EndingDemo { get { return endingDemo; } }
        public string SelectedField { get { return selectedField; } }
        public MusicDifficulty Difficulty { get { return difficulty; } }
        public int MusicLevel { get { return musicLevel; } }
        public DanceBattleTeamDeck PlayerTeamDeck { get { return playerTeamDeck; } }
        public DanceBattleTeamDeck RivalTeamDeck { get { return rivalTeamDeck; } }
        public RivalLevel RivalLevel { get { return rivalLevel; } }
        public AutoPlayInfo AutoPlayInfo { get { return autoPlayInfo; } }
        public string FieldImageName { get; private set; }
        public bool IsAutoPlay { get; private set; }
        public bool UseRivalKillerTrick { get { return this.useRivalKillerTrick;} private set { this.useRivalKillerTrick = value; } }

        #region // Music Attribute

        /// <summary>
        /// Calling it again replaces both tables with freshly computed ones. Every combination of
        /// FieldAttribute and NoteLaneType gets an entry, so lookups by any enum value find a key.
        /// </summary>
        public void Initialize() {
            this.playerBaseCalcDict = new Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>>();
            this.rivalBaseCalcDict = new Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>>();

            var attributes = Enum.GetValues(typeof(FieldAttribute)).Cast<FieldAttribute>();
            var lanes = Enum.GetValues(typeof(NoteLaneType)).Cast<NoteLaneType>();

            foreach (var attribute in attributes) {
                var playerLaneDict = new Dictionary<NoteLaneType, float>();
                var rivalLaneDict = new Dictionary<NoteLaneType, float>();
                foreach (var lane  in lanes ) {
                    // Lanes other than the four handled in GetBaseScore are stored as 0 after an
                    // error is logged.
                    playerLaneDict.Add(lane, PlayerTeamDeck.GetBaseScore(lane, attribute));
                    rivalLaneDict.Add(lane, RivalTeamDeck.GetBaseScore(lane, attribute));
                }
                this.playerBaseCalcDict.Add(attribute, playerLaneDict);
                this.rivalBaseCalcDict.Add(attribute, rivalLaneDict);
            }
        }

        public Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>> PlayerBaseCalcDict { get { return this.playerBaseCalcDict; }}
        public Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>> RivalBaseCalcDict { get { return this.rivalBaseCalcDict; } }
        public FieldAttributeData[] MusicAttributeArray {get { return this.musicAttributeArray; }}
    
        /// <summary>
        /// Creates one entry per element of SelectDancerDataArray, casting each integer
        /// MusicAttribute to FieldAttribute without range checks.
        /// </summary>
        private void InitMusicAttrTable(MusicAttributeList musicAttributeList) {
            musicAttributeArray = new FieldAttributeData[musicAttributeList.SelectDancerDataArray.Length];
            for(int i = 0; i < musicAttributeArray.Length; i++) {
                musicAttributeArray[i] = new FieldAttributeData(
                                            musicAttributeList.SelectDancerDataArray[i].ChangeTime,
                                            (FieldAttribute)(musicAttributeList.SelectDancerDataArray[i].MusicAttribute), musicAttributeList.SelectDancerDataArray[i].FeverProbability);
            }
        }

        #endregion // Music Attribute

        /// <summary>
        /// Any team ID other than Player or Rival returns null.
        /// </summary>
        public DanceBattleTeamDeck GetTeamDeck(TeamID teamID) {
            switch (teamID) {
                case TeamID.Player: return playerTeamDeck;
                case TeamID.Rival: return rivalTeamDeck;
            }
            return null;
        }

        #region // Destructor
        /// <summary>
        /// Empties each inner lane table before the outer one, then drops the references to decks,
        /// the attribute array and demo data.
        /// </summary>
        ~DanceBattleData() {
            playerTeamDeck = null;
            rivalTeamDeck = null;
            #region // Player
            if (playerBaseCalcDict != null) {
                foreach (var key in playerBaseCalcDict.Keys.ToList()) {
                    playerBaseCalcDict[key].Clear();
                    playerBaseCalcDict[key] = null;
                }
                playerBaseCalcDict.Clear();
            }
            playerBaseCalcDict = null;
            #endregion
            #region // Rival
            if(rivalBaseCalcDict != null) {
                foreach(var key in rivalBaseCalcDict.Keys.ToList()) {
                    rivalBaseCalcDict[key].Clear();
                    rivalBaseCalcDict[key] = null;
                }
                rivalBaseCalcDict.Clear();
            }
            rivalBaseCalcDict = null;
            #endregion
            musicAttributeArray = null;
            demoLevelData = null;
        }
        #endregion destructor
    }

    [Serializable]
    public class DanceBattleTeamDeck {
        [SerializeField]
        private DanceBattleActor[] actors;
        [SerializeField]
        private EvaluateProbability evaluateProbability;

        /// <summary>
        /// Side lanes take 75% of the side dancer's stat; inner lanes take 50% of the center
        /// dancer's plus 25% of the adjacent side dancer's.
        /// </summary>
        private const float SideProb = 0.75f;
        private const float CenterProb1 = 0.5f;
        private const float CenterProb2 = 0.25f;

        /// <summary>
        /// Stats and skills come from userCardList at the same slot index as each dancer, so that
        /// array needs at least as many entries as the team.
        /// </summary>
        public DanceBattleTeamDeck(TeamID teamID, TeamDeck team, ValdeNor.Menu.UserCardList userCardList, int[] evaluateProbabilities = null) {
            var dancerCount = team.DancerDataList.Count;
            actors = new DanceBattleActor[dancerCount];
            for (int i = 0; i < dancerCount; i++) {
                var card = team.DancerDataList[i].GetCardData();
                var killerTrickID = team.DancerDataList[i].KillerTrickID;
                actors[i] = new DanceBattleActor(i, card.CardID, (CharacterID)card.CharacterID, team.DancerDataList[i].CostumeID, killerTrickID,
                                                 userCardList.SelectDancerDataArray[i].Active, userCardList.SelectDancerDataArray[i].Stylish, userCardList.SelectDancerDataArray[i].Elegant,
                                                 card.IsTeamIllustChanged, card.Attribute, userCardList.SelectDancerDataArray[i].SkillInfo);
                var characterData = CharacterManager.Instance.GetCharacterData((CharacterID)card.CharacterID);
                var killerTrick = characterData.GetKillerTrick(killerTrickID);
                // Registers each dancer's selected killer trick with KillerTrickMaster, keyed by
                // character, together with the card attribute.
                KillerTrick.KillerTrickMaster.SetPlayerKillerTrick(actors[i].CharacterID, new KillerTrick.DancerKillerTrick(killerTrick, card.Attribute));
            }
            if(evaluateProbabilities != null) {
                evaluateProbability = new EvaluateProbability();
                evaluateProbability.Set(evaluateProbabilities);
            }
        }

        /// <summary>
        /// Rival actors get killer-trick ID 0 and no illustration change, and this constructor
        /// always creates an EvaluateProbability.
        /// </summary>
        public DanceBattleTeamDeck(TeamID teamID, ValdeNor.Menu.RivalTeamData team) {
            var dancerCount = team.DancerData.Length;
            actors = new DanceBattleActor[dancerCount];
            for (int i = 0; i < dancerCount; i++) {
                var dancer = team.DancerData[i];
                actors[i] = new DanceBattleActor(i, dancer.CardId, (CharacterID)dancer.CharacterId, dancer.CostumeId, 0, 
                                                 dancer.Active, dancer.Stylish, dancer.Elegant, false,
                                                 (CardAttribute)dancer.CardAttribute, dancer.Skill);
            }
            if (team.IsUseKillerTrick) {
                // The killer-trick attribute comes from the first dancer whose character matches
                // the generator ID; First throws when none matches.
                var attribute = (CardAttribute)team.DancerData.Where(dancer => dancer.CharacterId == team.KillerTrickData.GeneratorId).First().CardAttribute;
                KillerTrick.KillerTrickMaster.SetRivalKillerTrick(team.KillerTrickData, attribute);
            }
            evaluateProbability = new EvaluateProbability();
            evaluateProbability.Set(team.EvaluateProbabilities);
        }
        public DanceBattleActor[] Actors { get { return actors; } }
        public EvaluateProbability EvaluateProbability { get { return evaluateProbability; } }

        /// <summary>
        /// Takes the IDs from each actor's card data rather than from the actor's own CharacterID
        /// field.
        /// </summary>
        public CharacterID[] GetActorIDs() {
            return actors.Select(actor => actor.CardData.CharacterID).Cast<CharacterID>().ToArray();
        }

        /// <summary>
        /// Slot 0 is treated as the center dancer.
        /// </summary>
        public CharacterID GetCenterID() {
            return actors[0].CharacterID;
        }

        /// <summary>
        /// Searches by stored Index rather than array position and falls back to CharacterID.Sora
        /// when no actor matches.
        /// </summary>
        public CharacterID GetCharacterID(int index) {
            var cid = CharacterID.Sora;
            for (int i = 0; i < actors.Length; i++) {
                if (actors[i].Index == index) {
                    cid = actors[i].CharacterID;
                    break;
                }
            }
            return cid;
        }

        /// <summary>
        /// Returns the first matching actor's index, or 0 when none matches, which cannot be told
        /// apart from slot 0.
        /// </summary>
        public int GetCharacterIndex(CharacterID characterID) {
            var index = 0;
            for(int i = 0; i < actors.Length; i++) {
                if(actors[i].CharacterID == characterID) {
                    index = actors[i].Index;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns -1 when the character is not in the team.
        /// </summary>
        public int GetCostumeID(CharacterID characterID) {
            var index = -1;
            for (int i = 0; i < actors.Length; i++) {
                if (actors[i].CharacterID == characterID) {
                    index = actors[i].CostumeID;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns -1 when absent; rival actors are stored with 0.
        /// </summary>
        public int GetKillerTrickID(CharacterID characterID) {
            var index = -1;
            for (int i = 0; i < actors.Length; i++) {
                if (actors[i].CharacterID == characterID) {
                    index = actors[i].KillerTrickID;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Actor slots come from the Position enum's hash codes. With Active stats of 200 at center
        /// and 100 at left, Left scores 0.75 × 100 = 75 and LeftCenter scores 0.5 × 200 + 0.25 ×
        /// 100 = 125.
        /// </summary>
        public float GetBaseScore(NoteLaneType laneType, FieldAttribute attribute) {
            float baseScore = 0;
            switch (laneType) {
                case NoteLaneType.Left:
                    baseScore = SideProb * (float)(actors[Position.Left.GetHashCode()].CardData.GetCurrentParams(attribute));
                    break;
                case NoteLaneType.LeftCenter:
                    baseScore += CenterProb1 * (float)(actors[Position.Center.GetHashCode()].CardData.GetCurrentParams(attribute));
                    baseScore += CenterProb2 * (float)(actors[Position.Left.GetHashCode()].CardData.GetCurrentParams(attribute));
                    break;
                case NoteLaneType.RightCenter:
                    baseScore += CenterProb1 * (float)(actors[Position.Center.GetHashCode()].CardData.GetCurrentParams(attribute));
                    baseScore += CenterProb2 * (float)(actors[Position.Right.GetHashCode()].CardData.GetCurrentParams(attribute));
                    break;
                case NoteLaneType.Right:
                    baseScore = SideProb * (float)(actors[Position.Right.GetHashCode()].CardData.GetCurrentParams(attribute));
                    break;
                // Unlisted lanes score 0 after logging an error.
                default:
                    Debug.LogError("Invalid value.");
                    break;
            }
            return baseScore;
        }
        #region // Destructor
        /// <summary>
        /// Clears each actor slot and drops the probability reference; it reads actors.Length, so
        /// it expects actors to be set.
        /// </summary>
        ~DanceBattleTeamDeck() {
            for (int l = actors.Length, i = 0; i < l; i++) { actors[i] = null; }
            evaluateProbability = null;
        }
        #endregion
    }

    [Serializable]
    public class DanceBattleActor {
        [SerializeField]
        private int index;
        [SerializeField]
        private CharacterID characterID;
        [SerializeField]
        private int costumeID;
        [SerializeField]
        private DanceBattleCard cardData;
        [SerializeField]
        private UseSkillData skillData;
        /// <summary>
        /// The -1 default is replaced by whatever the constructor receives.
        /// </summary>
        [SerializeField]
        private int killerTrickID = -1;

        public DanceBattleActor(int index, int cardID, CharacterID characterID, int costumeID, int killerTrickID,
                                int active, int stylish, int elegant, bool illustChanged, CardAttribute attribute, UseSkillData skillData) {
            this.index = index;
            this.characterID = characterID;
            this.costumeID = costumeID;
            this.cardData = new DanceBattleCard(cardID, characterID, active, stylish, elegant, illustChanged, attribute);
            this.killerTrickID = killerTrickID;
            this.skillData = skillData;
        }
        public int Index { get { return index; } }
        public CharacterID CharacterID { get { return characterID; } }
        public int CostumeID { get { return costumeID; } }
        public DanceBattleCard CardData { get { return cardData; } }
        public int KillerTrickID { get { return killerTrickID; } }
        public UseSkillData SkillData {  get { return skillData; } }
        #region // Destructor
        ~DanceBattleActor() {
            skillData = null;
        }
        #endregion
    }

    [Serializable]
    public struct DanceBattleCard {
        [SerializeField]
        private int cardID;
        [SerializeField]
        private CharacterID characterID;
        [SerializeField]
        private int active;
        [SerializeField]
        private int stylish;
        [SerializeField]
        private int elegant;
        [SerializeField]
        private bool illustChanged;
        [SerializeField]
        private CardAttribute attribute;
        public DanceBattleCard(int cardID, CharacterID characterID, int active, int stylish, int elegant, bool illustChanged, CardAttribute attribute) {
            this.cardID = cardID;
            this.characterID = characterID;
            this.active = active;
            this.stylish = stylish;
            this.elegant = elegant;
            this.illustChanged = illustChanged;
            this.attribute = attribute;
        }
        public int CardID { get { return cardID; } }
        public CharacterID CharacterID { get { return characterID; } }
        public bool IsIllustChanged { get { return illustChanged; } }
        public CardAttribute Attribute { get { return attribute; } }
        /// <summary>
        /// Maps the field attribute to the matching stat; unlisted attributes fall back to the
        /// Active stat.
        /// </summary>
        public int GetCurrentParams(FieldAttribute attribute) {
            int param = 0;
            switch (attribute) {
                case FieldAttribute.Active: param = active; break;
                case FieldAttribute.Stylish: param = stylish; break;
                case FieldAttribute.Elegant: param = elegant; break;
                // Fever uses the sum of all three stats, so 100, 80 and 60 give 240.
                case FieldAttribute.Fever: param = active + stylish + elegant; break;
                default: param = active; break;
            }
            return param;
        }
    }

    [Serializable]
    public struct FieldAttributeData {
        [SerializeField]
        private float changeTime;
        [SerializeField]
        private FieldAttribute fieldAttribute;
        [SerializeField]
        private int feverProbability;


        public FieldAttributeData(float changeTime, FieldAttribute fieldAttribute, int feverProbability) {
            this.changeTime = changeTime;
            this.fieldAttribute = fieldAttribute;
            this.feverProbability = feverProbability;
        }

        public float ChangeTime { get { return changeTime; } }
        /// <summary>
        /// Being a struct field, setting this through an array element changes the stored entry,
        /// but setting it on a copy does not.
        /// </summary>
        public FieldAttribute FieldAttribute { get { return fieldAttribute; } set { fieldAttribute = value; } }
        public int FeverProbability { get { return feverProbability; } }
    }

}
