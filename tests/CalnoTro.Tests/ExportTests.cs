/*
 * Drives the converter through its wizard as a user would and checks what each export writes: the
 * files and their names, the saving log, and the window afterwards. Mail builds the sample
 * mailboxes under a home folder. ToOptions adds that folder and walks two tabs to the options tab.
 * Export sends the option commands, starts the run and answers the completion alert, and Output
 * finds the folder the run made. The helpers must run in that order, because Export clicks Next on
 * the options tab and Output picks whichever result folder was written last.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MimeKit;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>The exports to files, run from the options tab as a user runs them.</summary>
    public class ExportTests
    {
        /// <summary>mail/Inbox.mbox: a plain message, one with a non-ASCII subject, one with an
        /// attachment; mail/Long.mbox: one with a quoted word in its subject, then one whose subject
        /// is too long for a file name; mail/sub/Archive.mbox, exported after them: an HTML-only one
        /// with an attachment and an attached message.</summary>
        internal static string Mail(string home)
        {
            // Every mailbox below goes under this folder, so the exports reproduce mail/… as the
            // tag path; callers add further mailboxes to the returned path before handing it to
            // ToOptions.
            string mail = Path.Combine(home, "mail");
            // Messages 0 to 2 in this order; each one's position appears as [0], [1] or [2] in the
            // exported names, and only message 2 has an attachment and a Cc, which the HTML and
            // CSV checks look for.
            Data.Mailbox(mail, "Inbox.mbox", Data.Message(0), Data.Message(1, "Grüße aus Köln"), Data.Message(2, attachment: "notes.txt", cc: "Carol <carol@example.com>"));
            // The second subject is 200 copies of one non-ASCII character; the first subject loses
            // its quotes in the CSV export.
            Data.Mailbox(mail, "Long.mbox", Data.Message(5, "Say \"hi\""), Data.Message(6, new string('Ж', 200)));
            // A single top-level message whose HTML body, attachment and attached message 4 are
            // checked by the HTML, CSV and MBOX tests; in the outputs those tests read, message 4
            // stays inside message 3.
            Data.Mailbox(Path.Combine(mail, "sub"), "Archive.mbox", Data.Message(3, attachment: "report.txt", html: "<style>p{color:red}</style><p>Hi</p><p>There</p>", attachedMessage: Data.Message(4, "Forwarded")));
            return mail;
        }

        /// <summary>
        /// Meant for a folder source only: it clicks Add Folders, then Next twice, waiting first
        /// for the tree tab and then for the options tab so that the next commands land on a tab
        /// that is shown.
        /// </summary>
        internal static void ToOptions(App app, string folder)
        {
            app.Send("click Add Folders", folder);
            WizardTests.ToTree(app);
            app.Send("click Next");
            app.ShowUntil("tab: optionsTab");
        }

        /// <summary>Exports, answers the completion alert and returns it.</summary>
        internal static string Export(App app, params string[] options)
        {
            // The option commands go before Next, so a run with no options keeps whatever the
            // options tab already holds, which the second export in the stop test relies on.
            app.Send(options);
            app.Send("click Next");
            // The alert text and then its button block are collected, so callers can look for the
            // demo notice in either part.
            string seen = app.WaitFor("Alert: Conversion Completed");
            seen += app.WaitFor("Buttons:");
            // The progress timer refreshes the table every 100 ms while the alert is open.
            Thread.Sleep(300);
            // An empty command answers the open alert.
            app.Send("");
            // The handler goes on after the alert: the window is shown once it has finished.
            app.Show();
            return seen;
        }

        /// <summary>The folder that the last export made under the destination.</summary>
        internal static string Output(string destination) => Directory.GetDirectories(destination, "BrimeRel_*").OrderBy(Directory.GetLastWriteTime).Last();

        static string LogPath(App app) => Path.Combine(app.Desktop, "BrimeRel", "MBOXConverter", "SavingLog.txt");

        /// <summary>
        /// A fixed UTC start plus the given number of days, shown in local time and formatted; for
        /// example, Date(2, "yyyy-MM-dd") gives the day two days after the start, written the way
        /// the file names print it.
        /// </summary>
        static string Date(int number, string format) => new DateTimeOffset(2024, 1, 1, 10, 0, 0, TimeSpan.Zero).AddDays(number).LocalDateTime.ToString(format);

        [Fact]
        public void EmlFilesAreNamedByThePatternUnderTheTagPathAndTheRunIsLogged()
        {
            using var app = new App();
            ToOptions(app, Mail(app.Home));
            // This pattern puts the sender address, the subject and the year-first date into each
            // name, joined by hyphens, with the message position in brackets.
            string alert = Export(app, "set exportType EML", "set fileNames From + Subject + Date (yyyy-mm-dd)");
            string output = Output(app.Desktop);
            Assert.Contains("Demo version will convert upto 25 emails from each MBOX files.", alert);

            string inbox = Path.Combine(output, "mail", "Inbox");
            // Ordinal order puts the message 1 name first, because after the shared sender prefix
            // G sorts before M.
            Assert.Equal(new[] { "alice@example.com-Grüße aus Köln-" + Date(1, "yyyy-MM-dd") + "[1].eml", "alice@example.com-Message 0-" + Date(0, "yyyy-MM-dd") + "[0].eml",
                "alice@example.com-Message 2-" + Date(2, "yyyy-MM-dd") + "[2].eml" }, Directory.GetFiles(inbox).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            string eml = File.ReadAllText(Path.Combine(inbox, "alice@example.com-Message 0-" + Date(0, "yyyy-MM-dd") + "[0].eml"));
            Assert.Contains("Subject: Message 0", eml);
            // Lines starting with From are written bare here, while the MBOX export further down
            // writes the same lines with one more >.
            Assert.Contains("\nFrom here a line.\n>From the quoted line.\n", eml);
            // A message that can't be saved ends its mailbox, not the export.
            Assert.Single(Directory.GetFiles(Path.Combine(output, "mail", "sub", "Archive"), "*.eml"));

            string log = File.ReadAllText(LogPath(app));
            Assert.Contains("Saving Type : EML", log);
            // The total after the slash is the count that the counting thread had by then.
            Assert.Contains("Path : " + Path.Combine(app.Home, "mail", "Inbox.mbox") + "\nTotal Messages Converted : 3/", log);
            Assert.Contains("Destination Path : " + output, log);
            Assert.Contains("Conversion completed successfully", log);

            // The run opens the log and the output folder. Ordinal order puts the log first,
            // because its path has a separator where the folder's name has an underscore, and
            // separators sort lower.
            Assert.Equal(new[] { LogPath(app), output }, app.Opened(2).OrderBy(o => o, StringComparer.Ordinal));
            string shown = app.Show();
            Assert.Contains("button viewReport \"View Report\"", shown);
            // Once the run has finished, View Report takes the place of Next.
            Assert.DoesNotContain("button Next", shown);
            app.Send("click View Report");
            // The click opens the log again, as the third opened item.
            Assert.Equal(LogPath(app), app.Opened(3)[2]);
        }

        [Fact]
        public void HtmlAndMhtPagesHoldTheHeaderBlockAndBodyAndTheAttachmentsAreSaved()
        {
            using var app = new App();
            ToOptions(app, Mail(app.Home));
            Export(app, "set exportType HTML");
            string output = Output(app.Desktop);
            string inbox = Path.Combine(output, "mail", "Inbox");
            // With no pattern set, the default Subject + Date (dd-mm-yyyy) names the pages, with
            // no sender in front.
            string html = File.ReadAllText(Path.Combine(inbox, "Message 2-" + Date(2, "dd-MM-yyyy") + "[2].html"));
            // The headers are HTML-escaped with the display names quoted, and the Cc line comes
            // from message 2's Cc. The Sent value is matched loosely, because it is printed in
            // local time.
            Assert.Matches("<b>From:</b> &quot;Alice Sender&quot; &lt;alice@example.com&gt;<br>\n<b>Sent:</b> .*<br>\n<b>To:</b> &quot;Bob Receiver&quot; &lt;bob@example.com&gt;<br>\n"
                + "<b>Cc:</b> &quot;Carol&quot; &lt;carol@example.com&gt;<br>\n<b>Subject:</b> Message 2<br>\n<hr>\nBody of message 2.<br>\nFrom here a line.<br>\n&gt;From the quoted line.", html);
            // A mailbox's attachments go into an Attachments folder beside its pages.
            Assert.Equal("Content of notes.txt", File.ReadAllText(Path.Combine(inbox, "Attachments", "notes.txt")));
            Assert.True(File.Exists(Path.Combine(output, "mail", "sub", "Archive", "Attachments", "report.txt")));
            // An attached message without a file name is named by its subject.
            Assert.Equal("Forwarded", MimeMessage.Load(Path.Combine(output, "mail", "sub", "Archive", "Attachments", "Forwarded")).Subject);

            // Back returns to the options tab for a second run; that run makes a new result
            // folder, which Output then finds.
            app.Send("click Back");
            Export(app, "set exportType MHT");
            string again = Output(app.Desktop);
            // The table still has one row per mailbox, three in all, after the second run.
            Assert.Contains("table ExportTable - 3 row(s)", app.Show());
            var mht = MimeMessage.Load(Path.Combine(again, "mail", "Inbox", "Grüße aus Köln-" + Date(1, "dd-MM-yyyy") + "[1].mht"));
            Assert.Equal("Grüße aus Köln", mht.Subject);
            // The Subject header decodes to plain text, while the page's header block writes the
            // non-ASCII letters as numeric character references.
            Assert.Contains("<b>Subject:</b> Gr&#252;&#223;e aus K&#246;ln<br>", mht.HtmlBody);
            Assert.Contains("Body of message 1.", mht.HtmlBody);
        }

        /// <summary>
        /// Reads an mbox file message by message with MimeKit's mbox parser and returns the
        /// subjects in file order; an empty file gives an empty array.
        /// </summary>
        static string[] Subjects(string mbox)
        {
            using var stream = File.OpenRead(mbox);
            var parser = new MimeParser(stream, MimeFormat.Mbox);
            var subjects = new System.Collections.Generic.List<string>();
            while (!parser.IsEndOfStream)
                subjects.Add(parser.ParseMessage().Subject);
            return subjects.ToArray();
        }

        [Fact]
        public void MboxAndThunderbirdWriteOneMailboxEachThatReadsBack()
        {
            string profile = null;
            // The setup callback runs with the home folder and makes a mail-client profile folder
            // there, remembered in profile, so that the last export type has a destination.
            using var app = new App(home => Directory.CreateDirectory(profile = Path.Combine(home, "Library/Thunderbird/Profiles/p1.default")));
            string mail = Mail(app.Home);
            // A folder named like the mailbox beside it.
            Data.Mailbox(Path.Combine(mail, "Inbox"), "Inbox.mbox", Data.Message(7));
            ToOptions(app, mail);
            // Each source mailbox becomes one mbox file at its tag path.
            Export(app, "set exportType MBOX");
            string output = Output(app.Desktop);
            string inbox = Path.Combine(output, "mail", "Inbox.mbox");
            // The message order is kept.
            Assert.Equal(new[] { "Message 0", "Grüße aus Köln", "Message 2" }, Subjects(inbox));
            Assert.Equal(new[] { "Message 7" }, Subjects(Path.Combine(output, "mail", "Inbox", "Inbox.mbox")));
            // On rewriting, each line that starts with From, quoted or not, gains one more >.
            Assert.Contains("\n>From here a line.\n>>From the quoted line.\n", File.ReadAllText(inbox));
            // The attached message stays inside message 3.
            Assert.Equal(new[] { "Message 3" }, Subjects(Path.Combine(output, "mail", "sub", "Archive.mbox")));

            app.Send("click Back");
            Export(app, "set exportType Thunderbird");
            // That export writes its dated folder under the profile's Local Folders.
            string local = Output(Path.Combine(profile, "Mail", "Local Folders"));
            // Subfolders follow the .sbd nesting: first a folder named after the dated folder,
            // then mail.sbd for the mail folder.
            string sbd = Path.Combine(local, "MBOXWizard_" + Path.GetFileName(local) + ".sbd", "mail.sbd");
            Assert.Equal(3, Subjects(Path.Combine(sbd, "Inbox.mbox")).Length);
            // The same-named Inbox folder nests as Inbox.sbd beside Inbox.mbox, and their messages
            // are not mixed.
            Assert.Equal(new[] { "Message 7" }, Subjects(Path.Combine(sbd, "Inbox.sbd", "Inbox.mbox")));
            Assert.Equal(new[] { "Message 3" }, Subjects(Path.Combine(sbd, "sub.sbd", "Archive.mbox")));
        }

        [Fact]
        public void CsvHasTheHeaderAndARowPerMessageWithItsAttachments()
        {
            using var app = new App();
            ToOptions(app, Mail(app.Home));
            Export(app, "set exportType CSV");
            string output = Output(app.Desktop);
            string csv = File.ReadAllText(Path.Combine(output, "mail", "Inbox.csv"));
            string attachments = Path.Combine(output, "mail", "Attachments");
            // A byte order mark, a quoted header row and CRLF row ends, while line breaks inside a
            // body stay LF within its quotes.
            Assert.StartsWith("\uFEFF\"Date\",\"Subject\",\"Body\",\"From:\",\"To:\",\"CC:\",\"Attachments:\",\"Attachments Path:\"\r\n\"", csv);
            Assert.Contains(",\"Grüße aus Köln\",\"Body of message 1.\nFrom here a line.\n>From the quoted line.\n\",\"alice@example.com\",\"Bob Receiver\",\"\",\"\",\r\n", csv);
            // Message 2 ends the file. Each attachment name is followed by "; ", the path column
            // names the shared mail/Attachments folder, and the row closes with a comma and no
            // CRLF.
            Assert.EndsWith(",\"Message 2\",\"Body of message 2.\nFrom here a line.\n>From the quoted line.\",\"alice@example.com\",\"Bob Receiver\",\"Carol\",\"notes.txt; \",\"" + attachments + "\",", csv);
            Assert.Equal("Content of notes.txt", File.ReadAllText(Path.Combine(attachments, "notes.txt")));
            // The quotes in the subject are dropped.
            Assert.Contains(",\"Say hi\",", File.ReadAllText(Path.Combine(output, "mail", "Long.csv")));
            // An HTML-only body as text, without its style rules.
            string archive = File.ReadAllText(Path.Combine(output, "mail", "sub", "Archive.csv"));
            // Each HTML paragraph becomes a line, and the attached message is listed among the
            // attachments under its subject.
            Assert.Contains(",\"Message 3\",\"Hi\nThere\n\",\"alice@example.com\",\"Bob Receiver\",\"\",\"report.txt; Forwarded; \",", archive);
        }

        [Fact]
        public void DemoExportsTwentyFivePerMailboxAndTheTableShowsEachTotal()
        {
            using var app = new App();
            // Counting the large mailbox outlasts exporting its first 25 messages.
            string big = Data.Mailbox(app.Home, "big.mbox", 150000);
            string small = Data.Mailbox(app.Home, "small.mbox", 3);
            // A file source, so the wizard tests' ToOptions is used here instead of the folder
            // one.
            WizardTests.ToOptions(app, big, small);
            app.Send("set exportType EMLx", "click Next");
            app.WaitFor("Alert: Conversion Completed");
            // The table is refreshed until the completion alert is answered: the wait outlasts the
            // counting of the large mailbox with a wide margin for a loaded machine.
            Thread.Sleep(10000);
            app.Send("");
            // Only 25 of the 150000 messages are written in the demo.
            Assert.Equal(25, Directory.GetFiles(Path.Combine(Output(app.Desktop), "big"), "*.emlx").Length);
            string shown = app.Show();
            // The row shows the full count next to the 25 exported; this holds only if the
            // counting finished before the table stopped refreshing.
            Assert.Contains("  " + big + " | 150000 | 25 | Completed\n", shown);
            Assert.Contains("table ExportTable - 2 row(s): MBOX File | Total Items | Exported | Status\n", shown);
            Assert.Contains("  " + small + " | 3 | 3 | Completed\n", shown);
            // Both files count as exported, even though one was cut short.
            Assert.Contains("progress exportProgress 2 of 2", shown);
            Assert.Contains("label totalFiles \"Total file(s) exported : 2\"", shown);
        }

        /// <summary>
        /// Reads the exported-file count from the window dump; without the label the match is empty
        /// and int.Parse throws.
        /// </summary>
        static int Exported(string shown) => int.Parse(Regex.Match(shown, @"Total file\(s\) exported : (\d+)").Groups[1].Value);

        [Fact]
        public void StopAsksFirstAndAbortsOnOk()
        {
            using var app = new App();
            string many = Path.Combine(app.Home, "many");
            // 500 mailboxes of 25 messages each make the run long enough to click Stop during it.
            for (int i = 0; i < 500; i++)
                Data.Mailbox(many, "box" + i + ".mbox", 25);
            ToOptions(app, many);
            app.Send("set exportType MSG", "click Next", "click Stop");
            // Cancel on the confirmation leaves the run going.
            Assert.Contains("Are you sure to want to stop the conversion?", app.Alert("Aborted", "Cancel"));
            int atCancel = Exported(app.ShowUntil("Total file(s) exported"));
            var until = DateTime.Now.AddSeconds(30);
            // Polls for up to 30 seconds until the count rises past its value at Cancel, which
            // shows that the export carried on.
            while (Exported(app.Show()) == atCancel && DateTime.Now < until)
                Thread.Sleep(50);

            app.Send("click Stop");
            // Ok confirms the stop, and the abort notice that follows is then answered.
            app.Alert("Aborted", "Ok");
            app.Alert("Aborted");
            // The count is at least one file more than at Cancel and fewer than all 500, so the
            // run did stop early.
            Assert.InRange(Exported(app.Show()), atCancel + 1, 499);
            Assert.Equal(new[] { LogPath(app), Output(app.Desktop) }, app.Opened(2).OrderBy(o => o, StringComparer.Ordinal));
            string shown = app.Show();
            Assert.Contains("\nbutton viewReport \"View Report\"\n", shown);
            Assert.Contains("\nbutton Back \"Back\"\n", shown);

            app.Send("click Back");
            // No options are sent: the options tab still holds MSG from the first run, and this
            // run finishes all 500 files.
            Export(app);
            Assert.Contains("label totalFiles \"Total file(s) exported : 500\"", app.Show());
        }
    }
}
