/*
 * Describes one skill: its type and effect value, when and under what condition it triggers, and
 * when and under what conditions its effect applies, plus an IsActivated flag toggled through
 * Activate and Deactivate. The constructor takes flat arguments and builds the TriggerData and
 * EffectData parts from them.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ValdeNor.DanceBattle.Skill
{
    public class SkillData
    {
        public int SkillID { get; private set; }
        public string SkillName { get; private set; }
        public SkillType SkillType { get; private set; }
        public int SkillEffectValue { get; private set; }
        public TriggerData TriggerData { get; private set; }
        public EffectData EffectData { get; private set; }
        /// <summary>
        /// Starts false and changes only through Activate and Deactivate.
        /// </summary>
        public bool IsActivated { get; private set; }

        /// <summary>
        /// skillEffect becomes SkillEffectValue, which SkillController reads as a score bonus, a
        /// rate or an EvaluateType depending on SkillType.
        /// </summary>
        public SkillData(int skillID, string skillName, SkillType skillType, int skillEffect, Timing triggerTiming, Condition TriggerCondition, int triggerConditionValue,
                            Timing effectTiming, int effectTime, int[] effectConditions, int[] effectConditionValues)
        {
            SkillID = skillID;
            SkillName = skillName;
            SkillType = skillType;
            SkillEffectValue = skillEffect;
            TriggerData = new TriggerData(triggerTiming, TriggerCondition, triggerConditionValue);
            EffectData = new EffectData(effectTiming, effectTime, effectConditions, effectConditionValues);
        }

        public void Activate()
        {
            IsActivated = true;
        }

        public void Deactivate()
        {
            IsActivated = false;
        }
        ~SkillData()
        {
            SkillName = null;
            TriggerData = null;
            EffectData = null;
        }
    }

    public class TriggerData
    {
        public Timing TriggerTiming { get; private set; }
        public Condition TriggerCondition { get; private set; }
        public int TriggerConditionValue { get; private set;}

        public TriggerData(Timing trigger, Condition condition, int triggerConditionValue)
        {
            TriggerTiming = trigger;
            TriggerCondition = condition;
            TriggerConditionValue = triggerConditionValue;
        }

    }

    public class EffectData
    {
        public Timing EffectTiming { get; private set; }
        public int EffectTime { get; private set; }
        public Condition[] EffectConditions { get; private set; }
        public int[] EffectConditionValues { get; private set; }

        /// <summary>
        /// The two arrays are read as pairs by index, condition i with value i.
        /// </summary>
        public EffectData(Timing effectTiming, int effectTime, int[] effectConditions, int[] effectConditionValues)
        {
            EffectTiming = effectTiming;
            EffectTime = effectTime;
            // Enum.ToObject converts each integer without a range check, so codes outside
            // Condition's named values pass through; a null effectConditions makes Select throw
            // ArgumentNullException.
            EffectConditions = effectConditions.Select(condition => (Condition)Enum.ToObject(typeof(Condition), condition)).ToArray();
            EffectConditionValues = effectConditionValues;
        }
        ~EffectData()
        {
            EffectConditions = null;
            EffectConditionValues = null;
        }
    }
}
