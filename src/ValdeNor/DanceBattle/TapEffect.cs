/*
 * Pools particle effect instances per hit judgement and plays them on request. Init creates one
 * hidden instance under this transform for each State except None. PlayEffect reuses an instance
 * whose particles have finished, or instantiates another, so each pool grows to the largest number
 * of overlapping effects. Passing is handled apart from the others: it plays only the first pooled
 * instance, plays it once while isPassing is set, and any other judgement stops it first. Reset
 * stops and hides every instance without destroying it, and OnDestroy destroys them all and leaves
 * effectDict null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// DanceBattleUIにあったエフェクトをこっちに書き出してみる
    /// </summary>
    public class TapEffect : MonoBehaviour
    {
        /// <summary>
        /// Pairs a spawned effect instance with its ParticleSystem, so playback and liveness checks
        /// don't need GetComponent each time.
        /// </summary>
        class EffectItem
        {
            public EffectItem(bool isActive, GameObject gameObject)
            {
                IsActive = isActive;
                Effect = gameObject;
                // Reads the ParticleSystem from the instance's root object only. PlayEffect and
                // Reset use it without a null check, so the prefab root needs one.
                Particle = gameObject.gameObject.GetComponent<ParticleSystem>();
            }

            /// <summary>
            /// Set to false when the item is created and again by Reset.
            /// </summary>
            public bool IsActive { get; set; }

            /// <summary>
            /// 実際に生成したゲームオブジェクト。
            /// 管理用なのでActiveを直接いじる変更を行わないように
            /// </summary>
            public GameObject Effect { get; set; }

            /// <summary>
            /// 再生用
            /// </summary>
            public ParticleSystem Particle { get; set; }
        }

        /// <summary>
        /// Hit judgement that picks which prefab and pool an effect uses. None plays nothing.
        /// </summary>
        public enum State
        {
            None,

            /// <summary>
            /// Perfectヒット
            /// </summary>
            Perfect,

            /// <summary>
            /// Greatヒット
            /// </summary>
            Great,

            /// <summary>
            /// OKヒット
            /// </summary>
            OK,

            /// <summary>
            /// Passingヒット
            /// </summary>
            Passing,
        }

        [SerializeField]
        GameObject perfectPref;

        [SerializeField]
        GameObject greatPref;

        [SerializeField]
        GameObject okPref;

        [SerializeField]
        GameObject passingPref;

        /// <summary>
        /// True while the Passing effect is playing. Repeated Passing hits then don't restart it,
        /// and other judgements stop it first.
        /// </summary>
        bool isPassing;

        /// <summary>
        /// Holds one list of instances per judgement. CreateEffect creates each list when that
        /// state gets its first instance.
        /// </summary>
        Dictionary<State, List<EffectItem>> effectDict = new Dictionary<State, List<EffectItem>>();
        
        public void Init()
        {
            // Enumerates every declared State, so each judgement gets its starting instance
            // without being listed here.
            var states = System.Enum.GetValues(typeof(State)).Cast<State>().ToArray();

            foreach(var state in states)
            {
                if(state == State.None)
                {
                    continue;
                }

                CreateEffect(state);
            }
        }

        public void PlayEffect(State state, Note.NoteType noteType)
        {
            // While the UI is hidden nothing plays and no pool grows.
            if(DanceBattleMain.ShowUI == false)
            {
                return;
            }

            // パッシング中の場合、別のエフェクトを流す際パッシングを消す
            if (isPassing && state != State.Passing)
            {
                // Passing always uses the first instance in its list, which is the one Init
                // created.
                var item = effectDict[State.Passing].First();
                // Stop(true) also stops the particle systems on child objects.
                item.Particle.Stop(true);
                isPassing = false;
            }

            if (state == State.Passing)
            {
                // If Passing is already playing, further Passing hits are ignored.
                if (!isPassing)
                {
                    var effectItem = effectDict[state].First();
                    isPassing = true;
                    effectItem.Effect.gameObject.SetActive(true);
                    effectItem.Particle.Play(true);
                }
            }
            else if (state != State.None)
            {
                // An instance is free once IsAlive is false, meaning neither it nor its children
                // have live particles. For example, three Perfect hits within one effect's
                // lifetime leave three Perfect instances in the pool.
                var effectItem = effectDict[state].FirstOrDefault(item => !item.Particle.IsAlive());
                if (effectItem == null)
                {
                    effectItem = CreateEffect(state);
                }
                // Activation is needed on first use because CreateEffect leaves every instance
                // inactive.
                effectItem.Effect.gameObject.SetActive(true);
                effectItem.Particle.Play(true);
            }
        }

        /// <summary>
        /// Returns every pooled instance to a hidden, stopped state. The pools keep their size, so
        /// later plays reuse the same objects.
        /// </summary>
        public void Reset()
        {
            foreach(var pair in effectDict)
            {
                var effectItems = pair.Value;
                foreach(var item in effectItems)
                {
                    item.Effect.gameObject.SetActive(false);
                    item.Particle.Stop(true);
                    item.IsActive = false;
                }
            }

            isPassing = false;
        }

        EffectItem CreateEffect(State state)
        {
            // Holds the instantiated copy, not the serialized asset.
            GameObject prefab = null;

            switch (state)
            {
                case State.Perfect:
                    prefab = Instantiate(perfectPref);
                    break;
                case State.Great:
                    prefab = Instantiate(greatPref);
                    break;
                case State.OK:
                    prefab = Instantiate(okPref);
                    break;
                case State.Passing:
                    prefab = Instantiate(passingPref);
                    break;
                default:
                    break;
            }

            // With worldPositionStays false, the instance keeps its prefab-local transform
            // relative to this object.
            prefab.transform.SetParent(transform, false);
            // Instances start inactive, and PlayEffect activates them when they are played.
            prefab.gameObject.SetActive(false);

            // Creates the list when a state gets its first instance.
            if (!effectDict.ContainsKey(state) || effectDict[state] == null)
            {
                effectDict[state] = new List<EffectItem>();
            }
            var effectItem = new EffectItem(false, prefab);
            effectDict[state].Add(effectItem);

            return effectItem;
        }

        /// <summary>
        /// Destroys each spawned instance, clears every list and drops the dictionary.
        /// </summary>
        private void OnDestroy()
        {
            if (effectDict != null)
            {
                if (effectDict.Count > 0)
                {
                    foreach (var pair in effectDict)
                    {
                        var effectItems = pair.Value;
                        for (int i = 0; i < effectItems.Count; i++)
                        {
                            Destroy(effectItems[i].Effect.gameObject);
                            effectItems[i].Effect = null;
                            effectItems[i] = null;
                        }
                        pair.Value.Clear();
                    }
                    effectDict.Clear();
                }

                effectDict = null;
            }
        }
    }
}
