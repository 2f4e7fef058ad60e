using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder;
using System;
using System.Collections.Generic;
using System.Linq;
using WebRecorder.Common.Context;

namespace TelraVan.Rules
{
    /// <summary>
    /// Determines whether a single instruction variable should be displayed as editable (click-to-open-editor).
    /// </summary>
    public static class InstructionEditabilityChecker
    {
        private const string InputVariable = "input";
        private const string SelectedValueVariable = "selectedValue";

        /// <summary>
        /// Returns true if the parameter should be editable, or null if it cannot be determined (caller uses default).
        /// </summary>
        /// <param name="variableName">The variable name to check.</param>
        /// <param name="messageParameter">The parameter that uses this variable.</param>
        /// <param name="rule">The rule selected for this event (may be null).</param>
        /// <param name="domElementText">The clicked element's text (InnerText) for the ELEMENT_TEXT check; optional.</param>
        /// <param name="subType">The instruction subtype; CAPTURE_ELEMENT makes the value non-editable.</param>
        /// <returns>True = editable, false = non-editable, null = undetermined (preserve existing default).</returns>
        public static bool? DetermineIsEditable(string variableName, WebActionMessageParameter messageParameter,
                                               RuleObject rule, string domElementText,
                                               PlayableScriptInstructionSubType? subType)
        {
            // A null result lets the caller keep its own default, so a missing variable name or
            // rule never forces a decision either way.
            if (string.IsNullOrEmpty(variableName) || rule == null)
            {
                return null;
            }

            // Step 1: Authoritative labels matching
            var label = rule.Labels?.FirstOrDefault(l => l.LabelName == variableName);
            if (label?.IsEditable != null)
            {
                return label.IsEditable.Value;
            }

            // Step 2: Exclude capture element instructions - value is derived from captured element, not user input
            if (subType == PlayableScriptInstructionSubType.CAPTURE_ELEMENT)
            {
                return false;
            }

            // Step 3: Prioritize 'input' and 'selectedValue' variables
            if (variableName == InputVariable || variableName == SelectedValueVariable)
            {
                return true;
            }

            // Step 4: ELEMENT_TEXT rule - when recorded value equals the clicked element's text, treat as element text and non-editable
            if (IsElementText(messageParameter?.Value, domElementText))
            {
                return false;
            }

            // Step 5: Selector usage - if not used in selectors, treat as potentially arbitrary user input
            return !IsUsedInRuleSelectors(variableName, rule.Selectors);
        }

        /// <summary>
        /// Returns true when the recorded value equals the clicked element's text (InnerText),
        /// meaning the value is derived from the element label rather than user input.
        /// </summary>
        private static bool IsElementText(string value, string domElementText)
        {
            // Blank or whitespace-only values never count as element text, so they fall through to
            // the selector check.
            return !string.IsNullOrWhiteSpace(value)
                && !string.IsNullOrWhiteSpace(domElementText)
                && value.Trim().Equals(domElementText.Trim(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true if the placeholder {variableName} appears in any of the rule's XPath selectors.
        /// </summary>
        private static bool IsUsedInRuleSelectors(string variableName, List<string> selectors)
        {
            string placeholder = "{" + variableName + "}";
            // With no selectors the variable counts as unused, which makes it editable.
            if (selectors == null)
            {
                return false;
            }
            return selectors.Any(s => s != null && s.Contains(placeholder));
        }
    }
}
