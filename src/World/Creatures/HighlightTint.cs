/*
 * Gives each creature a colour tint that signals what is happening to it. A static table, filled
 * by InitialiseSettingDictionary before any cause is applied, maps each cause to a colour, a style
 * and a period. Each frame, Update picks candidate causes from the selection mode and the
 * highlight filter and passes them to ApplyHighlight, which keeps the current cause unless the new
 * one compares lower. It then advances the highlight level according to the setting's style and
 * writes FinalTint, which CreatureList adds to each sprite's colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Which causes a creature to become highlighted.
    /// </summary>
    public class HighlightTint
    {
        /// <summary>
        /// The tint settings for each highlight cause.
        /// </summary>
        private static Dictionary<HighlightCause, HighlightTintSetting> settingDictionary;

        /// <summary>
        /// Settings have to  be added to the dictionary individually because they need different paramaters.
        /// </summary>
        public static void InitialiseSettingDictionary()
        {
            // Replaces any earlier table. AddSetting throws on a repeated cause, so each cause is
            // listed once.
            settingDictionary = new Dictionary<HighlightCause, HighlightTintSetting>();

            // The period's meaning depends on style. Instant subtracts it each update, so 0.01
            // fades over about 100 updates. Cycle multiplies creature age inside a sine,
            // Cumulative multiplies the level each update, and Constant ignores it.
            AddSetting(HighlightCause.TakingDamage, Color.Red, HighlightTintStyle.Instant, 0.01f);
            AddSetting(HighlightCause.Grazing, Color.Teal, HighlightTintStyle.Cycle, 5f);
            AddSetting(HighlightCause.Feeding, Color.Lime, HighlightTintStyle.Cycle, 10f);
            AddSetting(HighlightCause.BeingFed, Color.Lime, HighlightTintStyle.Instant, 0.01f);
            AddSetting(HighlightCause.BeingIrradiated, Color.Orange, HighlightTintStyle.Cumulative, 0.965f);
            AddSetting(HighlightCause.BeingSpliced, Color.Magenta, HighlightTintStyle.Instant, 0.01f);
            // A null colour makes the Constant style use customColour instead. Every entry of
            // another style has a colour, which Update reads through Colour.Value.
            AddSetting(HighlightCause.SpeciesHighlight, null, HighlightTintStyle.Constant, 1f);
            AddSetting(HighlightCause.StatHighlight, null, HighlightTintStyle.Constant, 1f);
            AddSetting(HighlightCause.SpeciesSelection, Color.Goldenrod, HighlightTintStyle.Constant, 1f);
            AddSetting(HighlightCause.SpeciesHalfSelection, new Color(100, 100, 100), HighlightTintStyle.Constant, 1f);
            AddSetting(HighlightCause.BeingCaptured, Color.Yellow, HighlightTintStyle.Instant, 0.01f);
            AddSetting(HighlightCause.BeingReleased, Color.Yellow, HighlightTintStyle.Instant, 0.01f);
        }

        private static void AddSetting(HighlightCause cause, Color? colour, HighlightTintStyle style, float period)
        {
            settingDictionary.Add(cause, new HighlightTintSetting(colour, style, period));
        }

        /// <summary>
        /// Any colour set by StatHightlight or SpeciesHighlight modes.
        /// </summary>
        private Vector3 customColour = Vector3.Zero;

        /// <summary>
        /// The settings for the creature's current tint.
        /// </summary>
        private HighlightTintSetting currentSetting = null;
        /// <summary>
        /// Starts as Inactive, which Update treats as no highlight and turns into a zero tint.
        /// </summary>
        private HighlightCause currentCause = HighlightCause.Inactive;

        /// <summary>
        /// The amount of highlight to display, from zero to one.
        /// </summary>
        private float highlightLevel = 0f;

        /// <summary>
        /// Update writes this for the species and stat-based filters. It is shown only by settings
        /// without their own colour.
        /// </summary>
        public Vector3 CustomColour
        {
            get { return customColour; }
            set { customColour = value; }
        }

        /// <summary>
        /// The actual tint to be applied to the creature.
        /// </summary>
        private Vector3 finalTint = Vector3.Zero;

        /// <summary>
        /// Rewritten at the end of every Update, so a value set from outside lasts only until the
        /// next call.
        /// </summary>
        public Vector3 FinalTint
        {
            get { return finalTint; }
            set { finalTint = value; }
        }

        public HighlightTint()
        {
        }

        /// <summary>
        /// Applies a highlight cause if it takes priority over the current one.
        /// </summary>
        public void ApplyHighlight(HighlightCause cause, bool onHit)
        {
            // Lower enum values take priority. A lower cause replaces the current one, and an
            // Instant style starts at full strength.
            if (cause < currentCause)
            {
                currentCause = cause;
                currentSetting = settingDictionary[currentCause];
                
                if (currentSetting.Style == HighlightTintStyle.Instant)
                    highlightLevel = 1f;
            }
            else
            {
                // If the cause is the same as the current, then the effect is extended.
                if (cause == currentCause)
                {
                    // A repeat of the current cause only restarts an Instant fade, and only when
                    // onHit is true. Other styles are left unchanged.
                    if (currentSetting != null)
                        if (currentSetting.Style == HighlightTintStyle.Instant && onHit)
                        {
                            highlightLevel = 1f;
                        }
                }
            }
        }

        /// <summary>
        /// Adds to the current highlight level.
        /// </summary>
        public void AddCumulative(float amount)
        {
            // There is no upper bound here. A Cumulative style then shrinks the level by its
            // period each update.
            highlightLevel += amount;
        }

        /// <summary>
        /// Sets the highlight to full strength.
        /// </summary>
        public void SetImpactTime()
        {
            // Restarts the level at full strength without changing the cause or its setting.
            highlightLevel = 1f;
        }

        /// <summary>
        /// Call this method on a creature once every frame.
        /// </summary>
        public void Update(Creature parent, Species selectedSpecies, Species semiSelectedSpecies, SelectionMode selectionMode, HighlightFilter highlightFilter)
        {
            if (highlightFilter.CurrentHighlightFilter == HighlightFilterType.None)
            {
                ApplyHighlight(HighlightCause.Inactive, false);
            }
            else
            {
                // Species selection mode takes precedence over the filter type. Half-selection and
                // selection may both apply, and ApplyHighlight keeps whichever compares lower.
                if(selectionMode == SelectionMode.Species)

                {
                        if (semiSelectedSpecies != null)
                            if (parent.species == semiSelectedSpecies)
                                ApplyHighlight(HighlightCause.SpeciesHalfSelection, false);

                        if (selectedSpecies != null)
                            if(parent.species == selectedSpecies)
                                ApplyHighlight(HighlightCause.SpeciesSelection, false);
                }
                else if (highlightFilter.CurrentHighlightFilter == HighlightFilterType.Default)
                {
                    // The first matching action wins. Being fed, spliced or hurt pass onHit only
                    // on the update where the action timer is exactly 1, which restarts the flash.
                    if (parent.CurrentAction == ActionType.BEING_IRRADIATED)
                        ApplyHighlight(HighlightCause.BeingIrradiated, false);
                    else if (parent.CurrentAction == ActionType.BEING_FED)
                        ApplyHighlight(HighlightCause.BeingFed, parent.CurrentActionTimer == 1f);

                    else if (parent.CurrentAction == ActionType.BEING_SPLICED)
                        ApplyHighlight(HighlightCause.BeingSpliced, parent.CurrentActionTimer == 1f);
                    else if (parent.CurrentAction == ActionType.OW)
                        ApplyHighlight(HighlightCause.TakingDamage, parent.CurrentActionTimer == 1f);
                    else if (parent.FiniteStateMachine == CreatureFSM.Eating)
                        ApplyHighlight(HighlightCause.Feeding, false);                    
                    else if (parent.CurrentAction == ActionType.GRAZING)
                    {
                        // Grazing is tinted only while displayGrazing is set.
                        if (parent.displayGrazing)
                            ApplyHighlight(HighlightCause.Grazing, false);
                        else
                            ApplyHighlight(HighlightCause.Inactive, false);
                    }
                    else
                        ApplyHighlight(HighlightCause.Inactive, false);
                }

                else if (highlightFilter.CurrentHighlightFilter == HighlightFilterType.Species)
                {
                    // customColour is set after the cause is applied, and the Constant style reads
                    // it later in the same update.
                    ApplyHighlight(HighlightCause.SpeciesHighlight, false);
                    customColour = parent.species.IDcolour;
                }
                else if (highlightFilter.CurrentHighlightFilter == HighlightFilterType.StatBased)
                {
                    ApplyHighlight(HighlightCause.StatHighlight, false);
                    // Values outside the range are recorded into the current min and max, but the
                    // colour uses the previous frame's range, so a new extreme is clamped to its
                    // end of it.
                    float stat = parent.GetStat(highlightFilter.CurrentHighlightStat).GetValue(5);
                    if (stat < highlightFilter.minHighlight)
                        highlightFilter.minHighlight = stat;
                    if (stat > highlightFilter.maxHighlight)
                        highlightFilter.maxHighlight = stat;

                    // If the previous range is empty (all values alike), the value sits in its
                    // middle.
                    float range = highlightFilter.oldMaxHighlight - highlightFilter.oldMinHighlight;
                    float relativeValue = range > 0 ? MathHelper.Clamp((stat - highlightFilter.oldMinHighlight) / range, 0f, 1f) : 0.5f;

                    // Three tents, each falling to zero one third away from its centre at 0, 0.5
                    // and 1. For example, 0.25 gives blue 0.25, green 0.25 and red 0, which
                    // normalise to a colour of (0, 0.5, 0.5).
                    float blueness = MathHelper.Clamp((1f - (Math.Abs(relativeValue - 0f)) * 3f), 0f, 1f);
                    float greenness = MathHelper.Clamp((1f - (Math.Abs(relativeValue - 0.5f)) * 3f), 0f, 1f);
                    float redness = MathHelper.Clamp((1f - (Math.Abs(relativeValue - 1f)) * 3f), 0f, 1f);

                    // Between zero and one at least one tent is above zero, so the total is too.
                    float total = blueness + greenness + redness;

                    // Normalising makes the channels sum to one, so 0.5 gives pure green and 1
                    // pure red.
                    blueness = blueness / total;
                    greenness = greenness / total;
                    redness = redness / total;

                    customColour = new Vector3(redness, greenness, blueness);
                }



            }

            // Constant and Cycle clear the cause after one update, so they show only while
            // reapplied each frame. Instant and Cumulative persist until their level drops below a
            // threshold.
            if (currentCause != HighlightCause.Inactive)
            {
                switch (currentSetting.Style)
                {
                    case HighlightTintStyle.Constant:
                        highlightLevel = 1f;
                        if (currentSetting.Colour.HasValue)
                            finalTint = currentSetting.Colour.Value * highlightLevel;
                        else
                            finalTint = customColour * highlightLevel;

                        currentCause = HighlightCause.Inactive;
                        currentSetting = null;
                        break;
                    case HighlightTintStyle.Instant:
                        // The level drops by the period each update, and the cause ends on the
                        // update it goes below zero.
                        highlightLevel -= currentSetting.Period;
                        finalTint = currentSetting.Colour.Value * highlightLevel;

                        if (highlightLevel < 0f)
                        {
                            currentCause = HighlightCause.Inactive;
                            currentSetting = null;
                        }
                        break;
                    case HighlightTintStyle.Cycle:
                        // (sin + 1) × 0.3333 keeps the level between 0 and about 0.67, pulsing as
                        // the creature ages.
                        highlightLevel = (float)(Math.Sin((parent.Age * currentSetting.Period)) + 1) *0.3333f;
                        finalTint = currentSetting.Colour.Value * highlightLevel;

                        currentCause = HighlightCause.Inactive;
                        currentSetting = null;
                        break;
                    case HighlightTintStyle.Cumulative:
                        // Starting from 1 with a period of 0.965, the level falls below 0.1 after
                        // 65 updates, since 0.965^65 ≈ 0.099.
                        highlightLevel *= currentSetting.Period;
                        finalTint = currentSetting.Colour.Value * highlightLevel;

                        if (highlightLevel < 0.1f)
                        {
                            currentCause = HighlightCause.Inactive;
                            currentSetting = null;
                        }
                        break;
                }
            }
            else
            {
                // Without a cause the tint is cleared, so no colour lingers from an earlier
                // highlight.
                finalTint = Vector3.Zero;
            }

        }
    }
}
