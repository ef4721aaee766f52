/*
 * Checks the PST exports by reading the written file as JSON, a tree in which each folder has a
 * Name, a Messages array and a Folders array. The helpers walk that tree. Folders lists a folder's
 * child names sorted, Folder picks one child by name, and Messages counts a folder's messages.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>The PST exports, read from the stand-in's file: a JSON tree of folders, each with
    /// its Name, Messages and Folders.</summary>
    public class PstExportTests
    {
        static JsonElement Root(string pst) => JsonDocument.Parse(File.ReadAllText(pst)).RootElement;

        /// <summary>
        /// Sorted, so the assertions do not depend on the order things were written in.
        /// </summary>
        static string[] Folders(JsonElement folder) => folder.GetProperty("Folders").EnumerateArray().Select(f => f.GetProperty("Name").GetString()).OrderBy(n => n).ToArray();

        /// <summary>
        /// Single throws when the name is missing or repeated, which fails the test.
        /// </summary>
        static JsonElement Folder(JsonElement folder, string name) => folder.GetProperty("Folders").EnumerateArray().Single(f => f.GetProperty("Name").GetString() == name);

        static int Messages(JsonElement folder) => folder.GetProperty("Messages").GetArrayLength();

        [Fact]
        public void OnePstHoldsAFolderPerTagPartWithSharedFoldersReused()
        {
            using var app = new App();
            string mail = ExportTests.Mail(app.Home);
            // A second mailbox in sub, so both mailboxes must share one sub folder.
            Data.Mailbox(Path.Combine(mail, "sub"), "Big.mbox", 30);
            ExportTests.ToOptions(app, mail);
            ExportTests.Export(app, "set exportType PST");

            // Without separate PSTs, one file at the root of the result folder holds everything.
            var root = Root(Path.Combine(ExportTests.Output(app.Desktop), "BrimeRelConvertedPST.pst"));
            Assert.Equal(new[] { "mail" }, Folders(root));
            var folder = Folder(root, "mail");
            Assert.Equal(new[] { "Inbox", "Long", "sub" }, Folders(folder));
            Assert.Equal(3, Messages(Folder(folder, "Inbox")));
            var sub = Folder(folder, "sub");
            Assert.Equal(new[] { "Archive", "Big" }, Folders(sub));
            Assert.Equal(1, Messages(Folder(sub, "Archive")));
            // The demo cap of 25 applies inside the PST too.
            Assert.Equal(25, Messages(Folder(sub, "Big")));
        }

        [Fact]
        public void SeparatePstsLieUnderTheTagPathWithTheMailboxFolder()
        {
            using var app = new App();
            ExportTests.ToOptions(app, ExportTests.Mail(app.Home));
            // sepPST writes one PST per mailbox.
            ExportTests.Export(app, "set exportType PST", "click sepPST");

            string output = ExportTests.Output(app.Desktop);
            Assert.False(File.Exists(Path.Combine(output, "BrimeRelConvertedPST.pst")));
            // Each PST lies in a folder named after its mailbox under the tag path, and holds one
            // top folder of that name.
            var inbox = Root(Path.Combine(output, "mail", "Inbox", "Inbox.pst"));
            Assert.Equal(new[] { "Inbox" }, Folders(inbox));
            Assert.Equal(3, Messages(Folder(inbox, "Inbox")));
            var archive = Root(Path.Combine(output, "mail", "sub", "Archive", "Archive.pst"));
            Assert.Equal(1, Messages(Folder(archive, "Archive")));
        }
    }
}
