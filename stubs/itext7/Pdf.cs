// Replacement for iText 7 over PdfSharpCore: only the members that Export.savetoPDF calls. A
// PdfWriter opens its file when it is made, as iText's does; a PdfDocument made from a reader and
// a writer copies the read PDF into it on Close, with the files added by AddFileAttachment
// embedded in it (the catalog's EmbeddedFiles name tree), and closes it.
// PdfSharpCore writes PDF 1.4 at the most, so the version asked of WriterProperties is not applied.
using System.Collections.Generic;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;

namespace iText.Kernel.Pdf
{
    public class PdfName
    {
    }

    public class PdfDictionary
    {
    }

    public class PdfVersion
    {
        public static readonly PdfVersion PDF_2_0 = new PdfVersion();
    }

    public class WriterProperties
    {
        public WriterProperties SetPdfVersion(PdfVersion version) => this;
    }

    public class PdfReader
    {
        public PdfReader(string filename) { Path = filename; }

        internal string Path { get; }
    }

    /// <summary>The file that the document is written to when it is closed.</summary>
    public class PdfWriter
    {
        public PdfWriter(string filename, WriterProperties properties)
        {
            Stream = new System.IO.FileStream(filename, System.IO.FileMode.Create);
        }

        internal System.IO.Stream Stream { get; }
    }

    public class PdfDocument
    {
        readonly PdfReader reader;
        readonly PdfWriter writer;
        readonly SortedDictionary<string, Filespec.PdfFileSpec> attachments = new SortedDictionary<string, Filespec.PdfFileSpec>(System.StringComparer.Ordinal);
        bool closed;

        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            this.reader = reader;
            this.writer = writer;
        }

        public void AddFileAttachment(string key, Filespec.PdfFileSpec fs) => attachments[key] = fs;

        /// <summary>Writes and closes the writer's file; once closed, does nothing.</summary>
        public void Close()
        {
            if (closed)
                return;
            closed = true;
            var pdf = PdfSharpCore.Pdf.IO.PdfReader.Open(reader.Path, PdfDocumentOpenMode.Modify);
            var names = new PdfArray(pdf);
            foreach (var (key, spec) in attachments)
            {
                var file = new PdfSharpCore.Pdf.PdfDictionary(pdf);
                file.Elements["/Type"] = new PdfSharpCore.Pdf.PdfName("/EmbeddedFile");
                file.CreateStream(spec.Bytes);
                pdf.Internals.AddObject(file);
                var embedded = new PdfSharpCore.Pdf.PdfDictionary(pdf);
                embedded.Elements["/F"] = file.Reference;
                var filespec = new PdfSharpCore.Pdf.PdfDictionary(pdf);
                filespec.Elements["/Type"] = new PdfSharpCore.Pdf.PdfName("/Filespec");
                filespec.Elements["/F"] = new PdfString(spec.FileDisplay);
                filespec.Elements["/UF"] = new PdfString(spec.FileDisplay, PdfStringEncoding.Unicode);
                filespec.Elements["/EF"] = embedded;
                pdf.Internals.AddObject(filespec);
                names.Elements.Add(new PdfString(key, PdfStringEncoding.Unicode));
                names.Elements.Add(filespec.Reference);
            }
            var tree = new PdfSharpCore.Pdf.PdfDictionary(pdf);
            tree.Elements["/Names"] = names;
            var nameDictionary = new PdfSharpCore.Pdf.PdfDictionary(pdf);
            nameDictionary.Elements["/EmbeddedFiles"] = tree;
            pdf.Internals.Catalog.Elements["/Names"] = nameDictionary;
            pdf.Save(writer.Stream, true);
        }
    }
}

namespace iText.Kernel.Pdf.Filespec
{
    public class PdfFileSpec
    {
        internal byte[] Bytes { get; private set; }

        internal string FileDisplay { get; private set; }

        public static PdfFileSpec CreateEmbeddedFileSpec(PdfDocument doc, byte[] fileStore, string description, string fileDisplay, PdfName mimeType, PdfDictionary fileParameter, PdfName afRelationshipValue) =>
            new PdfFileSpec { Bytes = fileStore, FileDisplay = fileDisplay };
    }
}

namespace iText.Layout
{
    public class Document
    {
        public Document(Kernel.Pdf.PdfDocument pdfDoc) { }
    }
}
