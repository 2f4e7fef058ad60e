/*
 * Table context of a recorded action, reached through WebAction.TableDetails, plus constants for
 * table handling; CurrentRowValues starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace TelraVan.WebRecorder.Model
{
    public class WebActionTableDetails
    {
       public string TableId { get; set; }
       public string TableNameForEvidence { get; set; }
       public int CurrentRowNum { get; set; }
       public List<string> CurrentRowValues { get; set; }

        public WebActionTableDetails()
        {
            CurrentRowValues= new List<string>();
        }
    }

    public class WebActionTableDetailsConsts
    {
        public static readonly string DEFAULT_TABLE_NAME= "Table";
        public static readonly string SCRIPT_ELEMENT_NAME = "script";
        public static readonly string VALUE_ATTRIBUTE_NAME = "value";
        public static readonly int NUMBER_OF_CELLS_TO_SHOW_VALUES = 3;
        public static readonly string CURRENT_ROW_NUM_PARAM = "CurrentRowNum";
        public static string CURRENT_COLUMN_NUM_PARAM = "CurrentColumnNum";
        /// <summary>
        /// Expands to ./descendant-or-self::input, matching the cell node itself or any input
        /// inside it.
        /// </summary>
        public static readonly string CELL_INPUT_XPATH = $@"./descendant-or-self::{HtmlStringHelper.InputTag}";
    }
}
