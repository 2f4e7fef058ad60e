using System.Collections.Generic;
using WebRecorder.Common.Context;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// One rules file as read from its JSON: which application it serves and the rules, system
    /// messages, tables, field groups and section names used to describe actions in it.
    /// </summary>
    public class RulesFile
    {
        public ApplicationMatchCriteria ApplicationMatchCriteria { get; set; }
        public ApplicationInformation ApplicationInformation { get; set; }
        public List<RuleObject> Rules { get; set; }
        public List<SystemMessages> SystemMessages { get; set; }
        public List<TableIdentifier> TableIdentifiers { get; set; }
        public List<FieldsGrouping> FieldsGrouping { get; set; }
        public List<SectionDescriptionRule> SectionDescriptionRules { get; set; }
    }
}
