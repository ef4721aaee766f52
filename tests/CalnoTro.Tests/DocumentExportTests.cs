/*
 * Runs the program, exports a prepared mail folder with the given option commands, and checks the
 * files it writes. Each test starts its own App, calls Inbox to run the export and find the
 * exported Inbox folder, then compares file names made by Name and file contents. PDF text and
 * embedded files are read with pdftotext and pdfdetach, run through Run as child processes whose
 * standard output is returned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>The PDF, DOC and TXT exports, made from each message's HTML page.</summary>
    public class DocumentExportTests
    {
        /// <summary>
        /// ArgumentList hands each argument to the tool as it is, so paths with spaces or non-ASCII
        /// letters need no quoting; any exit code other than 0 fails the test.
        /// </summary>
        static string Run(string tool, params string[] arguments)
        {
            var start = new ProcessStartInfo(tool) { RedirectStandardOutput = true };
            foreach (var argument in arguments)
                start.ArgumentList.Add(argument);
            using var process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }

        /// <summary>
        /// Returns the exported Inbox folder after checking that the Archive folder holds just one
        /// file.
        /// </summary>
        static string Inbox(App app, params string[] options)
        {
            ExportTests.ToOptions(app, ExportTests.Mail(app.Home));
            ExportTests.Export(app, options);
            string output = ExportTests.Output(app.Desktop);
            // A message that can't be saved ends its mailbox, not the export.
            Assert.Single(Directory.GetFiles(Path.Combine(output, "mail", "sub", "Archive")));
            return Path.Combine(output, "mail", "Inbox");
        }

        /// <summary>
        /// The expected file name is the subject, a dash, the message's day in the machine's local
        /// time as dd-MM-yyyy, the number in brackets and the extension; the local day is used
        /// because the same UTC time can fall on another day in the test machine's time zone.
        /// </summary>
        static string Name(int number, string subject, string extension) =>
            subject + "-" + new DateTimeOffset(2024, 1, 1, 10, 0, 0, TimeSpan.Zero).AddDays(number).LocalDateTime.ToString("dd-MM-yyyy") + "[" + number + "]." + extension;

        [Fact]
        public void PdfWithEmbedHoldsThePageAndTheAttachments()
        {
            using var app = new App();
            string inbox = Inbox(app, "set exportType PDF", "click embedAttach");
            // Sorted by ordinal comparison, the name starting with 'G' comes before those starting
            // with 'M', so message 1 is listed first.
            Assert.Equal(new[] { Name(1, "Grüße aus Köln", "pdf"), Name(0, "Message 0", "pdf"), Name(2, "Message 2", "pdf") },
                Directory.GetFileSystemEntries(inbox).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            string pdf = Path.Combine(inbox, Name(2, "Message 2", "pdf"));
            // The "-" output argument makes pdftotext write the text to standard output, which Run
            // returns.
            string text = Run("pdftotext", pdf, "-");
            Assert.Contains("From: \"Alice Sender\" <alice@example.com>\nSent: ", text);
            Assert.Contains("Cc: \"Carol\" <carol@example.com>\nSubject: Message 2\n", text);
            Assert.Contains("Body of message 2.\nFrom here a line.\n>From the quoted line.", text);
            // pdfdetach numbers embedded files from 1, and save 1 with /dev/stdout as output puts
            // that file's bytes where Run reads them.
            Assert.Contains("1: notes.txt", Run("pdfdetach", "-list", pdf));
            Assert.Equal("Content of notes.txt", Run("pdfdetach", "-save", "1", "-o", "/dev/stdout", pdf));
            Assert.Contains("Subject: Grüße aus Köln", Run("pdftotext", Path.Combine(inbox, Name(1, "Grüße aus Köln", "pdf")), "-"));
            string archive = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(inbox), "sub", "Archive")).Single();
            // The Archive message's PDF embeds an attached message whose listed name ends in
            // "Forwarded".
            Assert.Contains(": Forwarded\n", Run("pdfdetach", "-list", archive));
        }

        [Fact]
        public void PdfWithExtractSavesTheAttachmentsBesideThePages()
        {
            using var app = new App();
            string inbox = Inbox(app, "set exportType PDF", "click extractAttach");
            string pdf = Path.Combine(inbox, Name(2, "Message 2", "pdf"));
            Assert.Contains("Subject: Message 2", Run("pdftotext", pdf, "-"));
            // pdfdetach still prints a count line when nothing is embedded; removing it must leave
            // nothing.
            Assert.Equal("", Run("pdfdetach", "-list", pdf).Replace("0 embedded files\n", ""));
            Assert.Equal("Content of notes.txt", File.ReadAllText(Path.Combine(inbox, "Attachments", "notes.txt")));
            // Four entries: the three PDFs and the Attachments folder.
            Assert.Equal(4, Directory.GetFileSystemEntries(inbox).Length);
        }

        [Fact]
        public void DocHoldsTheHeaderBlockAndText()
        {
            using var app = new App();
            string inbox = Inbox(app, "set exportType DOC");
            // GetFiles counts only files, so an Attachments folder doesn't add to the three
            // documents.
            Assert.Equal(3, Directory.GetFiles(inbox).Length);
            string doc = File.ReadAllText(Path.Combine(inbox, Name(1, "Grüße aus Köln", "doc")));
            Assert.StartsWith("{\\rtf1", doc);
            Assert.Contains("From: \"Alice Sender\" <alice@example.com>\\par\n", doc);
            Assert.Contains("Subject: Gr\\u252?\\u223?e aus K\\u246?ln\\par\n\\par\nBody of message 1.\\par\nFrom here a line.\\par\n>From the quoted line.\\par\n}", doc);
        }

        [Fact]
        public void TxtHoldsTheHeaderBlockAndBody()
        {
            using var app = new App();
            string inbox = Inbox(app, "set exportType TXT");
            Assert.Equal(3, Directory.GetFiles(inbox).Length);
            string[] lines = File.ReadAllLines(Path.Combine(inbox, Name(2, "Message 2", "txt")));
            Assert.Equal("From: \"Alice Sender\" <alice@example.com>", lines[0]);
            // The Sent value depends on the local time zone, so only its label is checked.
            Assert.StartsWith("Sent: ", lines[1]);
            Assert.Equal(new[] { "To: \"Bob Receiver\" <bob@example.com>", "Cc: \"Carol\" <carol@example.com>", "Subject: Message 2", "", "Body of message 2.", "From here a line.", ">From the quoted line." }, lines.Skip(2));
            Assert.Equal("Content of notes.txt", File.ReadAllText(Path.Combine(inbox, "Attachments", "notes.txt")));
        }
    }
}
