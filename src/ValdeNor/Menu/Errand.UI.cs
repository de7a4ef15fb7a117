using System.Linq;
using UniRx;
using SceneManage;

namespace ValdeNor.Menu
{
    public partial class Errand
    {
        /// <summary>
        /// ボタン操作の登録
        /// </summary>
        private void SetUIs()
        {
            // Each member button opens the member list for its slot; the other slot's character is
            // passed so a pick of that character swaps the two.
            firstMemberButton.OnClickAsObservable().Subscribe(_ => ShowPopup(0, firstCharacterId, secondCharacterId)).AddTo(this);
            secondMemberButton.OnClickAsObservable().Subscribe(_ => ShowPopup(1, secondCharacterId, firstCharacterId)).AddTo(this);
            decideButton.OnClickAsObservable().Subscribe(_ => OnClickDecide()).AddTo(this);

            // While the errand is being chosen, decide is usable only once an errand is selected.
            this.ObserveEveryValueChanged(_ => progressNum == 1 && errandCellArray.Any(x => x.IsToggleOn))
                .Where(_ => progressNum == 1)
                .Subscribe(isSelected => decideButton.interactable = isSelected)
                .AddTo(this);
        }

        /// <summary>
        /// 決定ボタン：メンバー決定でお使い選択へ、お使い選択中なら実行
        /// </summary>
        private void OnClickDecide()
        {
            if (progressNum == 0)
            {
                // Back returns to the member choice instead of leaving the scene.
                ChangeUIs(true);
                SceneLoader.Instance.PrevSceneEvent += BackToChapterSelect;
                progressNum++;
            }
            else if (errandCellArray.Any(x => x.IsToggleOn))
            {
                ExecutionErrand();
            }
        }
    }
}
