// Stand-in for DOTween's LinkBehaviour enum (DOTween is not available here): what a tween linked to a GameObject does when that object is disabled or destroyed.
namespace DG.Tweening
{
    public enum LinkBehaviour
    {
        PauseOnDisable,
        PauseOnDisablePlayOnEnable,
        PauseOnDisableRestartOnEnable,
        PlayOnEnable,
        RestartOnEnable,
        KillOnDisable,
        KillOnDestroy,
        CompleteOnDisable,
        CompleteAndKillOnDisable,
        RewindOnDisable,
        RewindAndKillOnDisable
    }
}
