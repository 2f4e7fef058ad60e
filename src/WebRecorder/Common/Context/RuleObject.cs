/*
 * A settable bag of data for one web-recording rule: its XPath match, labels, event type, delays
 * and selectors, with several flags kept as strings. IsForceNotInTable turns the ForceNotInTable
 * string into a bool. The copy constructor copies only some of the properties.
 */
using System;
using System.Collections.Generic;

namespace WebRecorder.Common.Context
{
	public class RuleObject
	{
		public String Description { get; set; }
		public String Comment { get; set; }
		public String XpathMatchExpression { get; set; }
		public String DisplayString { get; set; }
		public List<TelraVan.WebRecorder.Context.LabelPath> Labels { get; set; }
		public String EventType { get; set; }
		public String NavigationFlag { get; set; }
		public String MessageId { get; set; }
		public String RuleId { get; set; }
		public TelraVan.WebRecorder.Context.TypeControl TypeControl { get; set; }
		public Boolean IsLookupOpen { get; set; }
		public Boolean IsLookupSelectValue { get; set; }
		public String IgnoreRule { get; set; }
		public String DevKey { get; set; }
		public String StepBreak { get; set; }
		public String ActionClose { get; set; }
		public String PartialXpathForFindSibling { get; set; }
		public Int32 DelaySecondsBefore { get; set; }
		public Int32 DelaySecondsAfter { get; set; }
		public bool RunByJs { get; set; }
		public String ForceNotInTable { get; set; }
		public String IsExecutable { get; set; }
		public List<String> Selectors { get; set; }

		/// <summary>
		/// Null, or any text other than "True" in any letter case, gives false. For example, "TRUE"
		/// gives true and "yes" gives false.
		/// </summary>
		public bool IsForceNotInTable
		{
			get
			{
				if (ForceNotInTable == null)
				{
					return false;
				}
				return string.Equals(ForceNotInTable, bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		/// <summary>
		/// Copies a subset of the properties. PartialXpathForFindSibling, both delays, RunByJs,
		/// Selectors and the two IsLookup flags keep their defaults. Labels refers to the same list
		/// as the source, and a null rule throws NullReferenceException.
		/// </summary>
		public RuleObject(RuleObject rule)
		{
			this.Comment = rule.Comment;
			this.Description = rule.Description;
			this.DisplayString = rule.DisplayString;
			this.EventType = rule.EventType;
			this.ForceNotInTable = rule.ForceNotInTable;
			this.IgnoreRule = rule.IgnoreRule;
			this.DevKey = rule.DevKey;
			this.StepBreak = rule.StepBreak;
			this.ActionClose = rule.ActionClose;
			this.Labels = rule.Labels;
			this.MessageId = rule.MessageId;
			this.NavigationFlag = rule.NavigationFlag;
			this.RuleId = rule.RuleId;
			this.XpathMatchExpression = rule.XpathMatchExpression;
			this.TypeControl = rule.TypeControl;
			this.IsExecutable = rule.IsExecutable;
		}
		public RuleObject()
		{}
	}
}
