/*
 * Steps through the wizard's tabs before any export: the start window, adding and removing
 * sources, the tree of mailboxes, the options for each export type, activation and the config
 * file. AddFiles, ToTree and ToOptions are shared with the export tests. ToOptions adds files,
 * then clicks Next twice, waiting for the tree tab and then for the options tab, so that commands
 * sent afterwards reach the options tab.
 */
using System;
using System.Linq;
using System.IO;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>The wizard's steps before an export, through the window made from the storyboard.</summary>
    public class WizardTests
    {
        /// <summary>
        /// All the paths travel as one argument, joined by semicolons.
        /// </summary>
        internal static void AddFiles(App app, params string[] paths) => app.Send("click Add Files", string.Join(";", paths));

        internal static string ToTree(App app)
        {
            app.Send("click Next");
            // Waits until the tree tab is shown and returns that dump.
            return app.ShowUntil("tab: treeTab");
        }

        internal static string ToOptions(App app, params string[] paths)
        {
            AddFiles(app, paths);
            ToTree(app);
            app.Send("click Next");
            return app.ShowUntil("tab: optionsTab");
        }

        [Fact]
        public void StartShowsTheDemoLevelItsFormatsTheNamePatternsAndTheDesktop()
        {
            using var app = new App();
            string start = app.Show();
            // A fresh home starts unlicensed.
            Assert.Contains("== Window: BrimeRel MBOX Converter - Demo Version ==", start);
            Assert.Contains("button ActLic \"Activate\"", start);
            // The first tab has no Back button.
            Assert.DoesNotContain("button Back", start);

            // A one-message mailbox is enough to reach the options.
            string options = ToOptions(app, Data.Mailbox(app.Home, "a.mbox", 1));
            Assert.Contains("popup exportType \"PST\" of: PST | EML | EMLx | MSG | HTML | MHT | CSV | MBOX | Yahoo | Gmail | Outlook.com | Thunderbird | PDF | IMAP | Office 365 | DOC | TXT", options);
            // PST is the default type, and with it the name pattern popup is disabled; choosing
            // EML enables it, as the options test checks at its end.
            Assert.Contains("popup fileNames \"Subject + Date (dd-mm-yyyy)\" (disabled) of: Subject + Date (dd-mm-yyyy) | From + Subject + Date (yyyy-mm-dd) | "
                + "From + Subject + Date (dd-mm-yyyy) | Date (dd-mm-yyyy) + From + Subject | Date (yyyy-mm-dd hh:mm:ss) + From + Subject | Date (yyyy-mm-dd-hhmm) | "
                + "From + Date (yyyy-mm-dd-hhmm) | Date (mm-dd-yyyy) + Subject + From | Date(yyyy-mm-dd) + From + Subject | Auto Increment", options);
            // The destination starts at the desktop.
            Assert.Contains("field destPath \"" + app.Desktop + "\"", options);
        }

        [Fact]
        public void SourcesAreAddedOnceRemovedBySelectionAndRemovedAll()
        {
            using var app = new App();
            string file = Data.Mailbox(app.Home, "a.mbox", 1);
            string folder = Path.GetDirectoryName(Data.Mailbox(Path.Combine(app.Home, "mail"), "b.mbox", 1));
            app.Send("click Remove Selected");
            // Removing with nothing selected raises an alert.
            app.Alert("You have not selected any files or folders to remove");

            // Adding the same file three times, over two adds, gives one row.
            AddFiles(app, file, file);
            AddFiles(app, file);
            app.Send("click Add Folders", folder);
            string shown = app.Show();
            // The rows keep the order they were added in.
            Assert.Contains("table fileFolders - 2 row(s)\n  0  " + file + "\n  1  " + folder + "\n", shown);

            app.Send("select fileFolders 0", "click Remove Selected");
            // The remaining row is now at index 0 and is shown with the selection mark.
            Assert.Contains("table fileFolders - 1 row(s)\n  0* " + folder + "\n", app.Show());
            app.Send("click Remove All");
            Assert.Contains("table fileFolders - 0 row(s)", app.Show());
        }

        [Fact]
        public void NextBuildsTheTreeOfValidMailboxesOrAlerts()
        {
            using var app = new App();
            app.Send("click Next");
            // Next with no sources raises an alert.
            app.Alert("You have not selected any files or folders");

            string mail = Path.Combine(app.Home, "mail");
            Data.Mailbox(Path.Combine(mail, "sub"), "b.mbox", 1);
            File.WriteAllText(Path.Combine(mail, "sub", "notes.txt"), "not a mailbox\n");
            // Mailbox content under another extension.
            string other = Data.Mailbox(app.Home, "c.dat", 1);
            string junk = Path.Combine(app.Home, "junk.txt");
            File.WriteAllText(junk, "not a mailbox\n");
            AddFiles(app, Data.Mailbox(app.Home, "a.mbox", 1), other, junk);
            app.Send("click Add Folders", mail);
            string tree = ToTree(app);
            // Six rows: the root, the two files that hold mailboxes, the folder, its sub folder
            // and b.mbox; junk.txt and sub/notes.txt, which hold no mailbox, are left out.
            Assert.Contains("outline Tab2Table - 6 row(s)\n  0  [x] Files/Folders Selected\n  1    [x] " + Path.Combine(app.Home, "a.mbox")
                + "\n  2    [x] " + other + "\n  3    [x] " + mail + "\n  4      [x] sub\n  5        [x] b.mbox\n", tree);
            // The files read to find out whether they are mailboxes are closed again.
            Assert.DoesNotContain(app.OpenFiles(), path => path.StartsWith(app.Home));

            app.Send("click Back", "click Remove All");
            AddFiles(app, junk);
            app.Send("click Next");
            // With only a non-mailbox source, Next raises an alert in place of the tree.
            app.Alert("Sorry! No valid MBOX found.");
        }

        [Fact]
        public void TickedMailboxesLeadToTheOptionsAndNoneTickedAlerts()
        {
            using var app = new App();
            string mail = Path.Combine(app.Home, "mail");
            Data.Mailbox(mail, "a.mbox", 1);
            Data.Mailbox(Path.Combine(mail, "sub"), "b.mbox", 1);
            app.Send("click Add Folders", mail);
            ToTree(app);
            // Row 3 is sub; unticking it also unticks b.mbox below it, while a.mbox stays ticked.
            app.Send("toggle Tab2Table 3");
            string tree = app.Show();
            Assert.Contains("  2      [x] a.mbox\n  3      [ ] sub\n  4        [ ] b.mbox\n", tree);
            app.Send("click Next");
            // One ticked mailbox is enough to go on.
            app.ShowUntil("tab: optionsTab");

            app.Send("click Back", "toggle Tab2Table 0", "click Next");
            // Unticking the root leaves nothing ticked, so Next raises an alert and the tree tab
            // stays.
            app.Alert("No MBOX Found");
            Assert.Contains("tab: treeTab", app.Show());
        }

        [Fact]
        public void OptionsLayOutEachExportTypeAndTheDestination()
        {
            using var app = new App();
            ToOptions(app, Data.Mailbox(app.Home, "a.mbox", 1));
            // PDF shows the attachment radios; choosing extract turns embed off, and no PST box
            // appears.
            app.Send("set exportType PDF", "click extractAttach");
            string pdf = app.Show();
            Assert.Contains("radio embedAttach \"Embed attachments in the PDF\": off", pdf);
            Assert.Contains("radio extractAttach \"Save attachments separately\": on", pdf);
            Assert.DoesNotContain("box pstBox", pdf);

            app.Send("set exportType IMAP");
            string imap = app.Show();
            Assert.Contains("label accounDetails \"Enter IMAP Account Details :\"", imap);
            Assert.Contains("field imapHost", imap);
            // IMAP shows account fields where the destination would be.
            Assert.DoesNotContain("box destBox", imap);

            app.Send("set exportType Gmail");
            string gmail = app.Show();
            Assert.Contains("label accounDetails \"Enter Gmail Account Details :\"", gmail);
            // The provider types name themselves in the label and have no host field.
            Assert.DoesNotContain("field imapHost", gmail);

            app.Send("set exportType Thunderbird");
            // This home has no mail-client profile, so the alert appears and the destination is
            // emptied.
            app.Alert("Thunderbird Not Found");
            Assert.Contains("field destPath \"\"", app.Show());

            // Browse takes the chosen folder as its argument.
            app.Send("set exportType EML", "click Browse", app.Home);
            string eml = app.Show();
            Assert.Contains("field destPath \"" + app.Home + "\"", eml);
            // For EML the name pattern popup is enabled.
            Assert.Contains("popup fileNames \"Subject + Date (dd-mm-yyyy)\" of:", eml);
        }

        [Fact]
        public void BackReturnsThroughTheTabs()
        {
            using var app = new App();
            ToOptions(app, Data.Mailbox(app.Home, "a.mbox", 1));
            app.Send("click Back");
            Assert.Contains("tab: treeTab", app.Show());
            app.Send("click Back");
            string select = app.Show();
            Assert.Contains("tab: selectTab", select);
            Assert.DoesNotContain("button Back", select);
        }

        [Fact]
        public void ActivationIsRefusedAndTheProgramStaysDemo()
        {
            using var app = new App();
            app.Send("click Activate");
            // The activation sheet is dumped in full before the key is typed.
            Assert.Contains("== Sheet: ActivationDialogue ==", app.WaitFor("== end =="));
            app.Send("set licenseKey ABCD-1234", "click Activate Now");
            // The licence server refuses the key.
            Assert.Contains("The licence server refused the key", app.Alert("Activation failed"));
            app.Send("click Cancel");
            app.WaitFor("Sheet closed: ActivationDialogue");
            string shown = app.Show();
            Assert.Contains("== Window: BrimeRel MBOX Converter - Demo Version ==", shown);
            // After Cancel, the title and the Activate button still show the demo.
            Assert.Contains("button ActLic \"Activate\"", shown);

            app.Send("click About");
            Assert.Contains("== Sheet: AboutUsDialogue ==", app.WaitFor("== end =="));
            app.Send("click Close");
            app.WaitFor("Sheet closed: AboutUsDialogue");
        }

        /// <summary>A config file that can't be read alerts; one that holds no product type doesn't.</summary>
        [Theory]
        [InlineData("not written by the program\n", true)]
        [InlineData("", false)]
        public void AConfigFileWithoutAProductTypeLeavesTheDemo(string config, bool unreadable)
        {
            // The callback writes the config file into the home folder before the app starts.
            using var app = new App(home =>
            {
                Directory.CreateDirectory(Path.Combine(home, ".BrimeRel"));
                File.WriteAllText(Path.Combine(home, ".BrimeRel", "MBOXConverter.config"), config);
            }, false);
            if (unreadable)
                app.Alert("ErrorCode008: Error in reading product config file.");
            app.WaitFor("== end ==");
            // 30 messages, so the demo cap shows.
            string shown = ToOptions(app, Data.Mailbox(app.Home, "big.mbox", 30));
            Assert.Contains("BrimeRel MBOX Converter - Demo Version", shown);
            Assert.Contains("button ActLic \"Activate\"", shown);
            Assert.Contains("Demo version will convert upto 25 emails", ExportTests.Export(app, "set exportType EML"));
            // Every file in big is one of the 25 exported messages.
            Assert.Equal(25, Directory.GetFiles(Path.Combine(ExportTests.Output(app.Desktop), "big")).Length);
        }

        [Fact]
        public void BuyHelpAndSupportOpenTheirPages()
        {
            using var app = new App();
            app.Send("click Buy Now", "click Help", "click Support");
            // Buy Now and Help open the same page, so ordinal order puts those two entries first.
            Assert.Equal(new[] { "https://www.brimerel.example/mbox/", "https://www.brimerel.example/mbox/", "https://www.brimerel.example/support.html" }, app.Opened(3).OrderBy(o => o, StringComparer.Ordinal));
        }
    }
}
