// Stand-in for the members of Aspose.Words (a paid library that can't be had here) that the
// project calls. Its licence always refuses. No served package writes Word's binary DOC, so a
// Document is saved as an RTF document, which Word opens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The licence is not accepted.");
        }
    }

    public class Document
    {
        internal List<string> Paragraphs = new List<string>();

        public void Save(string path)
        {
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Helvetica;}}\\f0\\fs22\n");
            foreach (string paragraph in Paragraphs)
            {
                foreach (char c in paragraph)
                {
                    rtf.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c == '\n' ? "\\line " : c == '\r' ? "" : c > 127 ? "\\u" + (short)c + "?" : c.ToString());
                }
                rtf.Append("\\par\n");
            }
            File.WriteAllText(path, rtf.Append('}').ToString(), Encoding.ASCII);
        }
    }

    public class DocumentBuilder
    {
        readonly Document document;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        public void Writeln(string text)
        {
            document.Paragraphs.Add(text);
        }
    }
}
