/*
 * Builds a paged rule viewer from a set of sprites and signals once every page has finished
 * loading. Initialize clears the loaded flag, starts watching it, then calls SetRuleData.
 * SetRuleData creates one content object per sprite, counts their load callbacks and raises the
 * flag when the count reaches the sprite count. The returned ReplaySubject emits once and
 * completes, so a subscriber that attaches after the flag flips still gets the signal. The page
 * index, carousel and arrows come from the base controller, and the index carries over between
 * calls.
 */
using System;
using UnityEngine;
using UniRx;
using ValdeNor.Common;
using ValdeNor.UI;

namespace ValdeNor
{
    namespace UI
    {
        /// <summary>
        /// イベントルールポップアップ
        /// </summary>
        public class EventRulePopup : BaseRuleController
        {
            [SerializeField] private EventRuleContent contentPrefab;    // コンテンツPrefab
            private bool isLoadedRuleImage = false;

            /// <summary>
            /// ルールの表示
            /// </summary>
            private void SetRuleData(Sprite[] ruleSprites)
            {
                // 前回のデータが残っていたら削除
                Clear();
                // The template is kept hidden so only its copies appear; clones copy this inactive
                // state, which is why only the current page is switched on after the loop.
                contentPrefab.gameObject.SetActive(false);
                int endCount = 0;

                for (int i = 0; i < ruleSprites.Length; i++)
                {
                    // コンテンツの生成
                    var content = Instantiate(contentPrefab, contentParent);
                    contentList.Add(content);
                    // 各コンテンツで初期化
                    content.Initialize(ruleSprites[i], () =>
                    {
                        // Pages join contentList in sprite order as they are created; each callback
                        // only counts a finished load.
                        endCount++;

                        // Example: with three sprites the flag flips on the third callback,
                        // whatever order the loads finish in.
                        if (endCount == ruleSprites.Length)
                        {
                            isLoadedRuleImage = true;
                        }
                    });
                }
                // 現在表示している番号がなかったときはリセット
                if (currentNum < 0 || contentList.Count <= currentNum)
                {
                    // currentNum survives from an earlier call; if the new set has fewer pages,
                    // say index 4 with two sprites, it falls back to the first page.
                    currentNum = 0;
                }
                // カルーセルの生成
                CreateCarousels(contentList.Count);

                // 矢印切り替えアクティブ
                SetActiveArrow();
                // Only the selected page is activated; the others stay inactive as cloned from the
                // hidden template.
                contentList[currentNum].gameObject.SetActive(true);
                // The type test guards the SetTitle call, which belongs to EventRuleContent.
                if (contentList[currentNum] is EventRuleContent)
                {
                    var content = contentList[currentNum] as EventRuleContent;
                    content.SetTitle();
                }
                InitEnd(false);
            }

            public IObservable<Unit> Initialize(Sprite[] ruleSprites)
            {
                // A ReplaySubject keeps the signal for subscribers that attach after the flag
                // flips, such as the ContinueWith chain that opens the popup.
                var subject = new ReplaySubject<Unit>();
                // Reset first, or a true value left over from an earlier call would satisfy the
                // watcher below at once.
                isLoadedRuleImage = false;

                // The flag is polled every frame; Take(1) ends the watch at the first true value,
                // and AddTo ties it to this object's lifetime.
                this.ObserveEveryValueChanged(_ => isLoadedRuleImage)
                    .Where(_flag => _flag)
                    .Take(1)
                    .Subscribe(__ =>
                    {
                        subject.OnNext(Unit.Default);
                        subject.OnCompleted();
                    })
                    .AddTo(this);

                SetRuleData(ruleSprites);
                return subject.AsObservable();
            }
        }
    }
}
