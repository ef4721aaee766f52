// Replacement for Aspose.Email's IMAP client over MailKit, and the Exchange types that
// Export.savetoOffice365 names (for the build; nothing calls that method): only the members that
// the program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Security;

namespace Aspose.Email.Clients
{
    public enum SecurityOptions { Auto }
}

namespace Aspose.Email.Clients.Imap
{
    using Aspose.Email.Clients;

    public class ImapFolderInfo
    {
        internal ImapFolderInfo(IMailFolder folder) { Name = folder.FullName; }

        public string Name { get; }
    }

    public class ImapFolderInfoCollection : List<ImapFolderInfo>
    {
        internal ImapFolderInfoCollection(IEnumerable<IMailFolder> folders) : base(folders.Select(f => new ImapFolderInfo(f))) { }
    }

    /// <summary>Connects and logs in on first use. Failures carry the server's reply in their
    /// message, and a timeout's message starts with the word TimeoutException.</summary>
    public class ImapClient
    {
        readonly string host;
        readonly int port;
        readonly string username;
        readonly string password;
        MailKit.Net.Imap.ImapClient client;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        public int Timeout { get; set; } = 100000;

        /// <summary>
        /// The property is stored but never read: Call always connects with MailKit's
        /// SecureSocketOptions.Auto, whereas Aspose.Email's client connects with the security
        /// option that is set.
        /// </summary>
        public SecurityOptions SecurityOptions { get; set; } = SecurityOptions.Auto;

        T Call<T>(Func<MailKit.Net.Imap.ImapClient, T> call)
        {
            try
            {
                if (client == null || !client.IsConnected)
                {
                    client = new MailKit.Net.Imap.ImapClient { Timeout = Timeout };
                    client.Connect(host, port, SecureSocketOptions.Auto);
                    client.Authenticate(username, password);
                }
                return call(client);
            }
            catch (Exception e) when (e is TimeoutException || e.InnerException is TimeoutException || e is OperationCanceledException)
            {
                throw new ImapException("TimeoutException: " + e.Message, e);
            }
            catch (Exception e) when (!(e is ImapException))
            {
                throw new ImapException(e.Message, e);
            }
        }

        IMailFolder Root(MailKit.Net.Imap.ImapClient imap) => imap.GetFolder(imap.PersonalNamespaces[0]);

        public ImapFolderInfoCollection ListFolders() => Call(imap => new ImapFolderInfoCollection(Root(imap).GetSubfolders()));

        public ImapFolderInfoCollection ListFolders(string folderName) => Call(imap => new ImapFolderInfoCollection(imap.GetFolder(folderName).GetSubfolders()));

        public bool ExistFolder(string folderName, out ImapFolderInfo folderInfo)
        {
            folderInfo = Call(imap =>
            {
                try
                {
                    return new ImapFolderInfo(imap.GetFolder(folderName));
                }
                catch (FolderNotFoundException)
                {
                    return null;
                }
            });
            return folderInfo != null;
        }

        /// <summary>Creates the folder at that path, with any missing folder above it.</summary>
        public void CreateFolder(string folderName) => Call(imap =>
        {
            var folder = Root(imap);
            foreach (var part in folderName.Split(folder.DirectorySeparator == '\0' ? '/' : folder.DirectorySeparator))
            {
                try
                {
                    folder = folder.GetSubfolder(part);
                }
                catch (FolderNotFoundException)
                {
                    folder = folder.Create(part, true);
                }
            }
            return folder;
        });

        public void SelectFolder(string folderName) => Call(imap => imap.GetFolder(folderName).Open(FolderAccess.ReadWrite));

        public string AppendMessage(string folderName, MailMessage message) =>
            Call(imap => imap.GetFolder(folderName).Append(message.Mime)?.ToString());
    }

    public class ImapException : Exception
    {
        public ImapException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        /// <summary>
        /// RootUri and Uri have no setter and stay null in this stub, unlike Aspose.Email, where
        /// they hold the mailbox's root folder URI and the folder's URI.
        /// </summary>
        public string RootUri { get; }
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; }
    }

    public class ExchangeFolderInfoCollection : List<ExchangeFolderInfo>
    {
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    using Aspose.Email.Clients.Exchange;

    public interface IEWSClient
    {
        ExchangeMailboxInfo GetMailboxInfo();

        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folder);

        ExchangeFolderInfo CreateFolder(string parentUri, string folderName);

        ExchangeFolderInfoCollection ListSubFolders(string folderUri);

        string AppendMessage(string folderUri, MailMessage message);
    }
}
