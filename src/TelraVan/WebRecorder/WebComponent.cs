using HtmlAgilityPack;
using Newtonsoft.Json;
using TelraVan.WebRecorder.Model;

namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Classifies page elements; the notes beside each member give typical HTML for it.
    /// </summary>
    public enum WebComponent
    {
        Unknown,   // fallback for unclassified components
        Button,            // <button>, <input type="button">, <input type="submit">
        DropdownMenu,      // <select>, custom dropdowns
        Modal,             // bootstrap-modal, custom-modal
        Accordion,         // <details>, <summary>
        Tabs,              // <div role="tablist">, tab buttons
        Tooltip,           // [title], custom tooltips
        Card,              // .card, container with image and text
        Navbar,            // <nav>, <header>, <nav role="navigation">
        Table,             // <table>, <thead>, <tbody>
        InputFields,       // <input type="text">, <input type="email">, <input type="number">
        Checkboxes,        // <input type="checkbox">
        RadioButtons,      // <input type="radio">
        Switches,          // <input type="checkbox" role="switch">
        Textareas,         // <textarea>
        FileUpload,        // <input type="file">
        SubmitButton,      // <input type="submit">, <button type="submit">
        ProgressBar,       // <progress>, role="progressbar"
        Pagination,        // bootstrap-pagination, <nav aria-label="pagination">
        Toast,             // toasts, snackbars
        Notification,      // alert boxes
        Breadcrumbs,       // <nav aria-label="breadcrumb">
        Calendar,          // date-picker, <input type="date">
        DatePicker,        // <input type="datetime-local">
        SearchBar,         // <input type="search">, <form role="search">
        FilterComponent,   // filter buttons, dropdown filters
        SortComponent,     // sorting header buttons
        ChartWidget,       // charts, canvas, svg-based features
        GraphWidget,       // similar to chart, but bigger area
        Timeline,          // activity timelines
        Label,              // <label> tags, text holders
    }
}
