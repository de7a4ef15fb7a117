/*
 * Walks the dancer menus on server-backed runs opened at a given scene by TeamTests.Open. The
 * tests cover: DancerTop to details; the details tabs for killer tricks and voices; the dressing
 * room's wear and skill-tree jump; two wear clicks racing; and soul-link presents with their
 * level, reward and refusal. Text reads the UI Text found at a hierarchy path, and run.Do clicks
 * by path.
 */
using System.Linq;
using Player;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using VELBEVEX.Network;
using Xunit;

namespace Game.Tests
{
    public class DancerTests
    {
        private static string Text(string path) => Host.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        [Fact]
        public void DancerTopListsTheTeamsDancersAndOpensOne()
        {
            using (var run = TeamTests.Open(Scenes.DancerTop))
            {
                // itemBase1/team2 picks the team row holding this dancer, and characterName0 is
                // its first dancer.
                Assert.Equal("Noel Gekkoin", Text("DancerTop/scrollTeam/itemBase1/team2/characterName0"));
                run.Do("click DancerTop/scrollTeam/itemBase1/team2/characterNameButton0");
                Assert.Equal("Noel Gekkoin", Text("DancerDetails/profileUI/characterName"));
            }
        }

        [Fact]
        public void DancerDetailsListsKillerTricksAndVoicesAndLinksToSoulLink()
        {
            using (var run = TeamTests.Open(Scenes.DancerDetails, new ValdeNor.Menu.DancerDetailsSceneData(CommonEnums.CharacterID.Sora, Scenes.DancerTop)))
            {
                // Sora opens on details directly, with DancerTop given as the scene to return to.
                Assert.Equal("Merry Panic", Text("DancerDetails/profileUI/teamName"));
                run.Do("click DancerDetails/killerTrickToggle");
                Assert.Equal("Sky Jump", Text("DancerDetails/killerTrickListUI/contentParent/killerTrickContent(Clone)/killerTrickName"));
                run.Do("click DancerDetails/voiceToggle");
                // Host.Texts gives "path: text" strings, so the part after the last space is the
                // title. For example, "...contentObj(Clone)/title: Greeting" becomes "Greeting".
                Assert.Equal(new[] { "Greeting", "Cheer" }, Host.Texts().Where(t => t.Contains("contentObj(Clone)/title")).Select(t => t.Substring(t.LastIndexOf(' ') + 1)));
                System.Func<bool> voice = () => CRI.Adx2.SoundManager.IsPlaying(CRI.Adx2.SoundCategory.VOICE);
                Assert.False(voice());
                // The first play button found is clicked; no voice is playing before it, so the
                // wait below proves the click started one.
                PointerInput.Click(Host.Find(Host.Buttons().First(b => b.EndsWith("contentObj(Clone)/playButton"))));
                Assert.True(EngineHost.RunUntil(voice, 5f), "no voice");
                run.Do("click DancerDetails/soulLinkButton");
                Assert.Contains("SoulLink", Host.Scenes());
            }
        }

        [Fact]
        public void DressingRoomListsTheCostumesWearsOneAndJumpsToItsCardsSkillTree()
        {
            using (var run = TeamTests.Open(Scenes.DancerDetails, new ValdeNor.Menu.DancerDetailsSceneData(CommonEnums.CharacterID.Sora, Scenes.DancerTop)))
            {
                run.Do("click DancerDetails/roomButton");
                // Only entries with costume data are kept, in list order, so index 1 below is
                // Sunrise Coat.
                var costumes = Object.FindObjectsOfType<ValdeNor.Dancer.CostumeContent>().Where(c => c.costumeData != null).ToArray();
                Assert.Equal(new[] { "Team Wear", "Sunrise Coat" }, costumes.Select(c => c.costumeData.CostumeName));
                Assert.Contains(Host.Texts(), t => t.EndsWith("costumeNameText: Team Wear"));
                PointerInput.Click(costumes[1].GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "wearButton").gameObject);
                run.Host.WaitIdle();
                Assert.Contains(Host.Texts(), t => t.EndsWith("costumeNameText: Sunrise Coat"));
                // The skill-tree button opens the tree for the card of the costume being shown,
                // which is 102 here.
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("costumeDetails/skillTreeButton")));
                Assert.Equal(102, ((ValdeNor.Menu.SkillTreeSceneData)Object.FindObjectOfType<ValdeNor.SkillTree.SkillTree>().SceneData).CardID);
            }
        }

        /// <summary>A costume worn while the one chosen before is still being built: only the last one's dancer is built and set up.</summary>
        [Fact]
        public void ACostumeWornWhileTheLastIsStillBuildingIsSetUpWithoutError()
        {
            var errors = new System.Collections.Generic.List<System.Exception>();
            using (var run = TeamTests.Open(Scenes.DancerDetails, new ValdeNor.Menu.DancerDetailsSceneData(CommonEnums.CharacterID.Sora, Scenes.DancerTop)))
            {
                run.Do("click DancerDetails/roomButton");
                var wear = Object.FindObjectsOfType<ValdeNor.Dancer.CostumeContent>().Where(c => c.costumeData != null)
                    .Select(c => c.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "wearButton").gameObject).ToArray();
                // The handler is attached only around the two clicks and the wait. That way, only
                // exceptions logged while the builds overlap are collected.
                EngineHost.ExceptionLogged += errors.Add;
                PointerInput.Click(wear[1]);
                // Both clicks come in the same frame, so Team Wear is chosen while Sunrise Coat is
                // still building.
                PointerInput.Click(wear[0]);
                run.Host.WaitIdle();
                EngineHost.ExceptionLogged -= errors.Add;
                Assert.Empty(errors);
                Assert.Contains(Host.Texts(), t => t.EndsWith("costumeNameText: Team Wear"));
                // Exactly one actor with exactly one skeleton shows that the interrupted build
                // left nothing behind.
                Assert.Single(Object.FindObjectsOfType<ValdeNor.ActorSystem.Actor>().Single().GetComponentsInChildren<ValdeNor.ActorSystem.ActorSkeleton>());
            }
        }

        [Fact]
        public void SoulLinkPresentsTwiceRaiseThePairsLevelAndOneNotHeldIsRefused()
        {
            // The setup lambda sets the player's count of item 61 to 0 on the server before the
            // scene opens.
            using (var run = TeamTests.Open(Scenes.DancerDetails, new ValdeNor.Menu.DancerDetailsSceneData(CommonEnums.CharacterID.Akira, Scenes.DancerTop), p => p.items[61] = 0))
            {
                var p = run.Server.Player;
                // code 0 means no answer yet; the success callback sets -1, and a failure stores
                // the server's error code.
                int code = 0, stars = p.free_star_value;
                run.Do("click DancerDetails/soulLinkButton");
                Assert.Equal("2", Text("SoulLink/totalSoulLinkLevelText"));
                // Each pass gives one present and confirms it, and the target's level reads 1 and
                // then 2.
                foreach (var level in new[] { "1", "2" })
                {
                    run.Do("click SoulLink/presentButton");
                    run.Do("click SoulLink/soulLinkPresentList/contentParent/contentItem(Clone)");
                    run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                    Assert.Equal(level, Text("SoulLink/soulLinkSettings1/targetLevelText0"));
                }
                Assert.Equal(100f / 250, Host.Find("SoulLink/soulLinkSettings1/targetFillImage0").GetComponent<UnityEngine.UI.Image>().fillAmount); // the pair's 100 of level 2's need
                // The total soul-link level goes from 2 to 3 as the pair rises.
                Assert.Equal("3", Text("SoulLink/totalSoulLinkLevelText"));
                Assert.Equal(100, p.soul_links.Values.Sum());
                // Twenty stars are paid as the reward for the level reached.
                Assert.Equal(stars + 20, p.free_star_value);
                run.Do("click SoulLink/rewardListButton");
                // Only the cloned reward cells count; only the first of the three is marked done.
                Assert.Equal(new[] { true, false, false }, Object.FindObjectsOfType<ValdeNor.UI.SoulLinkRewardCell>().Where(c => c.name.EndsWith("(Clone)")).Select(c => c.transform.Find("doneImageObj").gameObject.activeSelf));
                run.Do("click " + GameRun.Custom + "soulLinkRewardPopupPrefab(Clone)/okButton");
                Assert.Empty(Object.FindObjectsOfType<ValdeNor.UI.SoulLinkRewardPopup>());
                // The request for item 61 bypasses the UI, so the server must refuse it itself.
                // 1401 comes back and the soul-link sum stays at 100.
                new DancerUseSoulLinkItem(5, 1, 61).OnRequestAsObservable<DancerUseSoulLinkItem>().Subscribe(_ => code = -1, e => code = ((NetworkException)e).ErrorCode);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                Assert.Equal(1401, code);
                Assert.Equal(100, p.soul_links.Values.Sum());
            }
        }
    }
}
