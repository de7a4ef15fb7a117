/*
 * Shows and animates soul-link progress for a team in which each dancer has two teammates. Each
 * SoulLinkSetting holds one character's links to its teammates as SoulLinkTargetCharacter entries,
 * each drawn as a fill gauge and a level text. SoulLinkTriangle owns the settings and the pair
 * total texts. It fills the settings from CharacterManager or from a result list, then sums each
 * pair's two directional levels into one total. A per-frame gauge animation runs until its
 * IsExpAnimEnd flag is set, either on reaching the final values or by a skip, and its completion
 * handler then writes those values and refreshes the pair total.
 */
using VELBEVEX.Network.Common;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Character;
using ValdeNor.Team;

namespace ValdeNor.SoulLink
{
    public class SoulLinkTargetCharacter
    {
        public SoulLinkTargetCharacter(int currentExp, int maxExp, int targetID, int level)
        {
            TargetID = targetID;
            CurrentExp = currentExp;
            MaxExp = maxExp;
            Level = level;
        }

        public int TargetID { get; private set; }
        public int CurrentExp { get; private set; }
        public int MaxExp { get; private set; }
        /// <summary>
        /// Level and IsExpAnimEnd are publicly settable so the animation can raise the level step
        /// by step and flag its end.
        /// </summary>
        public int Level { get; set; }
        public bool IsExpAnimEnd { get; set; }

        public void UpdateExp(int level, int currentExp, int maxExp)
        {
            Level = level;
            CurrentExp = currentExp;
            MaxExp = maxExp;
        }
    }

    public class SoulLinkSetting : MonoBehaviour
    {
        [SerializeField] Image charaIcon;
        [SerializeField] Image[] targetFillImages;
        [SerializeField] Text[] targetLevelText;

        public int CharaID { get; private set; }
        public int CharaLevel { get; private set; }

        public SoulLinkTargetCharacter[] TargetsSoulLink { get; private set; }

        public void SetCharacterSoulLink(int charaID, SoulLinkTargetCharacter[] targetsSoulLink)
        {
            CharaID = charaID;
            TargetsSoulLink = targetsSoulLink;
            // The scene held a gauge and a level text a target; where none were set they are made here, as children.
            if (targetFillImages.Length == 0)
            {
                targetFillImages = new Image[targetsSoulLink.Length];
                targetLevelText = new Text[targetsSoulLink.Length];
                for (int i = 0; i < targetsSoulLink.Length; i++)
                {
                    targetFillImages[i] = new GameObject("targetFillImage" + i).AddComponent<Image>();
                    targetFillImages[i].transform.SetParent(transform, false);
                    targetLevelText[i] = new GameObject("targetLevelText" + i).AddComponent<Text>();
                    targetLevelText[i].transform.SetParent(transform, false);
                }
            }
            CharacterManager.Instance.LoadCharaIcon(charaID, charaIcon);
            // The loop runs over the gauges, so targetsSoulLink needs at least one entry per
            // gauge.
            for (int i = 0; i < targetFillImages.Length; i++)
            {
                // Each gauge shows CurrentExp / MaxExp, and a MaxExp of 0 is drawn full; for
                // example, 30 of 120 gives 0.25.
                targetFillImages[i].fillAmount = TargetsSoulLink[i].MaxExp == 0 ? 1f : (float)TargetsSoulLink[i].CurrentExp / (float)TargetsSoulLink[i].MaxExp;
                targetLevelText[i].text = TargetsSoulLink[i].Level.ToString();
            }
        }

        public void OnSoulLinkAnim(int targetID, int beforeLevel, int afterLevel, int beforeExp, int afterExp, Menu.SoulLinkTable[] table, Action<int, int> totalLevelSetAction = null)
        {
            // levelupCount counts the levels gained so far and also indexes table, so table needs
            // an entry for each level from beforeLevel up to afterLevel. current is the experience
            // shown in the gauge for the level being filled.
            int levelupCount = 0;
            float current = beforeExp;
            int target = GetTargetIndex(targetID);
            this.TargetsSoulLink[target].IsExpAnimEnd = false;

            // A first table entry needing 0 experience shows the gauge full at the final level
            // with no animation, and no callback runs.
            if (table[0].NeedExp == 0)
            {
                targetFillImages[target].fillAmount = 1;
                targetLevelText[target].text = afterLevel.ToString();
                this.TargetsSoulLink[target].IsExpAnimEnd = true;
                return;
            }

            // The subscription runs once per frame until IsExpAnimEnd becomes true, whether this
            // loop or SkipSoulLinkEXPAnim sets it. The completion handler then snaps to the final
            // values.
            this.UpdateAsObservable()
                .TakeWhile(_ => !this.TargetsSoulLink[target].IsExpAnimEnd)
                .Subscribe(_ =>
                {
                    // Ending needs both the final level reached and the experience at or above
                    // afterExp.
                    if (beforeLevel + levelupCount >= afterLevel && current >= afterExp)
                    {
                        this.TargetsSoulLink[target].IsExpAnimEnd = true;
                        return;
                    }
                    // The gauge fills at one full level per second of unscaled time, so changing
                    // timeScale does not slow it. With NeedExp 200, a 0.5 s frame adds 100.
                    current += Time.unscaledDeltaTime * table[levelupCount].NeedExp;
                    targetFillImages[target].fillAmount = current / table[levelupCount].NeedExp;
                    // A level-up happens only while levels remain. On the last level the gauge
                    // keeps filling until afterExp is reached, and any overshoot past a level's
                    // need is dropped when current resets to 0.
                    if (current >= table[levelupCount].NeedExp && beforeLevel + levelupCount < afterLevel)
                    {
                        levelupCount++;
                        targetFillImages[target].fillAmount = current = 0;
                        targetLevelText[target].text = (beforeLevel + levelupCount).ToString();
                        CharaLevel = beforeLevel + levelupCount;
                        this.TargetsSoulLink[target].Level = beforeLevel + levelupCount;
                        CRI.Adx2.SoundManager.PlaySe("SE_SYS_TELOP_RANK_UP");
                        // The callback receives this character and the target so the owner can
                        // refresh that pair's total after each level-up.
                        if (totalLevelSetAction != null)
                        {
                            totalLevelSetAction(CharaID, targetID);
                        }
                    }
                }, () =>
                {
                    // On completion, including after a skip, the gauge and text jump to afterLevel
                    // and afterExp over the last table entry's need, and the target entry is
                    // updated to match.
                    targetFillImages[target].fillAmount = table[table.Length - 1].NeedExp == 0 ? 1f : (float)afterExp / (float)table[table.Length - 1].NeedExp;
                    targetLevelText[target].text = afterLevel.ToString();
                    this.TargetsSoulLink[target].UpdateExp(afterLevel, afterExp, table[table.Length - 1].NeedExp);
                    if (totalLevelSetAction != null)
                    {
                        totalLevelSetAction(CharaID, targetID);
                    }
                }).AddTo(this);
        }

        /// <summary>
        /// Linear search by target ID; an unknown ID falls back to index 0.
        /// </summary>
        public int GetTargetIndex(int targetID)
        {
            for (int i = 0; i < TargetsSoulLink.Length; i++)
            {
                if (targetID == TargetsSoulLink[i].TargetID)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// True only when every target's flag is set; with no targets it returns true.
        /// </summary>
        public bool IsSoulLinkEXPAnimEnd()
        {
            for (int i = 0; i < TargetsSoulLink.Length; i++)
            {
                if (!TargetsSoulLink[i].IsExpAnimEnd)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Setting every flag makes each running animation complete on its next frame, where its
        /// completion handler writes the final values.
        /// </summary>
        public void SkipSoulLinkEXPAnim()
        {
            for (int i = 0; i < TargetsSoulLink.Length; i++)
            {
                TargetsSoulLink[i].IsExpAnimEnd = true;
            }
        }

        void OnDestroy()
        {
            TargetsSoulLink = null;
        }
    }

    public class SoulLinkTriangle : MonoBehaviour
    {
        [SerializeField] SoulLinkSetting[] soulLinkSettings;
        [SerializeField] Text[] totalLevelTexts;

        /// <summary>
        /// For each setting i, dancer i's links to the other dancers are read from CharacterManager
        /// into a two-entry array, so more than two other distinct characters would run past its
        /// end.
        /// </summary>
        public void SetCurrentTeamSoulLink()
        {
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                List<DancerData> dancerList = TeamManager.Instance.CurrentTeam.DancerDataList;
                CommonEnums.CharacterID charaID = dancerList[i].GetCharacterID();
                SoulLinkTargetCharacter[] targetsSoulLink = new SoulLinkTargetCharacter[2];
                int index = 0;
                for (int j = 0; j < dancerList.Count; j++)
                {
                    CommonEnums.CharacterID targetCharaID = dancerList[j].GetCharacterID();
                    // Dancers with the setting's own character ID are skipped, so only teammates
                    // fill the array, in team order.
                    if (targetCharaID != charaID)
                    {
                        SoulLinkData soulLinkData = CharacterManager.Instance.GetSoulLink(charaID, targetCharaID);
                        targetsSoulLink[index] = new SoulLinkTargetCharacter(soulLinkData.CurrentExp, soulLinkData.NeedExp, (int)soulLinkData.CharacterID, soulLinkData.Level);
                        index++;
                    }
                }
                soulLinkSettings[i].SetCharacterSoulLink((int)charaID, targetsSoulLink);
            }
            SetTotalLevelAll();
        }

        /// <summary>
        /// Result data is matched to settings by character ID. Each target starts from its
        /// before-level and before-experience, with the first table entry's need as the gauge
        /// maximum, so the animation later begins where the gauge was drawn.
        /// </summary>
        public void SetSoulLink(Menu.ResultSoulLinkList[] dataList)
        {
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                List<DancerData> dancerList = TeamManager.Instance.CurrentTeam.DancerDataList;
                int charaID = (int)dancerList[i].GetCharacterID();
                SoulLinkTargetCharacter[] targetsSoulLink = new SoulLinkTargetCharacter[2];

                for (int j = 0; j < dataList.Length; j++)
                {
                    if (dataList[j].CharacterID == charaID)
                    {
                        foreach (var data in dataList[j].TargetSoulLinkList)
                        {
                            // The slot is the teammate's position among the other dancers in team
                            // order, the same order SetCurrentTeamSoulLink uses.
                            int index = GetTargetIndex(charaID, data.TargetID);

                            targetsSoulLink[index] = new SoulLinkTargetCharacter(data.BeforeSoulLinkExp, data.SoulLinkTable[0].NeedExp, data.TargetID, data.BeforeSoulLinkLevel);
                        }
                        soulLinkSettings[i].SetCharacterSoulLink(charaID, targetsSoulLink);
                        break;
                    }
                }
            }
            SetTotalLevelAll();
        }

        /// <summary>
        /// Collects the IDs of the dancers other than myID in team order, then returns the target's
        /// position in that list, or 0 when it is absent.
        /// </summary>
        int GetTargetIndex(int myID, int targetID)
        {
            int[] charaIDs = new int[2];
            int index = 0;
            List<DancerData> dancerList = TeamManager.Instance.CurrentTeam.DancerDataList;
            for (int i = 0; i < dancerList.Count; i++)
            {
                if ((int)dancerList[i].GetCharacterID() != myID)
                {
                    charaIDs[index] = (int)dancerList[i].GetCharacterID();
                    index++;
                }
            }

            for (int i = 0; i < charaIDs.Length; i++)
            {
                if (targetID == charaIDs[i])
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Settings are paired in a ring: i with i+1, and the last with the first. Each total adds
        /// the level i holds toward its neighbour and the level the neighbour holds toward i; for
        /// example, levels 3 and 5 show 8.
        /// </summary>
        void SetTotalLevelAll()
        {
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                int totalLevel = 0;
                int next = (i + 1) % soulLinkSettings.Length;
                int myID = soulLinkSettings[i].CharaID;
                int targetID = soulLinkSettings[next].CharaID;
                totalLevel += soulLinkSettings[i].TargetsSoulLink[soulLinkSettings[i].GetTargetIndex(targetID)].Level;
                totalLevel += soulLinkSettings[next].TargetsSoulLink[soulLinkSettings[next].GetTargetIndex(myID)].Level;
                totalLevelTexts[i].text = totalLevel.ToString();
            }
        }

        /// <summary>
        /// Finds the two settings whose characters form the pair and sums each one's level toward
        /// the other; GetTotalLevelIndex picks the text slot.
        /// </summary>
        public void SetTotalLevel(int charaID_1, int charaID_2)
        {
            int total = 0;
            int[] settingIndex = new int[2];
            int index = 0;
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                if (soulLinkSettings[i].CharaID == charaID_1 || soulLinkSettings[i].CharaID == charaID_2)
                {
                    int targetID = soulLinkSettings[i].CharaID == charaID_1 ? charaID_2 : charaID_1;
                    total += soulLinkSettings[i].TargetsSoulLink[soulLinkSettings[i].GetTargetIndex(targetID)].Level;
                    settingIndex[index] = i;
                    index++;
                }
            }
            int totalIndex = GetTotalLevelIndex(settingIndex[0], settingIndex[1]);
            totalLevelTexts[totalIndex].text = total.ToString();
        }

        /// <summary>
        /// Maps a pair of setting indices to the ring slot used by SetTotalLevelAll: {0,1} goes to
        /// 0, {1,2} to 1, and any other pair, such as {0,2}, to 2.
        /// </summary>
        int GetTotalLevelIndex(int index_1, int index_2)
        {
            if ((index_1 == 0 || index_2 == 0) && (index_1 == 1 || index_2 == 1))
            {
                return 0;
            }
            else if ((index_1 == 1 || index_2 == 1) && (index_1 == 2 || index_2 == 2))
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Starts one gauge animation per target entry of each matched setting, passing
        /// SetTotalLevel so pair totals update as levels rise and at completion.
        /// </summary>
        public void OnSoulLinkAnim(Menu.ResultSoulLinkList[] dataList)
        {
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                for (int j = 0; j < dataList.Length; j++)
                {
                    if (dataList[j].CharacterID == soulLinkSettings[i].CharaID)
                    {
                        foreach (var data in dataList[j].TargetSoulLinkList)
                        {
                            soulLinkSettings[i].OnSoulLinkAnim(data.TargetID, data.BeforeSoulLinkLevel, data.AfterSoulLinkLevel, data.BeforeSoulLinkExp, data.AfterSoulLinkExp, data.SoulLinkTable, SetTotalLevel);
                        }
                        break;
                    }
                }
            }
        }

        public bool IsSoulLinkEXPAnimEnd()
        {
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                if (!soulLinkSettings[i].IsSoulLinkEXPAnimEnd())
                {
                    return false;
                }
            }
            return true;
        }

        public void SkipSoulLinkEXPAnim()
        {
            for (int i = 0; i < soulLinkSettings.Length; i++)
            {
                soulLinkSettings[i].SkipSoulLinkEXPAnim();
            }
        }
    }
}
