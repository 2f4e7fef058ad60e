/*
 * Describes a web selector record holding the selector and its type, the source HTML and
 * component, input and output token totals, and a play status.
 */
using TelraVan.WebRecorder.Model;

namespace TelraVan.Interfaces
{
    public interface IHealedWebSelectorInfo
    {
        string MustBeRunWith { get; set; }
        string Selector { get; set; }
        string SelectorType { get; set; }
        string Html { get; set; }
        string Component { get; set; }
        string Aut { get; set; }
        double TotalInputTokens { get; set; }
        double TotalOutputTokens { get; set; }
        string CreatedDuring { get; set; }
        PlayStatusType PlayStatus { get; set; }
    }
}
