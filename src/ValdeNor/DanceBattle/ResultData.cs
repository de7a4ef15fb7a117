/*
 * Carries the outcome of a finished dance battle from the battle scene to the result screen: the
 * song, its master ID, difficulty, rival level, score, the killer tricks used and their names, the
 * field image and each character's costume ID. The previous-scene information is held by the base
 * SceneData. All values are fixed in the constructor and read back through getters, except
 * characterCostumeIDDict, which is a public field. DanceBattleResult reads this object from
 * MenuController.SceneData to build its server request and, later, the short-story transition.
 */
using ValdeNor.DanceBattle.Score;
using ValdeNor.Menu;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    /// <summary> リザルトにシーン遷移する際に渡すデータ </summary>
    public class ResultData : SceneManage.Scene.SceneData
    {
        /// <summary> リザルトにシーン遷移する際に渡すデータ </summary>
        public ResultData(string musicName, int musicMasterID, MusicDifficulty musicDifficulty,
            RivalLevel rivalLevel, ScoreData scoreData, UseKillerTrickArray useKillerTrickArray,
            string fieldImageName, Dictionary<int, int> characterCostumeIDDict,string[] useKillerTrickNames,
            SceneManage.Scene.Scenes prevScene, SceneManage.Scene.Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes)
        {
            this.MusicName = musicName;

            this.MusicMasterID = musicMasterID;

            this.MusicDifficulty = musicDifficulty;

            this.RivalLevel = rivalLevel;

            // ScoreData and UseKillerTrickArray live in private fields rather than auto-properties
            // so that the finalizer can set those fields to null.
            this.scoreData = scoreData;

            this.useKillerTrickArray = useKillerTrickArray;

            this.FieldImageName = fieldImageName;

            // The caller's dictionary reference is stored as it is, not a new dictionary. Changes
            // the caller makes afterwards are visible here, and the Clear in the finalizer empties
            // the caller's dictionary too.
            this.characterCostumeIDDict = characterCostumeIDDict;

            this.UseKillerTrickNames = useKillerTrickNames;
        }

        //曲名
        public string MusicName { get; private set; }

        //曲マスターID
        public int MusicMasterID { get; private set; }

        /// <summary> 楽曲難易度 </summary>
        public MusicDifficulty MusicDifficulty { get; private set; }

        /// <summary> ライバル級 </summary>
        public RivalLevel RivalLevel { get; private set; }

        /// <summary> スコアデータ </summary>
        public ScoreData ScoreData { get { return scoreData; } }

        /// <summary>
        /// DanceBattleResult serializes this value to JSON for the server request. When it is null,
        /// an empty array is sent instead.
        /// </summary>
        public UseKillerTrickArray UseKillerTrickArray { get { return useKillerTrickArray; } }

        /// <summary> フィールドの名前 </summary>
        public string FieldImageName { get; private set; }

        /// <summary> 使用したキラートリックの名前 </summary>
        public string[] UseKillerTrickNames { get; private set; }

        /// <summary>キャラID別のコスチューム共IDを格納</summary>
        public Dictionary<int, int> characterCostumeIDDict;

        private ScoreData scoreData;

        private UseKillerTrickArray useKillerTrickArray;

        /// <summary>
        /// 破棄
        /// </summary>
        ~ResultData()
        {
            scoreData = null;
            useKillerTrickArray = null;
            // The dictionary is keyed by character ID. DanceBattleResult indexes it with the short
            // story's character ID to pick the costume for the story scene.
            characterCostumeIDDict.Clear();
            characterCostumeIDDict = null;
        }
    }
}
