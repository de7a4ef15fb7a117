/*
 * Lays out one reward row for the popups' scroll lists: a header cloned from a base RectTransform,
 * followed by one cell per reward. Every Initialize overload first destroys the existing children,
 * so a recycled scroll item is rebuilt from scratch, and then sets its own height to the header
 * height plus cell height times count. The typed overloads hand each reward cell a callback and
 * call endAction once the last cell has reported; the popups count rows through this. The
 * point-reward overloads stack the cells inside a container cloned from cellBaseRectTransform and
 * add grayOutImage over them when the reward has been received.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    /// <summary>
    /// ポイント報酬項目の処理をするスクリプト
    /// </summary>
    public class EventRewardBase : MonoBehaviour
    {
        /// <summary>
        /// 報酬項目のRectTransform
        /// </summary>
        [SerializeField] RectTransform cellRectTransform;
        /// <summary>
        /// 報酬項目ベースのRectTransform
        /// </summary>
        [SerializeField] RectTransform baseRectTransform;
        /// <summary>
        /// 自分のRectTransform
        /// </summary>
        [SerializeField] RectTransform rectTransform;
        /// <summary>
        /// 報酬セルベースのRectTransform
        /// </summary>
        [SerializeField] RectTransform cellBaseRectTransform;
        /// <summary>
        /// 受取済み表示のイメージ
        /// </summary>
        [SerializeField] Image grayOutImage;
        /// <summary>
        /// ベース表示のゲームオブジェクト
        /// </summary>
        [SerializeField] GameObject baseImageObj;

        /// <summary>
        /// 報酬項目の初期化
        /// </summary>
        /// <param name="num">生成する回数</param>
        public void Initialize(int num)
        {
            // Object.Destroy takes effect at the end of the frame, so the old children still exist
            // while the new ones are added.
            foreach(Transform trans in gameObject.transform)
            {
                Destroy(trans.gameObject);
            }
            // The header comes from the serialized prefab, with fixed sample text.
            RectTransform rt = Instantiate(baseRectTransform);
            rt.gameObject.SetActive(true);
            rt.transform.SetParent(transform, false);
            rt.GetComponentInChildren<Text>().text = "abcdefg";

            for (int i = 0; i < num; i++)
            {
                RectTransform rect = Instantiate(cellRectTransform);
                rect.gameObject.SetActive(true);
                rect.transform.SetParent(transform, false);
            }
            // For example, header 100, cell 80 and num 3 give a height of 340. The width is kept.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, baseRectTransform.sizeDelta.y + cellRectTransform.sizeDelta.y * num);
        }

        /// <summary>
        /// 報酬項目の初期化
        /// </summary>
        /// <param name="popup">ポップアップ</param>
        /// <param name="data">報酬項目の情報</param>
        /// <param name="endAction">完了処理</param>
        public void Initialize(EventRankingRewardPopup popup, EventRankingRewardPopup.RankingRewardData data, RectTransform baseRT, RectTransform cellRT, Action endAction = null)
        {
            foreach (Transform trans in gameObject.transform)
            {
                Destroy(trans.gameObject);
            }
            // Sizes come from the RectTransforms passed in, not the serialized ones. For example,
            // header 100, cell 80 and 2 rewards give 260.
            float size = baseRT.sizeDelta.y + cellRT.sizeDelta.y * data.RewardDatas.Length;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, size);
            RectTransform rt = Instantiate(baseRT);
            rt.gameObject.SetActive(true);
            rt.transform.SetParent(transform, false);
            // The bracket's Rank text is used directly as the header title.
            rt.GetComponent<RewardTitleBase>().SetTitleText(data.Rank);

            // Local to this call and captured by every cell callback. endAction runs only when the
            // count reaches the number of rewards, so with no rewards it is never called.
            int endCount = 0;
            for (int i = 0; i < data.RewardDatas.Length; i++)
            {
                // Cells go straight under this transform, with no container and no position set.
                RectTransform rect = Instantiate(cellRT);
                rect.gameObject.SetActive(true);
                rect.transform.SetParent(transform, false);
                rect.GetComponent<RankingRewardCell>().Initialize(popup, data.RewardDatas[i], () => {
                    endCount++;
                    if (endCount == data.RewardDatas.Length)
                    {
                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 報酬項目の初期化
        /// </summary>
        /// <param name="popup">ポップアップ</param>
        /// <param name="data">報酬項目の情報</param>
        /// <param name="endAction">完了処理</param>
        public void Initialize(EventPointRewardPopup popup, EventPointRewardPopup.PointRewardData data, RectTransform baseRT, RectTransform cellRT, Action endAction = null)
        {
            const string text = "{0} Pt";
            foreach (Transform trans in gameObject.transform)
            {
                Destroy(trans.gameObject);
            }
            float size = baseRT.sizeDelta.y + cellRT.sizeDelta.y * data.RewardDatas.Length;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, size);

            RectTransform rt = Instantiate(baseRT);
            rt.gameObject.SetActive(true);
            rt.transform.SetParent(transform, false);
            RewardTitleBase title = rt.GetComponent<RewardTitleBase>();
            // For example, a RequiredPoint of 500 shows as "500 Pt".
            title.SetTitleText(string.Format(text, data.RequiredPoint));
            title.SetReceivedIcon(data.IsReceivedReward);

            // The container is as wide as this row and as tall as all its cells; for example, 3
            // cells of height 80 give 240.
            RectTransform pnt = Instantiate(cellBaseRectTransform);
            pnt.gameObject.SetActive(true);
            pnt.transform.SetParent(transform, false);

            pnt.sizeDelta = new Vector2(rectTransform.sizeDelta.x, cellRT.sizeDelta.y * data.RewardDatas.Length);

            int endCount = 0;
            for (int i = 0; i < data.RewardDatas.Length; i++)
            {
                RectTransform rect = Instantiate(cellRT);
                rect.gameObject.SetActive(true);
                rect.transform.SetParent(pnt.transform, false);
                // Cells stack downward inside the container: with a height of 80, cell i sits at y
                // = 0, −80, −160.
                rect.anchoredPosition = new Vector2(0, rect.sizeDelta.y * -i);
                // Counts completions in the same way as the ranking overload. endAction fires
                // after the last cell reports and never fires for a tier with no rewards.
                rect.GetComponent<PointRewardCell>().Initialize(popup, data.RewardDatas[i], () => {
                    endCount++;
                    if (endCount == data.RewardDatas.Length)
                    {
                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                });
            }

            // Added after the cells, so as the last sibling it draws on top of them.
            if (data.IsReceivedReward)
            {
                Image img = Instantiate(grayOutImage);
                img.gameObject.SetActive(true);
                img.transform.SetParent(pnt.transform, false);
            }
            
        }

        /// <summary>
        /// 報酬項目の初期化
        /// </summary>
        /// <param name="popup">ポップアップ</param>
        /// <param name="data">報酬項目の情報</param>
        /// <param name="endAction">完了処理</param>
        public void Initialize(EventConfirmationPopup popup, EventPointRewardCheck.PointRewardData data, RectTransform baseRT, RectTransform cellRT, Action endAction = null)
        {
            // This variant for EventConfirmationPopup adds an optional background. Its title shows
            // the bare number, it places the container below the header, and it checks
            // grayOutImage for null.
            foreach (Transform trans in gameObject.transform)
            {
                Destroy(trans.gameObject);
            }
            float size = baseRT.sizeDelta.y + cellRT.sizeDelta.y * data.RewardDatas.Length;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, size);

            // Created first, so it is the first child and draws beneath the header and the cells.
            if (baseImageObj != null)
            {
                GameObject image = Instantiate(baseImageObj, transform);
                image.SetActive(true);
            }

            RectTransform rt = Instantiate(baseRT, transform);
            rt.gameObject.SetActive(true);
            RewardTitleBase title = rt.GetComponent<RewardTitleBase>();
            title.SetTitleText(data.RequiredPoint.ToString());
            title.SetReceivedIcon(data.IsReceivedReward);

            RectTransform pnt = Instantiate(cellBaseRectTransform, transform);
            pnt.gameObject.SetActive(true);
            // Moves the container down by the header height; for example, a header of 100 puts it
            // at y −100, with x kept.
            pnt.anchoredPosition = new Vector2(pnt.anchoredPosition.x, -rt.sizeDelta.y);
            pnt.sizeDelta = new Vector2(rectTransform.sizeDelta.x, cellRT.sizeDelta.y * data.RewardDatas.Length);

            int endCount = 0;
            for (int i = 0; i < data.RewardDatas.Length; i++)
            {
                RectTransform rect = Instantiate(cellRT, pnt.transform);
                rect.gameObject.SetActive(true);
                // Stacks cells downward at multiples of the cell height, as in the point-popup
                // overload.
                rect.anchoredPosition = new Vector2(0, rect.sizeDelta.y * -i);
                rect.GetComponent<PointRewardCell>().Initialize(popup, data.RewardDatas[i], () => {
                    endCount++;
                    if (endCount == data.RewardDatas.Length)
                    {
                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                });
            }

            // The gray-out needs both a received reward and an assigned image. Added last, it
            // draws above the cells.
            if (data.IsReceivedReward && grayOutImage != null)
            {
                Image img = Instantiate(grayOutImage, pnt.transform);
                img.gameObject.SetActive(true);
            }

        }
        
    }
}
