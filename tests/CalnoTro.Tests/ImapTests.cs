/*
 * Checks uploads over IMAP to a local test server, which the xUnit class fixture shares with every
 * test in the class. It also checks the alerts for a wrong password, a bad port and a failing
 * provider login. The upload test fills in the account fields on the options tab and answers the
 * completion alert, then reads the resulting folders back with MailKit.
 */
using System.IO;
using System.Linq;
using System.Threading;
using MailKit;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>The uploads by IMAP, to the tests' own dovecot and to the providers' hosts.</summary>
    public class ImapTests : IClassFixture<Dovecot>
    {
        /// <summary>
        /// Its Port is where both the app and the checking client connect.
        /// </summary>
        readonly Dovecot server;

        public ImapTests(Dovecot server)
        {
            this.server = server;
        }

        [Fact]
        public void ImapUploadsEachMailboxUnderTheDatedRootAndTagPath()
        {
            using var app = new App();
            string mail = ExportTests.Mail(app.Home);
            // 30 messages, five over the demo cap.
            Data.Mailbox(mail, "Big.mbox", 30);
            ExportTests.ToOptions(app, mail);
            // Host and port are set explicitly, so the upload goes to the local server.
            app.Send("set exportType IMAP", "set emailAddress " + Dovecot.User, "set passWord " + Dovecot.Password, "set imapHost 127.0.0.1", "set imapPort " + server.Port, "click Next");
            app.WaitFor("Alert: Conversion Completed");
            Assert.Contains("Demo version will convert upto 25 emails", app.WaitFor("Buttons:"));
            // The progress of an upload is refreshed every second until the completion alert is answered.
            Thread.Sleep(1500);
            app.Send("");
            // The Big row shows its 30 counted and 25 sent once the final refresh has landed.
            app.ShowUntil(" | 30 | 25 | Completed");

            using var client = new MailKit.Net.Imap.ImapClient();
            // No TLS, matching the plain connection the app was given.
            client.Connect("127.0.0.1", server.Port, MailKit.Security.SecureSocketOptions.None);
            client.Authenticate(Dovecot.User, Dovecot.Password);
            // The one top-level folder whose name starts with the run prefix; Single fails if the
            // run left none or several.
            var root = client.GetFolder(client.PersonalNamespaces[0]).GetSubfolders().Single(f => f.Name.StartsWith("BrimeRel_"));
            // Opens a folder below that root by its slash-separated tag path and fetches every
            // envelope, from 0 to -1, in server order.
            string[] Subjects(string path)
            {
                var folder = client.GetFolder(root.FullName + "/" + path);
                folder.Open(FolderAccess.ReadOnly);
                return folder.Fetch(0, -1, MessageSummaryItems.Envelope).Select(m => m.Envelope.Subject).ToArray();
            }
            Assert.Equal(new[] { "Message 0", "Grüße aus Köln", "Message 2" }, Subjects("mail/Inbox"));
            Assert.Equal(new[] { "Message 3" }, Subjects("mail/sub/Archive"));
            Assert.Equal(25, Subjects("mail/Big").Length);
            string log = Path.Combine(app.Desktop, "BrimeRel", "MBOXConverter", "SavingLog.txt");
            // An upload has no folder to name, so the log gives a hint in its place.
            Assert.Contains("Destination Path : Check your IMAP account", File.ReadAllText(log));
            // An upload opens the log only.
            Assert.Equal(new[] { log }, app.Opened(1));
        }

        [Fact]
        public void AWrongPasswordOrPortAlertsAndTheLoginBoxIsUsableAgain()
        {
            using var app = new App();
            ExportTests.ToOptions(app, ExportTests.Mail(app.Home));
            app.Send("set exportType IMAP", "set emailAddress " + Dovecot.User, "set passWord wrong", "set imapHost 127.0.0.1", "set imapPort " + server.Port, "click Next");
            app.Alert("Authentication failed");
            string shown = app.Show();
            Assert.Contains("tab: optionsTab", shown);
            // The address field keeps what was typed, and no login progress text is left on
            // screen.
            Assert.Contains("field emailAddress \"" + Dovecot.User + "\"\n", shown);
            Assert.DoesNotContain("checkingText", shown);

            // A port that is not a number fails with the connection wording instead of a password
            // one.
            app.Send("set imapPort 14x3", "click Next");
            Assert.Contains("Please check your internet connection or IMAP host address.", app.Alert("Authentication failed"));
        }

        [Fact]
        public void ProvidersAreReachedOnTheirHostsOrAlertWithTheConnectionWording()
        {
            using var app = new App();
            ExportTests.ToOptions(app, ExportTests.Mail(app.Home));
            // Each provider's alert ends with its own host wording; only the address and password
            // are set, because these types show no host field.
            foreach (var (provider, wording) in new[] { ("Gmail", "Gmail host address."), ("Yahoo", "Yahoo host address."), ("Office 365", "Office 365 host address.") })
            {
                app.Send("set exportType " + provider, "set emailAddress someone", "set passWord secret", "click Next");
                Assert.Contains("Please check your internet connection or " + wording, app.Alert("Authentication failed"));
            }
        }
    }
}
