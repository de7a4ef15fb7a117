/*
 * Builds a static table of which character speaks honorifically to which, read from a text
 * resource and filled on demand. Honorific builds the table on its first call if no one has built
 * it yet. After that, every lookup reads the same shared dictionary, keyed by speaker and holding
 * a set of targets. The relation is one-way: a line "3,5" makes 3 honorific toward 5 but says
 * nothing about 5 toward 3.
 */
using System.Collections.Generic;
using CommonEnums;
using UnityEngine;

namespace ValdeNor.Common
{
    /// <summary>
    /// キャラクター同士の敬語関係(話し手が相手に敬語を使うか)のリスト
    /// </summary>
    public static class HonorificRelativeList
    {
        /// <summary>
        /// 敬語関係のデータ。1行に「話し手のキャラクターID,相手のキャラクターID」
        /// </summary>
        private const string honorificRelativeDataPath = "DanceBattle/HonorificRelativeList";

        /// <summary>話し手ごとの敬語を使う相手</summary>
        private static Dictionary<CharacterID, HashSet<CharacterID>> honorificDict = null;

        /// <summary>データを作成済みかどうか</summary>
        public static bool IsCreated
        {
            get { return honorificDict != null; }
        }

        /// <summary>
        /// 敬語関係のデータを作成する
        /// </summary>
        public static void CreateHonorificRelativeData()
        {
            var dict = new Dictionary<CharacterID, HashSet<CharacterID>>();

            // Without the data file nobody speaks honorifically, and the list still counts as
            // created so waiting callers go on.
            var textAsset = Resources.Load<TextAsset>(honorificRelativeDataPath);
            if (textAsset != null && !string.IsNullOrEmpty(textAsset.text))
            {
                // Splitting on '\n' leaves a '\r' on lines with Windows line endings; the Trim
                // below removes it, and blank lines are skipped by the length check.
                foreach (var line in textAsset.text.Split('\n'))
                {
                    // Only the first two columns are read, so "3,5,9" records 3 toward 5.
                    // int.TryParse also accepts spaces around a number, so "3, 5" parses too.
                    var splits = line.Trim().Split(',');
                    int speaker, target;
                    if (splits.Length < 2 || !int.TryParse(splits[0], out speaker) || !int.TryParse(splits[1], out target))
                    {
                        continue;
                    }

                    HashSet<CharacterID> targets;
                    // Any int casts to CharacterID, even one with no named member, so unknown ids
                    // are stored as they are.
                    if (!dict.TryGetValue((CharacterID)speaker, out targets))
                    {
                        targets = new HashSet<CharacterID>();
                        dict.Add((CharacterID)speaker, targets);
                    }
                    // The HashSet ignores duplicate lines, so the same pair listed twice counts
                    // once.
                    targets.Add((CharacterID)target);
                }
            }

            // The table is published only when complete, so IsCreated stays false while it is
            // being filled. Calling this again rereads the file and replaces the whole table.
            honorificDict = dict;
        }

        /// <summary>
        /// 話し手が相手に敬語を使うかどうか
        /// </summary>
        /// <param name="speaker">話し手</param>
        /// <param name="target">相手</param>
        public static bool Honorific(CharacterID speaker, CharacterID target)
        {
            if (!IsCreated)
            {
                CreateHonorificRelativeData();
            }

            HashSet<CharacterID> targets;
            // A speaker with no entry returns false rather than throwing.
            return honorificDict.TryGetValue(speaker, out targets) && targets.Contains(target);
        }
    }
}
