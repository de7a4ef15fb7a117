/*
 * Serialized skill record whose values are all codes and numbers, read back through getter-only
 * properties. dance/play embeds it both in the user's selected dancers and in each rival dancer.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// The skill a dancer uses in a dance battle.
    /// </summary>
    [Serializable]
    public class UseSkillData
    {
        [SerializeField] private int skill_id;
        [SerializeField] private string skill_name;
        [SerializeField] private int skill_type;
        [SerializeField] private int trigger_timing;
        [SerializeField] private int trigger_condition;
        [SerializeField] private int trigger_condition_value;
        [SerializeField] private int effect_timing;
        [SerializeField] private int effect_time;
        [SerializeField] private int skill_effect;
        /// <summary>
        /// Both arrays are returned by reference from their getters, so a caller that writes to an
        /// element changes this record for every other reader.
        /// </summary>
        [SerializeField] private int[] effect_conditions;
        [SerializeField] private int[] effect_condition_values;

        public int SkillId => this.skill_id;
        public string SkillName => this.skill_name;
        public int SkillType => this.skill_type;
        public int TriggerTiming => this.trigger_timing;
        public int TriggerCondition => this.trigger_condition;
        public int TriggerConditionValue => this.trigger_condition_value;
        public int EffectTiming => this.effect_timing;
        public int EffectTime => this.effect_time;
        public int SkillEffect => this.skill_effect;
        public int[] EffectConditions => this.effect_conditions;
        public int[] EffectConditionValues => this.effect_condition_values;
    }
}
