// Stand-in for Unity's SimpleAnimation component (the package is not available here), as this game extended it: named clip states
// whose weights are blended over time; no pose is sampled.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public partial class SimpleAnimation : MonoBehaviour
{
    private readonly List<State> states = new List<State>();

    /// <summary>The default clip.</summary>
    public AnimationClip clip { get; set; }

    public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

    /// <summary>Adds a state for each clip not added yet, named after the clip.</summary>
    public void AddClip(IEnumerable<AnimationClip> clips)
    {
        foreach (var c in clips)
        {
            if (c != null && GetState(c.name) == null)
            {
                states.Add(new State(c.name));
            }
        }
    }

    /// <summary>Readies the states to be blended over one another; here they always are, so nothing is left to do.</summary>
    public void PrepareAdditiveAnimation()
    {
    }

    /// <summary>The state of a name; null when there is none.</summary>
    public State GetState(string stateName)
    {
        return states.Find(s => s.name == stateName);
    }

    /// <summary>Plays the named state alone at full weight.</summary>
    public bool Play(string stateName)
    {
        var target = GetState(stateName);
        if (target == null)
        {
            return false;
        }
        foreach (var state in states)
        {
            state.FadeTo(state == target ? 1f : 0f, 0f);
        }
        return true;
    }

    /// <summary>Fades the named state in to full weight and every other out, over the fade length.</summary>
    public void CrossFade(string stateName, float fadeLength)
    {
        var target = GetState(stateName);
        if (target == null)
        {
            return;
        }
        foreach (var state in states)
        {
            state.FadeTo(state == target ? 1f : 0f, fadeLength);
        }
    }

    /// <summary>Moves the named state's weight to the target over the fade length, the others unchanged.</summary>
    public void Blend(string stateName, float targetWeight, float fadeLength)
    {
        var target = GetState(stateName);
        if (target == null)
        {
            return;
        }
        target.FadeTo(targetWeight, fadeLength);
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        foreach (var state in states)
        {
            state.Step(deltaTime);
        }
    }
}
