/*
 * Three handler interfaces derive from IEventSystemHandler, so Unity's ExecuteEvents can dispatch
 * animator state enter, update and exit calls to components that implement them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IStateEnterHandler : IEventSystemHandler {
    void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
}
public interface IStateUpdateHandler : IEventSystemHandler {
    void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
}
public interface IStateExitHandler : IEventSystemHandler {
    void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
}
