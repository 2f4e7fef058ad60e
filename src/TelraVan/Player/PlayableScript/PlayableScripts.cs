using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Newtonsoft.Json;
using NLog;
using TelraVan.Player.Expression;
using WeltaRa.ExpressionResolver.Cyvovel;
using WeltaRa.Log;
using WeltaRa.System;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Represents SAP connection data.
    /// </summary>
    [Serializable]
    public class SAPConnectionData
    {
        /// <summary>
        /// Gets or sets the SAP user name.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the SAP password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the SAP language code.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the SAP client number.
        /// </summary>
        public string Client { get; set; }

        /// <summary>
        /// Gets or sets the SAP system ID.
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// Gets or sets the IP address of the SAP application server.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets the port number of the SAP application server.
        /// </summary>
        public string Port { get; set; }
    }

    /// <summary>
    /// Identifies which option initiated a smart boosting regex check.
    /// </summary>
    [Serializable]
    public class SmartCutOptions
    {
        public SmartCutOptionType CheckboxId { get; set; }
        public string CheckboxValue { get; set; }
        public BeforeAfterIndication? CheckboxBeforeAfterIndication { get; set; }
        public string FinalValue { get; set; }
        public string RegexAiPrompt { get; set; }
    }

    /// <summary>
    /// Provides helper methods for evaluating match operators between recorded and actual values.
    /// </summary>
    public static class MatchOperatorHelper
    {
        /// <summary>
        /// Removes wrapping single quotes when the value is fully quoted (for example: 'abc' -> abc).
        /// </summary>
        public static string StripSurroundingSingleQuotes(string value)
        {
            if (value == null)
            {
                return value;
            }

            // Strings shorter than two characters or not wrapped in single quotes at both ends
            // come back unchanged, so a lone "'" is never treated as quoted.
            if ((value.Length < 2) || !value.StartsWith("'") || !value.EndsWith("'"))
            {
                return value;
            }

            var unwrapped = value.Substring(1, value.Length - 2).Trim();

            // If only whitespace sits between the quotes ("''" or "'  '"), the original quoted
            // text is kept instead of collapsing to empty; otherwise the inner text is trimmed, so
            // "' abc '" becomes "abc".
            return unwrapped.Length > 0 ? unwrapped : value;
        }

        /// <summary>
        /// Determines whether the recorded value matches the provided value based on the match operator.
        /// </summary>
        /// <param name="recordedValue">The recorded value used as the comparison baseline.</param>
        /// <param name="playValue">The current value being evaluated.</param>
        /// <param name="op">The match operator to apply.</param>
        /// <returns>True if the match operator returns a successful match; otherwise false.</returns>
        public static bool MatchValues(string recordedValue, string playValue, MatchOperator op)
        {
            // Null on either side is treated as empty, so a null recorded value matches an empty
            // actual value under Equals. An empty recorded value always satisfies StartsWith,
            // EndsWith and Contains, and never satisfies NotContains.
            var recorded = recordedValue ?? string.Empty;
            var actual = playValue ?? string.Empty;

            // Recorded is the pattern and actual is the text searched, so StartsWith means the
            // played value begins with the recorded one. Every comparison is ordinal and
            // case-sensitive, and any operator not listed falls back to exact equality.
            return op switch
            {
                MatchOperator.Equals => recorded == actual,
                MatchOperator.NotEquals => recorded != actual,
                MatchOperator.StartsWith => actual.StartsWith(recorded, StringComparison.Ordinal),
                MatchOperator.EndsWith => actual.EndsWith(recorded, StringComparison.Ordinal),
                MatchOperator.Contains => actual.Contains(recorded, StringComparison.Ordinal),
                MatchOperator.NotContains => !actual.Contains(recorded, StringComparison.Ordinal),
                _ => recorded == actual
            };
        }
    }

    /// <summary>
    /// Represents the data structure for a table.
    /// </summary>
    [Serializable]
    public class TableData
    {
        // Parameterless constructor is required for serialization

        public TableData() { }

        /// <summary>
        /// Copy constructor. The four list properties are copied into new lists so edits to the
        /// copy do not reach the source, while TreeHierarchy is rebuilt field by field. The backing
        /// fields are copied directly so a list-derived getter value is not frozen into the scalar
        /// field. IgnoreMissingCells, RetryScrollBeginOfTable and OriginalSapGuiTableType are not
        /// copied and keep their initializer defaults.
        /// </summary>
        public TableData(TableData tableData)
        {
            TableXpath = tableData.TableXpath;
            RecordHeaderXpath = tableData.RecordHeaderXpath;
            PlayerHeaderXpath = tableData.PlayerHeaderXpath;
            _recordRowXpath = tableData._recordRowXpath;
            PlayerRowXpath = tableData.PlayerRowXpath;
            CountRowsXpath = tableData.CountRowsXpath;
            ElementInsideCellXpath = tableData.ElementInsideCellXpath;
            ConditionOnCellWrongMatch = tableData.ConditionOnCellWrongMatch;
            PlayerRowIdColumnXpath = tableData.PlayerRowIdColumnXpath;
            RowExtensionXpath = tableData.RowExtensionXpath;
            RowGroupingAttribute = tableData.RowGroupingAttribute;
            CellsByGroupingXpath = tableData.CellsByGroupingXpath;
            LastRowXpath = tableData.LastRowXpath;
            PrecedingRowsXpath = tableData.PrecedingRowsXpath;
            TableRowXpath = tableData.TableRowXpath;
            FiltersXpath = tableData.FiltersXpath;
            SendFiltersButtons = tableData.SendFiltersButtons;
            AttrCountRowsInTable = tableData.AttrCountRowsInTable;
            ShouldSub1FromCount = tableData.ShouldSub1FromCount;
            AttrIndexInRow = tableData.AttrIndexInRow;
            AttrRealIndexInRow = tableData.AttrRealIndexInRow;
            RowFromCellXpath = tableData.RowFromCellXpath;
            IdColumnXpath = tableData.IdColumnXpath;
            DefaultIdColumnOrder = tableData.DefaultIdColumnOrder;
            ShouldReturnFirstRow = tableData.ShouldReturnFirstRow;
            ShouldClickOnCell = tableData.ShouldClickOnCell;
            ShouldIgnoreSelectedCellOnRowCompare = tableData.ShouldIgnoreSelectedCellOnRowCompare;
            FindRowStrategy = tableData.FindRowStrategy;
            HeaderDisplayTextOnly = tableData.HeaderDisplayTextOnly;
            RemoveFirstColumn = tableData.RemoveFirstColumn;
            RemoveFirstColumnIfNodesNotFound = tableData.RemoveFirstColumnIfNodesNotFound;
            AUTHasCombobox = tableData.AUTHasCombobox;
            _getCellsInARow = tableData._getCellsInARow;
            NonPersistedIdCellsXpath = tableData.NonPersistedIdCellsXpath;
            NonPersistedRowByIndexXpath = tableData.NonPersistedRowByIndexXpath;
            TableType = tableData.TableType;
            CellsToIncludeInCompare = tableData.CellsToIncludeInCompare;
            SelectedCellXPath = tableData.SelectedCellXPath;
            ShouldIncludeEmptyHeaders = tableData.ShouldIncludeEmptyHeaders;
            ScrollHorizontally = tableData.ScrollHorizontally;
            ScrollVertically = tableData.ScrollVertically;
            DataInSameCellIdChangesOnScroll = tableData.DataInSameCellIdChangesOnScroll;
            ScrollbarXpath = tableData.ScrollbarXpath;
            ScrollToTopWithoutRowIndex = tableData.ScrollToTopWithoutRowIndex;
            FindRowNumber = tableData.FindRowNumber;
            KeyColumnMode = tableData.KeyColumnMode;
            TableName = tableData.TableName;
            ShouldHeaderStartIndex = tableData.ShouldHeaderStartIndex;
            SapGuiTableType = tableData.SapGuiTableType;
            ComponentTypeXpath = tableData.ComponentTypeXpath;
            ComponentType = tableData.ComponentType;
            CyvovelEventCheckXpath = tableData.CyvovelEventCheckXpath;
            UseSelenium = tableData.UseSelenium;
            UseElementInsideCellXpathFromRecording = tableData.UseElementInsideCellXpathFromRecording;
            WaitTimeAfterScrolling = tableData.WaitTimeAfterScrolling;
            CheckDataFrequencyOnScrolling = tableData.CheckDataFrequencyOnScrolling;
            MaxStaleAttempts = tableData.MaxStaleAttempts;
            UseJavascriptForTextExtraction = tableData.UseJavascriptForTextExtraction;
            UseLabelForRowFind = tableData.UseLabelForRowFind;
            ParentTableXpath = tableData.ParentTableXpath;
            titleAsTextXpath = tableData.titleAsTextXpath;
            AttrIndexOfHeaderToSortXpath = tableData.AttrIndexOfHeaderToSortXpath;
            ShouldGoToUpperNode = tableData.ShouldGoToUpperNode;
            FindInputStrategy = tableData.FindInputStrategy;
            RemoveHiddenChildren = tableData.RemoveHiddenChildren;
            RequiredGetInputValue = tableData.RequiredGetInputValue;
            ScrollNumber = tableData.ScrollNumber;
            ExcludeStringFromColumnsOnComparisonRegex = tableData.ExcludeStringFromColumnsOnComparisonRegex;
            TextFromInnerElementInCell = tableData.TextFromInnerElementInCell;
            ColumnSelectionMode = tableData.ColumnSelectionMode;
            SelectedColumnIndex = tableData.SelectedColumnIndex;
            RegexMatchingValuesReplacement = tableData.RegexMatchingValuesReplacement;
            IsPlaySelectedCell = tableData.IsPlaySelectedCell;
            ConcatInputValueToText = tableData.ConcatInputValueToText;
            // ToList throws if the source list was set to null, so these lists must stay non-null
            // on the source.
            RecordRowXpathList = tableData.RecordRowXpathList.ToList();
            GetCellsInARowList = tableData.GetCellsInARowList.ToList();
            RemoveHiddenChildrenConditions = tableData.RemoveHiddenChildrenConditions.ToList();
            TakeCellTextFromInnerElement = tableData.TakeCellTextFromInnerElement.ToList();

            if (tableData.TreeHierarchy != null)
            {
                TreeHierarchy = new TreeHierarchy
                {
                    OverridePlayerRowXpath = tableData.TreeHierarchy.OverridePlayerRowXpath,
                    UseTreeHierarchyCheckXpath = tableData.TreeHierarchy.UseTreeHierarchyCheckXpath,
                    FindHierarchyRowXpath = tableData.TreeHierarchy.FindHierarchyRowXpath,
                    FindHierarchyLevelXpath = tableData.TreeHierarchy.FindHierarchyLevelXpath,
                    FindHierarchyLevelAttribute = tableData.TreeHierarchy.FindHierarchyLevelAttribute,
                    IdentifyCurrentRowConditionXpath = tableData.TreeHierarchy.IdentifyCurrentRowConditionXpath,
                    FindParentXpath = tableData.TreeHierarchy.FindParentXpath,
                    IdentifyParentConditionXpath = tableData.TreeHierarchy.IdentifyParentConditionXpath,
                    LevelThreshold = tableData.TreeHierarchy.LevelThreshold
                };
            }
        }

        public string TableXpath { get; set; }
        public string RecordHeaderXpath { get; set; }
        public string PlayerHeaderXpath { get; set; }

        private string _recordRowXpath;

        public string RecordRowXpath
        {
            // A non-empty RecordRowXpathList takes precedence and is joined into one XPath union,
            // for example ["//tr[1]", "//tr[2]"] gives "//tr[1] | //tr[2]". The setter only writes
            // the fallback, so after setting this property the getter can still return a different
            // value.
            get => RecordRowXpathList.Count > 0 ? String.Join(" | ", RecordRowXpathList) : _recordRowXpath;
            set => _recordRowXpath = value;
        }

        public string PlayerRowXpath { get; set; }

        private string _countRowsXpath;

        public string CountRowsXpath
        {
            get { return _countRowsXpath; }
            set { _countRowsXpath = value; }
        }

        public string GetCountRowsXpath()
        {
            // With no configured value, every descendant tr of the context node is counted.
            return CountRowsXpath ?? ".//tr";
        }

        public string GetPrecedingRowsXpath()
        {
            // The default finds the rows before the row that contains the cyvovel-event element.
            return PrecedingRowsXpath ?? "//*[@cyvovel-event]/ancestor::tr[1]/preceding-sibling::tr";
        }

        public string ElementInsideCellXpath { get; set; }
        public string ConditionOnCellWrongMatch { get; set; }
        public string PlayerRowIdColumnXpath { get; set; }
        public string RowExtensionXpath { get; set; }
        public string RowGroupingAttribute { get; set; }
        public string CellsByGroupingXpath { get; set; }
        public string LastRowXpath { get; set; }
        public string PrecedingRowsXpath { get; set; }
        public string TableRowXpath { get; set; }
        public string FiltersXpath { get; set; }
        public string SendFiltersButtons { get; set; }
        public string AttrCountRowsInTable { get; set; }
        public string AttrIndexInRow { get; set; }
        public string AttrRealIndexInRow { get; set; }
        public string RowFromCellXpath { get; set; }
        public string IdColumnXpath { get; set; }
        public int? DefaultIdColumnOrder { get; set; }
        public bool ShouldClickOnCell { get; set; }
        public bool ShouldIgnoreSelectedCellOnRowCompare { get; set; }
        public FindRowStrategy FindRowStrategy { get; set; }
        public bool HeaderDisplayTextOnly { get; set; }
        public bool RemoveFirstColumn { get; set; }
        public string RemoveFirstColumnIfNodesNotFound { get; set; }
        public bool AUTHasCombobox { get; set; }

        // Xpath to filter cells in a row
        private string _getCellsInARow;

        public string GetCellsInARow
        {
            // Same rule as RecordRowXpath: a non-empty list wins over the scalar value and is
            // joined with " | ".
            get => GetCellsInARowList.Count > 0 ? String.Join(" | ", GetCellsInARowList) : _getCellsInARow;
            set => _getCellsInARow = value;
        }

        public string NonPersistedIdCellsXpath { get; set; }
        public string NonPersistedRowByIndexXpath { get; set; }

        public string TableType { get; set; }

        // Gets or sets the list of cells to include in data compare.
        public string CellsToIncludeInCompare { get; set; }
        public string SelectedCellXPath { get; set; }
        public bool ShouldIncludeEmptyHeaders { get; set; }

        public bool ScrollHorizontally { get; set; } = true;

        public bool ScrollVertically { get; set; } = true;

        public bool DataInSameCellIdChangesOnScroll { get; set; }

        public string ScrollbarXpath { get; set; }
        public bool ScrollToTopWithoutRowIndex { get; set; }

        public int FindRowNumber { get; set; } = 1;

        public KeyColumnMode KeyColumnMode { get; set; }

        public string TableName { get; set; }
        public bool ShouldHeaderStartIndex { get; set; }

        public SapGuiTableType SapGuiTableType { get; set; }

        private string _componentType = "Other";

        public string ComponentTypeXpath { get; set; }

        public string ComponentType
        {
            get => _componentType;
            set => _componentType = value;
        }

        public string CyvovelEventCheckXpath { get; set; }

        public bool UseSelenium { get; set; }
        public bool UseElementInsideCellXpathFromRecording { get; set; } = false;

        public int WaitTimeAfterScrolling { get; set; }

        public int CheckDataFrequencyOnScrolling { get; set; } = 8;

        public int RetryScrollBeginOfTable { get; set; } = 20;

        public int MaxStaleAttempts { get; set; } = 20;

        public bool UseJavascriptForTextExtraction { get; set; }
        public bool ShouldReturnFirstRow { get; set; } = true;

        public bool UseLabelForRowFind { get; set; }

        public string ParentTableXpath { get; set; }

        public string titleAsTextXpath { get; set; }

        public string AttrIndexOfHeaderToSortXpath { get; set; }

        /// <summary>
        /// Defaults to true, so an instance created without a value for this property subtracts one
        /// unless configured otherwise.
        /// </summary>
        public bool ShouldSub1FromCount { get; set; } = true;

        public bool ShouldGoToUpperNode { get; set; } = true;

        public FindInputStrategy FindInputStrategy { get; set; } = FindInputStrategy.Default;

        public bool RemoveHiddenChildren { get; set; }

        public bool RequiredGetInputValue { get; set; }

        public string ExcludeStringFromColumnsOnComparisonRegex { get; set; }

        public string TextFromInnerElementInCell { get; set; }

        /// <summary>
        /// These conditions are always placed ahead of the configured ones by
        /// GetRemoveHiddenChildrenConditions and cannot be removed through configuration.
        /// </summary>
        private static readonly string[] RequiredRemoveHiddenChildrenConditions =
        [
            ".//*[contains(@class, 'Hidden')]",
            ".//*[contains(@style, 'display:none') or contains(@style, 'display: none')]",
            ".//*[@aria-hidden='true']",
            ".//*[contains(@class, 'aria-hidden')]"
        ];

        public List<string> RecordRowXpathList { get; set; } = [];
        public List<string> GetCellsInARowList { get; set; } = [];

        /// <summary>
        /// Gets or sets the hidden node removal conditions.
        /// These XPaths define node matches that are treated as hidden and excluded before table processing.
        /// The following are always enforced as required removal conditions:
        /// - .//*[contains(@class, 'Hidden')]
        /// - .//*[contains(@style, 'display:none') or contains(@style, 'display: none')]
        /// - .//*[@aria-hidden='true']
        /// - .//*[contains(@class, 'aria-hidden')]
        /// </summary>
        public List<string> RemoveHiddenChildrenConditions { get; set; } = [];

        public int ScrollNumber { get; set; } = 1;

        public List<string> TakeCellTextFromInnerElement { get; set; } = [];

        public TreeHierarchy TreeHierarchy { get; set; }

        public SapGuiTableType OriginalSapGuiTableType { get; set; }

        /// <summary>
        /// Returns a new list holding the four required conditions followed by the configured ones,
        /// in that order, with no de-duplication. For example, two configured entries give six
        /// items. Changing the result does not alter RemoveHiddenChildrenConditions.
        /// </summary>
        public List<string> GetRemoveHiddenChildrenConditions()
        {
            var requiredCount = RequiredRemoveHiddenChildrenConditions.Length;
            var configuredCount = RemoveHiddenChildrenConditions.Count;

            var combined = new List<string>(requiredCount + configuredCount);
            // The buffer is sized before it is written through a span and then copied into the
            // list, and a null RemoveHiddenChildrenConditions would throw at the Count read.
            var buffer = new string[requiredCount + configuredCount];
            var target = buffer.AsSpan();
            var writeIndex = 0;

            ReadOnlySpan<string> requiredSpan = RequiredRemoveHiddenChildrenConditions;
            requiredSpan.CopyTo(target.Slice(writeIndex, requiredSpan.Length));
            writeIndex += requiredSpan.Length;

            var configuredSpan = RemoveHiddenChildrenConditions.ToArray().AsSpan();
            configuredSpan.CopyTo(target.Slice(writeIndex, configuredSpan.Length));
            writeIndex += configuredSpan.Length;

            combined.AddRange(buffer);
            return combined;
        }

        /// <summary>
        /// Specifies how selected cells are filtered for matching.
        /// OnlySelected: Only matches selected cells
        /// FromIndex: Filters cells starting from a specified index
        /// </summary>
        public ColumnSelectionMode ColumnSelectionMode { get; set; }

        /// <summary>
        /// Gets or sets the index used to filter selected cells when ColumnSelectionMode is FromIndex.
        /// </summary>
        public int? SelectedColumnIndex { get; set; }

        /// <summary>
        /// One or many regex that matches values to be replaced. (regex1txt1||regex2txt2)
        /// </summary>
        public string RegexMatchingValuesReplacement { get; set; }

        public bool IgnoreMissingCells { get; set; }

        public bool IsPlaySelectedCell { get; set; }
        public bool ConcatInputValueToText { get; set; }
    }

    /// <summary>
    /// Represents the data structure for a cell.
    /// </summary>
    [Serializable]
    public class CellData
    {
        /// <summary>
        /// Gets or sets the header of the cell.
        /// </summary>
        public string Header { get; set; }

        public string DisplayHeader { get; set; }

        /// <summary>
        /// Gets or sets the value of the cell.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is selected.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is an element cell.
        /// </summary>
        public bool IsIdCell { get; set; }

        public bool IsConfirmedExpression { get; set; }
        public bool IsColumnNameSelectionExpression { get; set; }
        public bool IsColumnNameConfirmedExpression { get; set; }

        [Obsolete("IsCheckBox is deprecated, please use ComponentType instead.")]
        public bool IsCheckbox
        {
            // Kept as a view over ComponentType. Setting it to false resets any component type to
            // Other, not only Checkbox.
            get => ComponentType == CellComponentType.Checkbox;
            set => ComponentType = value ? CellComponentType.Checkbox : CellComponentType.Other;
        }

        public string Id { get; set; }
        public string ElementInsideCellXpath { get; set; }
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the type of component.
        /// </summary>
        public CellComponentType ComponentType { get; set; } = CellComponentType.Other;

        /// <summary>
        /// Gets or sets the match operator for comparing recorded and played values.
        /// </summary>
        public MatchOperator MatchOperator { get; set; } = MatchOperator.Equals;

        public int? DuplicateHeaderNumber { get; set; }
    }

    /// <summary>
    /// Represents information about a column mismatch.
    /// </summary>
    [Serializable]
    public class ColumnMismatchInfo
    {
        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the recorded value.
        /// </summary>
        public string RecordedValue { get; set; }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        public string CurrentValue { get; set; }
    }

    /// <summary>
    /// Represents the type of tree hierarchy.
    /// </summary>
    public class TreeHierarchy
    {
        public string UseTreeHierarchyCheckXpath { get; set; } // Xpath to check if need to use TreeHierarchy

        /// <summary>
        /// Gets or sets whether to override the default player row XPath with a tree-hierarchy-specific one.
        /// When true, the player uses the tree hierarchy-specific XPath, when false uses the default XPath.
        /// </summary>
        public bool OverridePlayerRowXpath { get; set; } = true;

        /// <summary>
        /// Gets or sets the XPath to find rows in the tree hierarchy.
        /// Example: .//span[@class='aaf5-fviz-line-header-contents']
        /// </summary>
        public string FindHierarchyRowXpath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the XPath to find the level attributes in the tree hierarchy.
        /// Example: .//span[contains(@id,'-label-checked') or contains(@id,'-icon-expanded')]
        /// </summary>
        public string FindHierarchyLevelXpath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the attribute to check the level in the tree hierarchy.
        /// Example: paddingLeft
        /// </summary>
        public string FindHierarchyLevelAttribute { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the XPath to identify the condition for the current row.
        /// Example: .//span[@class = 'aaf5-fviz-line-header-label aaf5-fviz-line-header-label-nocount']
        /// </summary>
        public string IdentifyCurrentRowConditionXpath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the XPath to find the parent row in the tree hierarchy.
        /// Example: ../../preceding-sibling::div[@class='dsap-chkin-tbar-type2'][1]
        /// </summary>
        public string FindParentXpath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the XPath to identify the condition for the parent row.
        /// Example: .//span[@class = 'aaf5-fviz-line-header-label aaf5-fviz-line-header-label-nocount']
        /// </summary>
        public string IdentifyParentConditionXpath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the threshold for the hierarchy level. usually 1, but in case of hierarchy in hierarchy, it can be more.
        /// default value is 1.
        /// </summary>
        public int LevelThreshold { get; set; } = 1;
    }

    /// <summary>
    /// Immutable outcome of a tree node lookup. Key is empty unless Status is Found, and
    /// MatchingKeys lists every key that matched.
    /// </summary>
    public class TreeNodeMatchResult
    {
        public TreeNodeMatchStatus Status { get; }
        public string Key { get; }
        public IReadOnlyList<string> MatchingKeys { get; }

        private TreeNodeMatchResult(TreeNodeMatchStatus status, string key, IReadOnlyList<string> matchingKeys)
        {
            Status = status;
            Key = key;
            MatchingKeys = matchingKeys;
        }

        public static TreeNodeMatchResult NotFound()
        {
            return new TreeNodeMatchResult(TreeNodeMatchStatus.NotFound, string.Empty, Array.Empty<string>());
        }

        public static TreeNodeMatchResult Found(string key, IReadOnlyList<string> matchingKeys)
        {
            return new TreeNodeMatchResult(TreeNodeMatchStatus.Found, key, matchingKeys);
        }

        public static TreeNodeMatchResult Multiple(IReadOnlyList<string> matchingKeys)
        {
            return new TreeNodeMatchResult(TreeNodeMatchStatus.MultipleMatches, string.Empty, matchingKeys);
        }
    }

    public static class TreeNodeMatcher
    {
        /// <summary>
        /// Node texts and the expected text are trimmed and null-normalized before matching, and
        /// duplicate keys are collapsed. When several keys match, the recorded key wins if it is
        /// among them. Otherwise the first match in input order is chosen only when
        /// selectFirstMatch is set, and Multiple is returned in all other cases.
        /// </summary>
        public static TreeNodeMatchResult Match(
            IEnumerable<KeyValuePair<string, string>> nodeTextsByKey,
            string expectedText,
            string recordedKey,
            MatchOperator matchOperator,
            bool selectFirstMatch)
        {
            var expected = (expectedText ?? string.Empty).Trim();

            var matchingKeys = nodeTextsByKey
                .Where(node => TelraVan.Player.PlayableScript.MatchOperatorHelper.MatchValues(expected, (node.Value ?? string.Empty).Trim(), matchOperator))
                .Select(node => node.Key)
                .Distinct()
                .ToList();

            if (matchingKeys.Count == 0)
            {
                return TreeNodeMatchResult.NotFound();
            }

            if (matchingKeys.Count == 1)
            {
                return TreeNodeMatchResult.Found(matchingKeys[0], matchingKeys);
            }

            if (!string.IsNullOrEmpty(recordedKey) && matchingKeys.Contains(recordedKey))
            {
                return TreeNodeMatchResult.Found(recordedKey, matchingKeys);
            }

            if (!selectFirstMatch)
            {
                return TreeNodeMatchResult.Multiple(matchingKeys);
            }

            return TreeNodeMatchResult.Found(matchingKeys[0], matchingKeys);
        }
    }

    [Serializable]
    public class Comparison
    {
        public ComparisonType Type { get; set; }
        /// <summary>
        /// Defaults to equality when no operator is supplied.
        /// </summary>
        public string Operator { get; set; } = "=";
        public ComparisonOptions Options { get; set; }
    }

    [Serializable]
    public class ValidationExpression
    {
        public bool IsConfirmedExpression { get; set; }
        public Comparison Comparison { get; set; } = new Comparison();
        public string Expression { get; set; } = string.Empty;
    }
}
