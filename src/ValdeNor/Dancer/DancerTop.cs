/*
 * Menu scene that lists dancer teams in a circular scroll, with one carousel dot per official team
 * and the selected dot highlighted. Init starts the scroll at the team stored in save data. It
 * plays the animation of the item in view and hooks the scroll's completion. From then on, each
 * finished scroll updates the dot colors, saves the team, and swaps which item animates. Tapping a
 * character in any item opens the dancer details child scene for that character.
 */
using System;
using CommonEnums;
using VELBEVEX.Network;
using ValdeNor.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    public class DancerTop : Menu.MenuChildScene
    {
        [Header("選択されたカルーセルの色")]
        [SerializeField]
        private Color carouselSelectColor = Color.red;
        [Header("デフォルトでのカルーセルの色")]
        [SerializeField]
        private Color carouselDefaultColor = Color.white;

        [SerializeField]
        private CircularScroll scrollTeam = null;
        [SerializeField]
        private Transform carouselTrans = null;
        [SerializeField]
        private GameObject carousel = null;

        /// <summary> 今選択中のチーム </summary>
        private TeamID currentTeamID = TeamID.MerryPanic;

        /// <summary> カルーセルの配列 </summary>
        private Image[] carousels;

        /// <summary> ステータスのチームID </summary>
        private TeamID[] teamIDs;
        private DancerListMemberSetting dancerListMember;
        
        /// <summary>
        /// dancerTopを初期化
        /// </summary>
        /// <param name="initEndEvent">初期化完了時のイベント</param>
        public override void Init(Action initEndEvent = null)
        {
            title = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Dancer.SceneTitle);

            var saveData = SaveData.TeamSaveData.Load();

            teamIDs = CommonEnums.CommonEnums.TeamIDs;
            // The saved team ID is 1-based and the scroll index is 0-based, so a saved ID of 3
            // starts the scroll at index 2.
            scrollTeam.Initialize(SingletonMonoBehaviour<Character.CharacterManager>.Instance.GetOfficialTeamCount(),
                 SetItem, saveData.SelectDanserTopTeamID - 1);
            CreateCarousels(SingletonMonoBehaviour<Character.CharacterManager>.Instance.GetOfficialTeamCount());
            SetCurrentTeamID((TeamID)saveData.SelectDanserTopTeamID);
            
            // Only the item the scroll starts on plays its animation at first. dancerListMember
            // remembers it so the next scroll can stop it.
            var member = scrollTeam.TargetItem.GetComponent<DancerListMemberSetting>();
            member.PlayAnim();
            dancerListMember = member;

            // After each scroll, the selected team is saved so that the next Init returns to it.
            // The animation is swapped only when the target item actually changed.
            scrollTeam.OnCompleteSequence = (items) =>
            {
                var currentItem = scrollTeam.TargetItem.GetComponent<DancerListMemberSetting>();
                SetCurrentTeamID(currentItem.TeamID);
                
                var currentSaveData = SaveData.TeamSaveData.Load();
                currentSaveData.SelectDanserTopTeamID = (int)currentTeamID;
                currentSaveData.Save();

                if (dancerListMember != currentItem)
                {
                    currentItem.PlayAnim();
                    dancerListMember.StopAnim();
                    dancerListMember = currentItem;
                }
            };
            
            base.Init(initEndEvent);
        }

        /// <summary>
        /// 各チームアイテムの初期化処理
        /// </summary>
        /// <param name="trans">キャラクターのRectTransform</param>
        /// <param name="index">チーム番号</param>
        private void SetItem(Transform trans, int index)
        {
            var member = trans.GetComponent<DancerListMemberSetting>();
            var memberName = new string[Team.TeamManager.MemberNum];
            var ids = new CharacterID[Team.TeamManager.MemberNum];
            // This replaces the array made on the line above with the team's own ID array. The
            // name loop still counts to MemberNum, so the team's array needs at least MemberNum
            // entries. Scroll index 0 maps to team ID 1.
            ids = CommonEnums.CommonEnums.GetTeamCharacterIDs((TeamID)index + 1);
            
            for (int j = 0; j < memberName.Length; j++)
            {
                memberName[j] = CommonEnums.CommonEnums.GetCharacterFullName(ids[j]);
            }
            
            member.SetDancerList(teamIDs[index],  ids, memberName, TapCharacter);
        }

        /// <summary>
        /// カルーセル生成
        /// </summary>
        /// <param name="num">カルーセル数</param>
       private void CreateCarousels(int num)
        {
            // Each dot is a clone of the carousel template and is activated here, so the template
            // itself can stay inactive.
            carousels = new Image[num];
            for (int i = 0; i < num; i++)
            {
                var create = Instantiate(carousel, carouselTrans);
                create.SetActive(true);
                carousels[i] = create.GetComponent<Image>();
            }
        }

        /// <summary>
        /// 選択したカルーセルの色を変換
        /// </summary>
        /// <param name="ID">変化させたいチーム</param>
        private void SetCurrentTeamID(TeamID ID)
        {
            currentTeamID = ID;
            for (int i = 0; i < carousels.Length; i++)
            {
                // Dot i stands for team ID i+1. With team 2 selected, only dot 1 gets the select
                // color.
                carousels[i].color = i == (int)currentTeamID - 1 ? carouselSelectColor : carouselDefaultColor;
            }
        }

        /// <summary>
        /// キャラクターをタップしたときの処理
        /// </summary>
        /// <param name="charaID">タップしたキャラクターのID</param>
        private void TapCharacter(CharacterID charaID)
        {
            // The details scene receives the tapped character's ID through its scene data.
            var sceneData = new Menu.DancerDetailsSceneData(charaID, SceneManage.Scene.Scenes.DancerDetails, null);
            ChangeChildScene(SceneManage.Scene.Scenes.DancerDetails, sceneData);
        }
    }
}
