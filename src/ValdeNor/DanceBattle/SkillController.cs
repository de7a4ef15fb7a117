/*
 * Connects one team's skill to the evaluation calculator. Init picks a branch by skill type,
 * trigger timing and condition, and plugs matching handlers into the calculator's delegate slots.
 * The calculator then calls an activation handler when its event occurs and an effect handler to
 * apply the skill. Activation handlers test the trigger condition through Check and set
 * IsActivated. Effect handlers test the effect conditions, then add score, change an evaluation or
 * set a rhythm rate; on success the player's board is shown. Join, if used, must run before Init,
 * which reads teamID and the calculator.
 */
using UnityEngine;
using ValdeNor.DanceBattle.Skill;
using ValdeNor.DanceBattle.Note;
using DG.Tweening;
using ValdeNor.DanceBattle.UI;
using CRI.Adx2;

namespace ValdeNor.DanceBattle
{
    public class SkillController : MonoBehaviour
    {
        [SerializeField] private TeamID teamID;
        public TeamID TeamID => teamID;
        [SerializeField] private SkillBoard skillBoard;
        [SerializeField] private EvaluateCalculator evaluateController;
        /// <summary>
        /// Sound cue played by Show.
        /// </summary>
        private const string triggerLabel = "SE_DANCE_SKILL_HATSU";

        private TeamRhythmParam rhythmParam;

        private SkillData skill;

        /// <summary>
        /// Extra step run right after activation; set only by the Init branch that matched.
        /// </summary>
        private System.Action OnActivate;

        /// <summary>Joins the controller to its team and the team's calculator, as the scene did.</summary>
        public SkillController Join(TeamID teamID, EvaluateCalculator calculator)
        {
            this.teamID = teamID;
            evaluateController = calculator;
            return this;
        }

        public void Init(CommonEnums.CharacterID characterID, SkillData skill)
        {
            if (teamID == ValdeNor.DanceBattle.TeamID.Player)
            {
                skillBoard.SetCharacterSprite(characterID);
            }

            this.skill = skill;

            // Teams other than Player and Rival get default, leaving rhythmParam null.
            rhythmParam = (teamID == ValdeNor.DanceBattle.TeamID.Player)
                                            ? RhythmGameManager.PlayerRhythmParam
                                            : (teamID == ValdeNor.DanceBattle.TeamID.Rival)
                                                ? RhythmGameManager.RivalRhythmParam
                                                : default;

            // Each registration uses plain assignment, replacing any handler already in that slot
            // on the calculator; combinations of type, trigger and condition not listed here
            // register nothing and leave OnActivate unset.
            if (this.skill.SkillType == SkillType.Score)
            {
                if (this.skill.TriggerData.TriggerTiming == Timing.Evaluate)
                {
                    if (this.skill.TriggerData.TriggerCondition == Condition.Combo)
                    {
                        evaluateController.ActivateInComboSkill = ActivateInComboSkill;
                        OnActivate = () => { };

                        // Only when the effect happens at another timing does the calculator get a
                        // separate effect handler; with the same timing ActivateInComboSkill
                        // applies the effect itself.
                        if (this.skill.TriggerData.TriggerTiming != this.skill.EffectData.EffectTiming)
                        {
                            if (this.skill.EffectData.EffectTiming != Timing.Evaluate)
                            {
                                evaluateController.InEffectComboSkill = InEffectComboSkill;
                            }
                        }
                    }
                }
                else if (this.skill.TriggerData.TriggerTiming == Timing.ChangeAudience)
                {
                    if (this.skill.TriggerData.TriggerCondition == Condition.Probability)
                    {
                        evaluateController.ActivateInChangeAudienceSkill = ActivateInChangeAudienceSkill;
                        OnActivate = () =>
                        {
                            if (TeamID == TeamID.Player && !DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)
                                Show();
                        };

                        // The per-note score bonus is wired only when the effect timing is
                        // AddScore.
                        if (this.skill.EffectData.EffectTiming == Timing.AddScore)
                        {
                            evaluateController.InEffectNoteEvaluateBonus = InEffectNoteEvaluateBonus;
                        }
                    }
                }
            }
            else if (this.skill.SkillType == SkillType.Evaluate)
            {
                if (this.skill.TriggerData.TriggerTiming == Timing.Evaluate)
                {
                    evaluateController.ActivateInChangeEvaluateSkill = ActivateInChangeEvaluateSkill;
                    OnActivate = () => { };

                    if (this.skill.EffectData.EffectTiming == Timing.Evaluate)
                    {
                        evaluateController.InEffectChangeEvaluateSkill = InEffectChangeEvaluateSkill;
                    }
                }
            }
            else if (this.skill.SkillType == SkillType.Voltage)
            {
                if (this.skill.TriggerData.TriggerTiming == Timing.ChangeAudience)
                {
                    if (this.skill.TriggerData.TriggerCondition == Condition.Probability)
                    {
                        // Activation and effect are chained into one handler, so they run in this
                        // order on each audience change.
                        evaluateController.ActivateInChangeAudienceSkill = () =>
                        {
                            ActivateInChangeAudienceSkill();
                            InEffectVoltageUp();
                        };

                        OnActivate = () =>
                        {
                            // Holds until the next audience change, where
                            // ActivateInChangeAudienceSkill resets it to 0 before rolling again.
                            rhythmParam.AddtionalKillerTrickValueRate = skill.SkillEffectValue;

                            if (TeamID == TeamID.Player && !DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)
                                Show();
                        };
                    }
                }
            }
            else if (this.skill.SkillType == SkillType.EvaluateWidth)
            {
                if (this.skill.TriggerData.TriggerTiming == Timing.ChangeAudience)
                {
                    if (this.skill.TriggerData.TriggerCondition == Condition.Probability)
                    {
                        evaluateController.ActivateInChangeAudienceSkill = () =>
                        {
                            ActivateInChangeAudienceSkill();
                            InEffectEvaluateWidthUp();
                        };

                        OnActivate = () =>
                        {
                            // Same lifetime as the killer-trick rate: cleared and rolled again on
                            // each audience change.
                            rhythmParam.AddtionalEvaluateWidthRate = skill.SkillEffectValue;

                            if (TeamID == TeamID.Player && !DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)
                                Show();
                        };
                    }
                }
            }
        }

        private void ActivateInComboSkill(int comboCount)
        {
            // With equal timings the skill activates on every call, and InEffectComboSkill decides
            // from the combo count whether to add score. Otherwise this only sets the flag once
            // the trigger condition passes, and the calculator's separate effect handler adds
            // score later.
            if (skill.TriggerData.TriggerTiming == skill.EffectData.EffectTiming)
            {
                skill.Activate();
                OnActivate();
                InEffectComboSkill(comboCount);
            }
            else
            {
                if (Check(skill.TriggerData.TriggerCondition, skill.TriggerData.TriggerConditionValue, comboCount))
                {
                    skill.Activate();
                }
            }
        }
        private void ActivateInChangeEvaluateSkill(EvaluateType evaluate)
        {
            // For an enum, GetHashCode yields its underlying integer, so TriggerConditionValue is
            // compared with the evaluation's numeric value.
            if (Check(skill.TriggerData.TriggerCondition, skill.TriggerData.TriggerConditionValue, evaluate.GetHashCode()))
            {
                skill.Activate();
                OnActivate();
            }
        }

        private void ActivateInChangeAudienceSkill()
        {
            // Every audience change first clears the previous activation and both rate bonuses, so
            // an effect lasts one audience period at most.
            skill.Deactivate();
            ResetRelativeAudience();

            if (Check(skill.TriggerData.TriggerCondition, skill.TriggerData.TriggerConditionValue))
            {
                skill.Activate();
                OnActivate();
            }
        }

        private void ResetRelativeAudience()
        {
            rhythmParam.AddtionalKillerTrickValueRate = 0;
            rhythmParam.AddtionalEvaluateWidthRate = 0;
        }

        private void InEffectComboSkill(int comboCount)
        {
            if (skill.IsActivated)
            {
                bool checkResult = false;
                // Same timing: the trigger condition doubles as the effect condition. Different
                // timing: every effect condition must pass, and the loop stops at the first
                // failure. An empty condition list leaves checkResult false and adds nothing.
                if (skill.TriggerData.TriggerTiming == skill.EffectData.EffectTiming)
                {
                    checkResult = Check(skill.TriggerData.TriggerCondition, skill.TriggerData.TriggerConditionValue, comboCount);
                }
                else
                {
                    for (var i = 0; i < skill.EffectData.EffectConditions.Length; i++)
                    {
                        checkResult =
                            Check(skill.EffectData.EffectConditions[i], skill.EffectData.EffectConditionValues[i], comboCount);

                        if (!checkResult)
                            break;
                    }
                }

                if (checkResult)
                {
                    var addtionalScore = skill.SkillEffectValue;
                    if (TeamID == TeamID.Player && !DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)
                        Show();
                    // Score is added for either team; only the board display is limited to the
                    // player.
                    evaluateController.AddScore(addtionalScore);
                }
            }
        }

        private EvaluateType InEffectChangeEvaluateSkill(EvaluateType evaluate)
        {
            // Returns the input unchanged unless the skill is active and every effect condition
            // passes.
            var changedEvaluateType = evaluate;
            if (skill.IsActivated)
            {
                if (skill.EffectData.EffectTiming == Timing.Evaluate)
                {
                    bool checkResult = false;
                    for (var i = 0; i < skill.EffectData.EffectConditions.Length; i++)
                    {
                        checkResult =
                            Check(skill.EffectData.EffectConditions[i], skill.EffectData.EffectConditionValues[i], evaluate.GetHashCode());

                        if (!checkResult)
                            break;
                    }

                    if (checkResult)
                    {
                        // The effect value is cast straight to an EvaluateType, replacing the
                        // evaluation passed in.
                        changedEvaluateType = (EvaluateType)skill.SkillEffectValue;
                        if (TeamID == TeamID.Player && !DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)
                            Show();
                    }
                }

                // With trigger and effect both at Evaluate, the skill is spent after one
                // evaluation, whether or not its conditions passed.
                if (skill.TriggerData.TriggerTiming == skill.EffectData.EffectTiming)
                {
                    skill.Deactivate();
                }
            }

            return changedEvaluateType;
        }

        private void InEffectNoteEvaluateBonus(EvaluateType evaluate)
        {
            if (skill.IsActivated)
            {
                bool checkResult = false;
                for (var i = 0; i < skill.EffectData.EffectConditions.Length; i++)
                {
                    checkResult =
                        Check(skill.EffectData.EffectConditions[i], skill.EffectData.EffectConditionValues[i], evaluate.GetHashCode());

                    if (!checkResult)
                        break;
                }

                // Adds the bonus without showing the board.
                if (checkResult)
                {
                    var addtionalScore = skill.SkillEffectValue;
                    evaluateController.AddScore(addtionalScore);
                }
            }
        }

        private void InEffectVoltageUp()
        {
            if (skill.IsActivated)
            {
                bool checkResult = false;
                for (var i = 0; i < skill.EffectData.EffectConditions.Length; i++)
                {
                    checkResult =
                        Check(skill.EffectData.EffectConditions[i], skill.EffectData.EffectConditionValues[i]);

                    if (!checkResult)
                        break;
                }

                if (checkResult)
                {
                }
            }
        }

        private void InEffectEvaluateWidthUp()
        {
            if (skill.IsActivated)
            {
                bool checkResult = false;
                for (var i = 0; i < skill.EffectData.EffectConditions.Length; i++)
                {
                    checkResult =
                        Check(skill.EffectData.EffectConditions[i], skill.EffectData.EffectConditionValues[i]);

                    if (!checkResult)
                        break;
                }

                if (checkResult)
                {
                }
            }
        }

        /// <summary>
        /// currentValue is 0 when omitted, as in the audience-change checks; conditions not named
        /// in the switch, and Timer, return false.
        /// </summary>
        private bool Check(Condition condition, int compareValue, int currentValue = default)
        {
            bool result = false;

            switch (condition)
            {
                case Condition.None:
                case Condition.Always:

                    result = true;

                    break;

                case Condition.Probability:

                    // compareValue is a percentage against an integer roll from 0 to 99. A value
                    // of 30 passes on rolls 0 to 30, 31 chances in 100, and 99 or more always
                    // passes.
                    result = (compareValue) >= UnityEngine.Random.Range(0, 100);

                    break;

                case Condition.Timer:

                    break;

                case Condition.Combo:
                    // A 0 interval is replaced by 10 before the modulo, so it cannot divide by
                    // zero.
                    if (compareValue == 0)
                    {
                        compareValue = 10;
                        Debug.LogWarning("0除算しようとしてる");
                    }

                    // True on every multiple of compareValue. With 10, combos 10, 20 and 30 pass,
                    // 15 does not, and 0 fails the first test.
                    result = currentValue >= compareValue
                        && (currentValue % compareValue == 0);
                    break;

                case Condition.Evaluate:

                    result = currentValue == compareValue;
                    break;
            }

            return result;
        }

        private void Show()
        {
            // Nothing shows when UI is hidden or the battle comes from the story. While the
            // rival's killer trick is preparing or running, the sound is skipped but the board
            // still appears.
            if (!DanceBattleMain.ShowUI || DanceBattleUtility.DanceBattle.FromStory) return;

            var skillValue = 0;
            if (!DanceBattleMain.IsRivalKillerTrickPrepareOrDoing)
                SoundManager.PlaySe(triggerLabel);
            skillBoard.Active(skillValue, skill.SkillName);
        }

        private void OnDestroy()
        {
            rhythmParam = null;
            skill = null;
        }
    }
}
