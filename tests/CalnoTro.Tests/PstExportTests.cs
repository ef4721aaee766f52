using System.IO;
using System.Linq;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>The PST exports, read back with PersonalStorage.FromFile.</summary>
    public class PstExportTests
    {
        [Fact]
        public void OnePstHoldsAFolderPerTagPartWithSharedFoldersReused()
        {
            using var app = new App();
            string mail = ExportTests.Mail(app.Home);
            Data.Mailbox(Path.Combine(mail, "sub"), "Big.mbox", 30);
            ExportTests.ToOptions(app, mail);
            ExportTests.Export(app, "set exportType PST");

            var root = PersonalStorage.FromFile(Path.Combine(ExportTests.Output(app.Desktop), "BrimeRelConvertedPST.pst")).RootFolder;
            Assert.Equal(new[] { "mail" }, root.GetSubFolders().Select(f => f.DisplayName));
            var folder = root.GetSubFolder("mail");
            Assert.Equal(new[] { "Inbox", "sub" }, folder.GetSubFolders().Select(f => f.DisplayName).OrderBy(n => n));
            Assert.Equal(3, folder.GetSubFolder("Inbox").ContentCount);
            var sub = folder.GetSubFolder("sub");
            Assert.Equal(new[] { "Archive", "Big" }, sub.GetSubFolders().Select(f => f.DisplayName).OrderBy(n => n));
            Assert.Equal(1, sub.GetSubFolder("Archive").ContentCount);
            Assert.Equal(25, sub.GetSubFolder("Big").ContentCount);
        }

        [Fact]
        public void SeparatePstsLieUnderTheTagPathWithTheMailboxFolder()
        {
            using var app = new App();
            ExportTests.ToOptions(app, ExportTests.Mail(app.Home));
            ExportTests.Export(app, "set exportType PST", "click sepPST");

            string output = ExportTests.Output(app.Desktop);
            Assert.False(File.Exists(Path.Combine(output, "BrimeRelConvertedPST.pst")));
            var inbox = PersonalStorage.FromFile(Path.Combine(output, "mail", "Inbox", "Inbox.pst")).RootFolder;
            Assert.Equal(new[] { "Inbox" }, inbox.GetSubFolders().Select(f => f.DisplayName));
            Assert.Equal(3, inbox.GetSubFolder("Inbox").ContentCount);
            var archive = PersonalStorage.FromFile(Path.Combine(output, "mail", "sub", "Archive", "Archive.pst")).RootFolder;
            Assert.Equal(1, archive.GetSubFolder("Archive").ContentCount);
        }
    }
}
