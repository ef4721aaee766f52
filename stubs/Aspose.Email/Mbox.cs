// Replacement for Aspose.Email's mbox storage over MimeKit's mbox parser: only the members that the
// program calls.
using System;
using System.IO;
using System.Text;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public abstract class MboxStorageReader : IDisposable
    {
        /// <summary>The next message, or null at the end of the mailbox.</summary>
        public abstract MailMessage ReadNextMessage();

        public abstract int GetTotalItemsCount();

        public abstract void Dispose();
    }

    public class MboxrdStorageReader : MboxStorageReader
    {
        readonly Stream stream;
        readonly bool leaveOpen;
        readonly MimeParser parser;

        public MboxrdStorageReader(string filePath, bool leaveOpen) : this(File.OpenRead(filePath), false) { }

        public MboxrdStorageReader(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
            parser = new MimeParser(stream, MimeFormat.Mbox, true);
        }

        public override MailMessage ReadNextMessage() => parser.IsEndOfStream ? null : new MailMessage(parser.ParseMessage());

        /// <summary>Counts the "From " lines that start the messages, from the stream's start.</summary>
        public override int GetTotalItemsCount()
        {
            stream.Position = 0;
            int count = 0;
            var reader = new StreamReader(stream, Encoding.Latin1, false, 65536, true);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("From ", StringComparison.Ordinal))
                    count++;
            }
            return count;
        }

        public override void Dispose()
        {
            if (!leaveOpen)
                stream.Dispose();
        }
    }

    public abstract class MboxStorageWriter : IDisposable
    {
        public abstract void WriteMessage(MailMessage message);

        public abstract void Dispose();
    }

    /// <summary>Writes mboxrd: a "From " line before each message, and body lines that start with
    /// any number of '>' and then "From " quoted with one more '>'.</summary>
    public class MboxrdStorageWriter : MboxStorageWriter
    {
        readonly Stream stream;
        readonly bool leaveOpen;

        public MboxrdStorageWriter(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
        }

        public override void WriteMessage(MailMessage message)
        {
            var mime = new MemoryStream();
            message.Mime.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, mime);
            var text = new StringBuilder("From ")
                .Append(message.Mime.From.Mailboxes.FirstOrDefaultAddress() ?? "MAILER-DAEMON").Append(' ')
                .Append(message.Mime.Date.UtcDateTime.ToString("ddd MMM d HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
            foreach (var line in Encoding.Latin1.GetString(mime.ToArray()).Split('\n'))
            {
                if (line.TrimStart('>').StartsWith("From ", StringComparison.Ordinal))
                    text.Append('>');
                text.Append(line).Append('\n');
            }
            byte[] bytes = Encoding.Latin1.GetBytes(text.Append('\n').ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public override void Dispose()
        {
            stream.Flush();
            if (!leaveOpen)
                stream.Dispose();
        }
    }

    static class MailboxExtensions
    {
        public static string FirstOrDefaultAddress(this System.Collections.Generic.IEnumerable<MailboxAddress> mailboxes)
        {
            foreach (var mailbox in mailboxes)
                return mailbox.Address;
            return null;
        }
    }
}
