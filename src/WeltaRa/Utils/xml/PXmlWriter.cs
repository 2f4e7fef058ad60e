using System;
using System.Text;
using System.Xml;
using NLog;

namespace WeltaRa.Utils.xml
{
    /// <summary>
    /// Passes every call to the wrapped writer. When logXml is set, the same XML is also collected
    /// and written to the log when the writer is closed.
    /// </summary>
    public class PXmlWriter : XmlWriter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly XmlWriter writer;
        private readonly StringBuilder logBuilder;
        private readonly XmlWriter logWriter;

        public PXmlWriter(XmlWriter writer, bool logXml)
        {
            this.writer = writer;
            if (logXml)
            {
                logBuilder = new StringBuilder();
                logWriter = XmlWriter.Create(logBuilder, new XmlWriterSettings { Indent = true, ConformanceLevel = ConformanceLevel.Auto });
            }
        }

        private void Write(Action<XmlWriter> action)
        {
            action(writer);
            if (logWriter != null)
            {
                action(logWriter);
            }
        }

        public override WriteState WriteState
        {
            get { return writer.WriteState; }
        }

        public override void Close()
        {
            writer.Close();
            if (logWriter != null)
            {
                logWriter.Close();
                Logger.Info("xml written:\n" + logBuilder);
            }
        }

        public override void Flush()
        {
            Write(w => w.Flush());
        }

        public override string LookupPrefix(string ns)
        {
            return writer.LookupPrefix(ns);
        }

        public override void WriteBase64(byte[] buffer, int index, int count)
        {
            Write(w => w.WriteBase64(buffer, index, count));
        }

        public override void WriteCData(string text)
        {
            Write(w => w.WriteCData(text));
        }

        public override void WriteCharEntity(char ch)
        {
            Write(w => w.WriteCharEntity(ch));
        }

        public override void WriteChars(char[] buffer, int index, int count)
        {
            Write(w => w.WriteChars(buffer, index, count));
        }

        public override void WriteComment(string text)
        {
            Write(w => w.WriteComment(text));
        }

        public override void WriteDocType(string name, string pubid, string sysid, string subset)
        {
            Write(w => w.WriteDocType(name, pubid, sysid, subset));
        }

        public override void WriteEndAttribute()
        {
            Write(w => w.WriteEndAttribute());
        }

        public override void WriteEndDocument()
        {
            Write(w => w.WriteEndDocument());
        }

        public override void WriteEndElement()
        {
            Write(w => w.WriteEndElement());
        }

        public override void WriteEntityRef(string name)
        {
            Write(w => w.WriteEntityRef(name));
        }

        public override void WriteFullEndElement()
        {
            Write(w => w.WriteFullEndElement());
        }

        public override void WriteProcessingInstruction(string name, string text)
        {
            Write(w => w.WriteProcessingInstruction(name, text));
        }

        public override void WriteRaw(char[] buffer, int index, int count)
        {
            Write(w => w.WriteRaw(buffer, index, count));
        }

        public override void WriteRaw(string data)
        {
            Write(w => w.WriteRaw(data));
        }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            Write(w => w.WriteStartAttribute(prefix, localName, ns));
        }

        public override void WriteStartDocument()
        {
            Write(w => w.WriteStartDocument());
        }

        public override void WriteStartDocument(bool standalone)
        {
            Write(w => w.WriteStartDocument(standalone));
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            Write(w => w.WriteStartElement(prefix, localName, ns));
        }

        public override void WriteString(string text)
        {
            Write(w => w.WriteString(text));
        }

        public override void WriteSurrogateCharEntity(char lowChar, char highChar)
        {
            Write(w => w.WriteSurrogateCharEntity(lowChar, highChar));
        }

        public override void WriteWhitespace(string ws)
        {
            Write(w => w.WriteWhitespace(ws));
        }
    }
}
