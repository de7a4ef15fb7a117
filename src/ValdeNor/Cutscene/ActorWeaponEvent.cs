/*
 * Attaches a weapon prefab to a named bone through the actor's dance controller when the event
 * fires, and removes it when the event is reversed.
 */
using CynoTra;
using UnityEngine;

using ValdeNor.ActorSystem.DanceModule;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// スタート時に武器を装備させる.
    /// </summary>
    public sealed class ActorWeaponEvent : TimelineEvent<ActorDanceController>
    {
        /// <summary>親となるボーン名.</summary>
        [SerializeField]
        private string m_parentBoneName;

        /// <summary>生成する武器のPrefab.</summary>
        [SerializeField]
        private GameObject m_weaponPrefab;

        protected override void Trigger(ActorDanceController dance)
        {
            // Without a prefab or a bone name, a warning is logged and nothing is attached.
            if(!m_weaponPrefab || string.IsNullOrEmpty(m_parentBoneName))
            {
                Debug.LogWarningFormat("prefab:{0} boneName1{1}", m_weaponPrefab, m_parentBoneName);
                return;
            }
            dance.SetWeapon(m_weaponPrefab, m_parentBoneName);
        }

        protected override void Reverse(ActorDanceController dance)
        {
            // Removal runs even if Trigger returned early.
            dance.RemoveWeapon();
        }
    }
}
