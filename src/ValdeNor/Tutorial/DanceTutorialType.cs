/*
 * Dance tutorial step kinds; Pause starts at 1, so the implicit values run to EndTutorial at 19,
 * and zero names no step.
 */
namespace ValdeNor.Tutorial {
    public enum DanceTutorialType {
        Pause = 1,
        Resume,
        CharaMessage,
        HideMessage,
        NaviDialog,
        ConfirmDialog,
        RivalKillerTrick,
        PlayerKillerTrick,
        FadeIn,
        FadeOut,
        FocusUI,
        PauseOpening,
        ResumeOpening,
        PauseEnding,
        ResumeEnding,
        SetMusicTime,
        CheckPoint,
        SelectCard,
        EndTutorial,
    }
}
