// Stand-in for mshtml (Microsoft.mshtml, Internet Explorer's DOM over COM; a host program, its
// interop assembly is not served). Plain interfaces with only the members the recorder calls;
// Internet Explorer hands in the objects. getAttribute returns dynamic, as with the embedded
// interop types the code was written against.
using System.Collections;

namespace mshtml
{
    public interface IHTMLElement
    {
        dynamic getAttribute(string strAttributeName, int lFlags = 0);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
        bool removeAttribute(string strAttributeName, int lFlags = 1);
        string id { get; set; }
        string tagName { get; }
        string innerText { get; set; }
        string outerHTML { get; set; }
        string title { get; set; }
        IHTMLElement parentElement { get; }
        object children { get; }
    }

    public interface IHTMLElement2
    {
        IHTMLRect getBoundingClientRect();
    }

    public interface IHTMLRect
    {
        int left { get; set; }
        int top { get; set; }
        int right { get; set; }
        int bottom { get; set; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface FramesCollection
    {
        int length { get; }
        object item(object pvarIndex);
    }

    public interface IHTMLDocument2
    {
        IHTMLElement activeElement { get; }
        IHTMLElement elementFromPoint(int x, int y);
        FramesCollection frames { get; }
        string title { get; set; }
        string url { get; set; }
        IHTMLElement body { get; }
    }

    public interface IHTMLDocument3
    {
        IHTMLElement getElementById(string v);
    }

    public interface IHTMLLocation
    {
        string pathname { get; set; }
        string search { get; set; }
    }

    public interface IHTMLWindow2
    {
        IHTMLDocument2 document { get; }
        string name { get; set; }
        IHTMLLocation location { get; }
    }
}
