// Stand-in for DOTween's IPlugOptions (DOTween is not available here): the interface every tween options type implements.
namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
        void Reset();
    }
}
