// Replacement for Aspose.Email's mbox storage over MimeKit: only the members that the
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
        readonly BufferedStream input;
        bool started;

        public MboxrdStorageReader(string filePath, bool leaveOpen) : this(File.OpenRead(filePath), false) { }

        public MboxrdStorageReader(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
            input = new BufferedStream(stream, 65536);
        }

        /// <summary>Reads up to the next "From " line, takes one '>' off the lines that start with
        /// '>'s and then "From ", as mboxrd quotes them, and loads the message.</summary>
        public override MailMessage ReadNextMessage()
        {
            byte[] line;
            while (!started && (line = ReadLine()) != null)
                started = IsFromLine(line, 0);
            if (!started)
                return null;
            var message = new MemoryStream();
            started = false;
            while ((line = ReadLine()) != null && !(started = IsFromLine(line, 0)))
            {
                int quotes = 0;
                while (quotes < line.Length && line[quotes] == (byte)'>')
                    quotes++;
                int skip = quotes > 0 && IsFromLine(line, quotes) ? 1 : 0;
                message.Write(line, skip, line.Length - skip);
            }
            // The blank line before the next "From " line separates the messages.
            byte[] bytes = message.ToArray();
            int length = bytes.Length;
            if (length >= 2 && bytes[length - 1] == (byte)'\n' && bytes[length - 2] == (byte)'\n')
                length--;
            else if (length >= 4 && bytes.AsSpan(length - 4).SequenceEqual("\r\n\r\n"u8))
                length -= 2;
            return new MailMessage(MimeMessage.Load(new MemoryStream(bytes, 0, length)));
        }

        static bool IsFromLine(byte[] line, int offset) => line.AsSpan(offset).StartsWith("From "u8);

        /// <summary>The next line with its line end, or null at the end of the stream.</summary>
        byte[] ReadLine()
        {
            var line = new MemoryStream();
            int b;
            while ((b = input.ReadByte()) != -1)
            {
                line.WriteByte((byte)b);
                if (b == '\n')
                    break;
            }
            return line.Length == 0 ? null : line.ToArray();
        }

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
            var date = message.Mime.Date.UtcDateTime;
            var text = new StringBuilder("From ")
                .Append(message.Mime.From.Mailboxes.FirstOrDefaultAddress() ?? "MAILER-DAEMON").Append(' ')
                .Append(FormattableString.Invariant($"{date:ddd MMM} {date.Day,2} {date:HH:mm:ss yyyy}")).Append('\n');
            foreach (var line in Encoding.Latin1.GetString(mime.ToArray()).TrimEnd('\n').Split('\n'))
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
