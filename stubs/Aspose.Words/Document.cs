// Replacement for Aspose.Words over HtmlAgilityPack and PdfSharpCore: only the members that the
// program calls. A document is read from HTML as its text; it is saved as that text
// (SaveFormat.Text), as that text laid out on PDF pages (SaveFormat.Pdf), or, since no served
// package writes Word's binary .doc, as an RTF document that Word and LibreOffice open
// (SaveFormat.Doc).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PdfSharpCore.Drawing;

namespace Aspose.Words
{
    public enum SaveFormat { Doc, Pdf, Text }

    public class LoadOptions
    {
        public Encoding Encoding { get; set; }
    }

    public class Document
    {
        static readonly HashSet<string> blocks = new HashSet<string> { "p", "div", "tr", "li", "hr", "table", "h1", "h2", "h3", "h4", "h5", "h6", "pre", "blockquote" };
        readonly List<string> lines = new List<string>();

        public Document(string fileName) : this(File.OpenRead(fileName), new LoadOptions()) { }

        /// <summary>Reads the HTML from the stream's start.</summary>
        public Document(Stream stream, LoadOptions loadOptions)
        {
            stream.Position = 0;
            var html = new HtmlDocument();
            html.Load(stream, loadOptions.Encoding ?? Encoding.UTF8);
            var text = new StringBuilder();
            Collect(html.DocumentNode, text);
            foreach (var line in text.ToString().Split('\n').Select(l => l.Trim()))
            {
                if (line.Length > 0 || (lines.Count > 0 && lines[^1].Length > 0))
                    lines.Add(line);
            }
            if (lines.Count > 0 && lines[^1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
        }

        /// <summary>
        /// Aspose.Words builds a full document model from the HTML, with its formatting, tables and
        /// images. This keeps only the text: it starts a line at br and at each block element in
        /// the set above, starts another after the block closes, and skips head, script and style.
        /// </summary>
        static void Collect(HtmlNode node, StringBuilder text)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                text.Append(Regex.Replace(WebUtility.HtmlDecode(node.InnerText), @"\s+", " "));
                return;
            }
            if (node.Name == "head" || node.Name == "script" || node.Name == "style")
                return;
            if (node.Name == "br" || blocks.Contains(node.Name))
                text.Append('\n');
            foreach (var child in node.ChildNodes)
                Collect(child, text);
            if (blocks.Contains(node.Name))
                text.Append('\n');
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            if (saveFormat == SaveFormat.Text)
                File.WriteAllText(fileName, string.Join(Environment.NewLine, lines) + Environment.NewLine, new UTF8Encoding(false));
            else if (saveFormat == SaveFormat.Pdf)
                SavePdf(fileName);
            else
                File.WriteAllText(fileName, Rtf(), Encoding.ASCII);
        }

        string Rtf()
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\f0\fs22" + "\n");
            foreach (var line in lines)
            {
                foreach (char c in line)
                {
                    if (c == '\\' || c == '{' || c == '}')
                        rtf.Append('\\').Append(c);
                    else if (c < 128)
                        rtf.Append(c);
                    else
                        rtf.Append(@"\u").Append((short)c).Append('?');
                }
                rtf.Append("\\par\n");
            }
            return rtf.Append('}').ToString();
        }

        /// <summary>Lays the lines out on A4 pages, wrapped at the margins.</summary>
        void SavePdf(string fileName)
        {
            var pdf = new PdfSharpCore.Pdf.PdfDocument();
            // Every save here uses one fixed font and size with no styles, whereas Aspose.Words
            // renders the document's own formatting.
            var font = new XFont("DejaVu Sans", 10);
            const double margin = 50, lineHeight = 14;
            var page = pdf.AddPage();
            var graphics = XGraphics.FromPdfPage(page);
            double width = page.Width.Point - 2 * margin, y = margin;
            void Draw(string text)
            {
                if (y + lineHeight > page.Height.Point - margin)
                {
                    graphics.Dispose();
                    page = pdf.AddPage();
                    graphics = XGraphics.FromPdfPage(page);
                    y = margin;
                }
                graphics.DrawString(text, font, XBrushes.Black, new XRect(margin, y, width, lineHeight), XStringFormats.TopLeft);
                y += lineHeight;
            }
            foreach (var line in lines)
            {
                var current = "";
                foreach (var word in line.Split(' '))
                {
                    var candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && graphics.MeasureString(candidate, font).Width > width)
                    {
                        Draw(current);
                        current = word;
                    }
                    else
                        current = candidate;
                }
                Draw(current);
            }
            graphics.Dispose();
            pdf.Save(fileName);
        }
    }

    /// <summary>The replacement has no evaluation limits to lift: the licence is read and changes nothing.</summary>
    public class License
    {
        public void SetLicense(Stream stream) => new StreamReader(stream).ReadToEnd();
    }
}
