/*
 * Covers team formation and the card screens reached from it. Open logs a fresh user in step by
 * step, lets a test edit the server's player between entry and login, opens the Menu with
 * TeamFormation, and can then swap in another child scene with its data. Tests drive the UI by
 * paths, drags and clicks, and check both the server's player record and the client's TeamManager,
 * so a change is known to have reached both sides. The setup callback is the only place where a
 * test can seed cards, items, tricks or costumes before the client loads them.
 */
using System;
using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.Team;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    public class TeamTests
    {
        /// <summary>Logs a new user in past the tutorial, opens team formation, then the scene as a menu child.</summary>
        internal static GameRun Open(Scenes scene, SceneData data = null, Action<GameServer.Player> setup = null)
        {
            var run = new GameRun(withServer: true).Start();
            // done is set on error as well as on completion, so a failed call does not stop Open.
            // The helper returns false only after 30 seconds if the observable never ends, and
            // Open ignores that result.
            Func<IObservable<object>, bool> wait = o => { var done = false; o.Subscribe(_ => { }, e => done = true, () => done = true); return EngineHost.RunUntil(() => done, 30f); };
            // The Select to object only fits each call to the helper's parameter type.
            wait(UserApi.GateOpen().Select(x => (object)x));
            wait(UserApi.UserEntry().Select(x => (object)x));
            // The override and the setup run after entry and before login, so the login and user
            // info calls read the player as the test prepared it.
            run.Server.Admin("{\"player\":{\"tutorial_progress\":0}}");
            setup?.Invoke(run.Server.Player);
            wait(UserApi.UserLogin().Select(x => (object)x));
            wait(UserApi.UserInfo().Select(x => (object)x));
            // TeamFormation is always opened first as the Menu's child, and any other scene then
            // replaces it through ChangeChildScenes.
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.TeamFormation });
            run.Host.WaitIdle();
            // For TeamFormation itself the run returns here and ignores data.
            if (scene == Scenes.TeamFormation) return run;
            SceneLoader.Instance.ChangeChildScenes(scene, data);
            run.Host.WaitIdle();
            return run;
        }

        private static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

        [Fact]
        public void TeamFormationSwapsMembersByDragSwitchesTeamAndMarksTheFavouriteOnTheServer()
        {
            using (var run = Open(Scenes.TeamFormation))
            {
                Assert.Equal("Merry Panic", Text("TeamFormation/teamName"));
                // Drop targets are sorted by MyNumber, so slots[0] is the first member and
                // slots[1] the second.
                var slots = UnityEngine.Object.FindObjectsOfType<Game.UIEventTrigger.UIEventTrigger>().Where(t => t.DropAction != null).OrderBy(t => t.MyNumber).ToArray();
                // The list is read again after the drag, so the assertion expects the server to
                // change this list in place.
                var list = run.Server.Player.teams[0]["dancer_list"];
                // The two card ids are saved before the drag, so the swapped order can be compared
                // with them afterwards.
                int first = (int)list[0]["card_id"], second = (int)list[1]["card_id"];
                PointerInput.Drag(slots[0].gameObject, slots[1].gameObject);
                run.Host.WaitIdle();
                // The server must hold the two cards in swapped order, and the client's current
                // team must hold the first card in the second slot.
                Assert.Equal(new[] { second, first }, new[] { (int)list[0]["card_id"], (int)list[1]["card_id"] });
                Assert.Equal(first, TeamManager.Instance.CurrentTeam.DancerDataList[1].CardID);
                // The right arrow moves to the second team, whose name is checked next.
                run.Do("click TeamFormation/rightBtton");
                Assert.Equal("Etoile", Text("TeamFormation/teamName"));
                run.Do("click TeamFormation/favoriteButton");
                // The favourite is recorded as team 2 on the server and in TeamManager alike.
                Assert.Equal(2, run.Server.Player.favorite_team_id);
                Assert.Equal(2, TeamManager.Instance.FavoriteTeamID);
                // Leaving team 2 and coming back rebuilds its view, so favoriteOn being active
                // shows that the mark is read back, not just left on screen.
                run.Do("click TeamFormation/leftBtton");
                run.Do("click TeamFormation/rightBtton");
                Assert.True(Host.Find("TeamFormation/favoriteOn").activeSelf);
            }
        }

        [Fact]
        public void TeamFormationPicksAKillerTrickAndACostumeRenamesAppliesTheRecommendationAndSwitchesTheIllustration()
        {
            // Setup gives the player killer trick 12, costume 12 and card 102 with its
            // illustration flag set, for use in the steps below.
            using (var run = Open(Scenes.TeamFormation, null, p => { p.killer_tricks.Add(12); p.costumes.Add(12); p.cards[102] = new GameServer.Card { illust = true }; }))
            {
                var team = run.Server.Player.teams[0];
                // The trick slot button opens the list of killer tricks.
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("killerTrickItem/killerTrickItemButton")));
                // Items without a trick are skipped by the null check, and the one holding trick
                // 12 is clicked.
                PointerInput.Click(UnityEngine.Object.FindObjectsOfType<ValdeNor.Menu.KillerTrickItem>().First(k => k.KillerTrick?.KillerTrickID == 12).GetComponentInChildren<Button>().gameObject);
                run.Host.WaitIdle();
                // The first team member must now carry trick 12 on the server, and the screen must
                // show that trick's name.
                Assert.Equal(12, (int)team["dancer_list"][0]["killer_trick_id"]);
                Assert.Contains(Host.Texts(), t => t.EndsWith("killerTrickName: Sunrise Spin"));
                // The costume button opens the costume list, where wearButton dresses the first
                // member in costume 12.
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("statusView/changeCostumeButton")));
                PointerInput.Click(UnityEngine.Object.FindObjectsOfType<ValdeNor.Dancer.CostumeContent>().First(c => c.costumeData?.CostumeID == 12).GetComponentsInChildren<Button>().First(b => b.name == "wearButton").gameObject);
                run.Host.WaitIdle();
                Assert.Equal(12, (int)team["dancer_list"][0]["costume_id"]);
                // Going back to team formation must show the new costume's name.
                run.Do("click Menu/commonActionsControl/prevButton");
                Assert.Contains(Host.Texts(), t => t.EndsWith("costumeNameText: Sunrise Coat"));
                // Finds the first active object with that name and returns its path for run.Do.
                // This is needed because the name popup's input and decide buttons have no fixed
                // path.
                Func<string, string> named = name => Host.PathOf(Host.AllObjects().First(g => g.name == name && g.activeInHierarchy));
                run.Do("click TeamFormation/teamNameButton");
                // A type command with no text leaves the name empty, so decide brings up a dialog,
                // and Yes closes it before the second try.
                run.Do("type " + named("teamNameInput"));
                run.Do("click " + named("decideButton"));
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                // The text after the path is what gets typed, here the new team name.
                run.Do("type " + named("teamNameInput") + " Stars");
                run.Do("click " + named("decideButton"));
                // The new name must be stored on the server and shown on screen.
                Assert.Equal("Stars", (string)team["team_name"]);
                Assert.Equal("Stars", Text("TeamFormation/teamName"));
                // Applying the recommendation makes card 102 the leader on both the server and the
                // client.
                run.Do("click TeamFormation/recommendButton");
                run.Do("click " + named("decideButton"));
                Assert.Equal(102, (int)team["dancer_list"][0]["card_id"]);
                Assert.Equal(102, TeamManager.Instance.CurrentTeam.Leader.CardID);
                run.Do("click TeamFormation/switchingButton");
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("cardView/changeIllustButton")));
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                // After the illustration switch, the test expects the card's own flag set and the
                // team member's is_illust_changed still false.
                Assert.False((bool)team["dancer_list"][0]["is_illust_changed"]);
                Assert.True(run.Server.Player.cards[102].illust);
            }
        }

        [Fact]
        public void CardListSelectsACardForTheTeamSlot()
        {
            // Adding card 102 gives the list two cards, which is the count checked next.
            using (var run = Open(Scenes.TeamFormation, null, p => p.cards[102] = new GameServer.Card()))
            {
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("statusView/cardSettingS/cardButton")));
                Assert.Equal("2", Text("CardList/cardNumText"));
                var item = UnityEngine.Object.FindObjectsOfType<ValdeNor.Menu.CardInfoSetting>().First(c => c.CardData.CardID == 102);
                // The first button inside the card 102 entry selects that card for the slot.
                UnityEngine.EventSystems.PointerInput.Click(item.GetComponentsInChildren<Button>().First().gameObject);
                // Decide returns to TeamFormation with card 102 as leader on both sides.
                run.Do("click CardList/decideButton");
                Assert.Contains("TeamFormation", Host.Scenes());
                Assert.Equal(102, (int)run.Server.Player.teams[0]["dancer_list"][0]["card_id"]);
                Assert.Equal(102, TeamManager.Instance.CurrentTeam.Leader.CardID);
            }
        }

        [Fact]
        public void CardListSortsTheCardsAndKeepsTheSort()
        {
            using (var run = Open(Scenes.TeamFormation))
            {
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("statusView/cardSettingS/cardButton")));
                run.Do("click CardList/sortButton");
                // The toggle is clicked by object name because it is not listed among the buttons.
                PointerInput.Click(Host.AllObjects().First(g => g.name == "sortTypeToggle1"));
                // The sort popup's decide button is picked by excluding the one under CardList.
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("decideButton") && !b.StartsWith("CardList")));
                // The choice is saved as HighRarity in the card list save data.
                Assert.Equal(ValdeNor.UI.CardListSortOptions.HighRarity, VELBEVEX.JsonSaveData<ValdeNor.SaveData.CardListSaveData>.Load().Sort);
                var sort = Text("CardList/sortText");
                // The sort label must no longer show the default newest-first text.
                Assert.NotEqual("Obtained (Newest)", sort);
                // Leaving and reopening the list must show the same label, read back from the
                // saved sort.
                run.Do("click Menu/commonActionsControl/prevButton");
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("statusView/cardSettingS/cardButton")));
                Assert.Equal(sort, Text("CardList/sortText"));
            }
        }

        [Fact]
        public void CardDetailsShowsTheStatsAndTrainingUsesItems()
        {
            // Card details open for card 101, with Home as the scene to return to.
            using (var run = Open(Scenes.CardDetails, new ValdeNor.Menu.CardDetailsData(101, Scenes.Home)))
            {
                Assert.Equal("120", Text("CardDetails/active"));
                run.Do("click CardDetails/levelupButton");
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("itemButton")));
                // Choosing an item shows the after-training stat preview.
                Assert.True(Host.Find("CardDetails/afterActive").activeSelf);
                // The level preview is captured before deciding, and later must contain the new
                // level between ">" and "<".
                var preview = Text("CardDetails/cardLevel");
                run.Do("click CardDetails/training/decideButton");
                var card = run.Server.Player.cards[101];
                Assert.True(card.level > 1);
                Assert.Contains(">" + card.level + "<", preview);
                // After deciding, the plain level text equals the server's new level.
                Assert.Equal(card.level.ToString(), Text("CardDetails/cardLevel"));
            }
        }

        [Fact]
        public void TrainingPreviewsTheLevelAndStatsAndStopsAtTheMaximumLevel()
        {
            // The card starts one level below the cap of 30, with 10 of item 31 available.
            using (var run = Open(Scenes.CardDetails, new ValdeNor.Menu.CardDetailsData(101, Scenes.Home), p => { p.cards[101].level = 29; p.items[31] = 10; }))
            {
                run.Do("click CardDetails/levelupButton");
                var book = UnityEngine.Object.FindObjectsOfType<ValdeNor.Dialog.CardLevelUpItemContent>().First(i => i.gameObject.activeInHierarchy && i.ItemID == 31);
                // Ten clicks are sent, but the count stops at 6, once the preview reaches level
                // 30.
                for (int i = 0; i < 10; i++) PointerInput.Click(book.GetComponentsInChildren<Button>().First(b => b.name == "itemButton").gameObject);
                // RunFor gives the engine time to handle the clicks before the count is read.
                EngineHost.RunFor(0.5f);
                Assert.Equal(6, book.UseItemCount);
                Assert.Contains(">30<", Text("CardDetails/cardLevel"));
                // The active stat preview at level 30 is shown in brackets.
                Assert.Contains("(189)", Text("CardDetails/afterActive"));
                run.Do("click CardDetails/training/decideButton");
                Assert.Equal(30, run.Server.Player.cards[101].level);
                // Only the 6 counted items are spent: 10 - 6 leaves 4 on the server.
                Assert.Equal(4, run.Server.Player.items[31]);
            }
        }

        [Fact]
        public void SkillTreeOpensPanelsForTheirCostOffersTheShopWhenStarsAreShortAndJumpsToTheStory()
        {
            // Card 102 is created at level 15 for the skill tree under test.
            using (var run = Open(Scenes.SkillTree, new ValdeNor.Menu.SkillTreeSceneData(102, Scenes.CardDetails), p => p.cards[102] = new GameServer.Card { level = 15 }))
            {
                var p = run.Server.Player;
                // Only nodes under skillTreeStage count, so a node with the same panel id
                // elsewhere is never clicked.
                Action<int> tap = id => { PointerInput.Click(UnityEngine.Object.FindObjectsOfType<ValdeNor.SkillTree.SkillTreeNode>().First(n => n.transform.parent.name == "skillTreeStage" && n.SkillTreeData.PanelID == id).GetComponentInChildren<Button>().gameObject); run.Host.WaitIdle(); };
                // With stars true, the toggle switches payment to stars before open, and the
                // confirmation popup's OK finishes it.
                Action<int, bool> open = (id, stars) =>
                {
                    tap(id);
                    if (stars) run.Do("click SkillTree/skillTreeOpen/changeItemToggle");
                    run.Do("click SkillTree/skillTreeOpen/openButton");
                    run.Do("click " + Host.Buttons().First(b => b.Contains("ConfirmationPopup") && b.EndsWith("okButton")));
                };
                // Opening panel 6 also opens its path, 1, 4 and 5, and leaves 2900 stars.
                open(6, true);
                Assert.Equal(new[] { 1, 4, 5, 6 }, p.cards[102].panels);
                Assert.Equal(2900, p.free_star_value);
                // With no stars left, panel 2 is opened by its item cost, leaving 40 of item 40.
                p.free_star_value = 0;
                open(2, false);
                Assert.Contains(2, p.cards[102].panels);
                Assert.Equal(40, p.items[40]);
                // Paying with stars while holding none sends the user to the Shop, and panel 3
                // stays closed.
                open(3, true);
                Assert.Contains("Shop", Host.Scenes());
                Assert.DoesNotContain(3, p.cards[102].panels);
                // The skill tree is loaded again as the Menu's child, since the previous step left
                // for the Shop.
                SceneLoader.Instance.ChangeChildScenes(Scenes.SkillTree, new ValdeNor.Menu.SkillTreeSceneData(102, Scenes.CardDetails));
                run.Host.WaitIdle();
                // Tapping the already open panel 6 offers a jump to the story, and Yes loads the
                // Story scene.
                tap(6);
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("buttonYes")));
                Assert.Contains("Story", Host.Scenes());
            }
        }

        [Fact]
        public void SkillTreeBulkOpenOpensThePathBeforeThePanelAndRefusesWithoutStars()
        {
            // TeamFormation is opened only to get a logged-in client, with card 101 raised to
            // level 15.
            using (var run = Open(Scenes.TeamFormation, null, p => p.cards[101].level = 15))
            {
                var card = run.Server.Player.cards[101];
                int stars = run.Server.Player.free_star_value, code = 0;
                // The bulk open request is sent directly for card 101 up to panel 2, with no UI
                // involved.
                var open = new VELBEVEX.Network.CardSkillTreeBulkOpen(101, 2, false);
                // code 0 means the request has not answered yet: -1 marks success and 1 marks an
                // error.
                open.OnRequestAsObservable<VELBEVEX.Network.CardSkillTreeBulkOpen>().Subscribe(_ => code = -1, e => code = 1);
                Assert.True(EngineHost.RunUntil(() => code != 0, 30f));
                // The panels on the path to 2 open, and 30 stars are spent.
                Assert.Equal(new[] { 1, 2 }, card.panels);
                Assert.Equal(stars - 30, run.Server.Player.free_star_value);
                run.Server.Player.free_star_value = 0;
                // Resets code before each call and reads the error code from the NetworkException,
                // so repeated calls can be told apart.
                Func<int> bulk5 = () => { code = 0; new VELBEVEX.Network.CardSkillTreeBulkOpen(101, 5, false).OnRequestAsObservable<VELBEVEX.Network.CardSkillTreeBulkOpen>().Subscribe(_ => code = -1, e => code = ((VELBEVEX.Network.NetworkException)e).ErrorCode); EngineHost.RunUntil(() => code != 0, 30f); return code; };
                // With no stars the request fails with code 1403, and the panels stay as they
                // were.
                Assert.Equal(1403, bulk5());
                Assert.Equal(new[] { 1, 2 }, card.panels);
                run.Server.Player.free_star_value = 60;
                // Exactly 60 stars cover panel 4 (20) and panel 5 (40), so the request succeeds
                // and leaves 0.
                Assert.Equal(-1, bulk5());
                // The card has no killer trick of its own: its tree has no killer-trick panel, the story panel (5, 40 stars) follows 4 (20).
                Assert.Equal(new[] { 1, 2, 4, 5 }, card.panels);
                Assert.Equal(0, run.Server.Player.free_star_value);
            }
        }
    }
}
