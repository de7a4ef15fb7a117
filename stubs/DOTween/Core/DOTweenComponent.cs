// Stand-in for DOTween's hidden DOTweenComponent (DOTween is not available here): the DontDestroyOnLoad behaviour whose frames advance all tweens.
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        public void Update()
        {
            TweenManager.Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        }

        public void LateUpdate()
        {
            TweenManager.Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
