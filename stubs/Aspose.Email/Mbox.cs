// Replacement for Aspose.Email's mbox storage over MimeKit's mbox parser: only the members that the
// program calls.
using System;
using System.IO;
using System.Text;
using MimeKit;
using MimeKit.IO;
using MimeKit.IO.Filters;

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
            var unquoted = new FilteredStream(stream);
            unquoted.Add(new UnquoteFilter());
            parser = new MimeParser(unquoted, MimeFormat.Mbox);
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

    /// <summary>Takes one '>' off the lines that start with '>'s and then "From ", as mboxrd quotes them.</summary>
    sealed class UnquoteFilter : MimeFilterBase
    {
        static readonly byte[] from = Encoding.ASCII.GetBytes("From ");
        bool lineStart = true;

        protected override byte[] Filter(byte[] input, int startIndex, int length, out int outputIndex, out int outputLength, bool flush)
        {
            EnsureOutputSize(length, false);
            int end = startIndex + length, count = 0;
            for (int i = startIndex; i < end; i++)
            {
                if (lineStart && input[i] == (byte)'>')
                {
                    int j = i;
                    while (j < end && input[j] == (byte)'>')
                        j++;
                    int k = 0;
                    while (k < from.Length && j + k < end && input[j + k] == from[k])
                        k++;
                    if (k < from.Length && j + k == end && !flush)
                    {
                        // The line may still turn out to be quoted: wait for more input.
                        SaveRemainingInput(input, i, end - i);
                        break;
                    }
                    if (k == from.Length)
                        i++;
                }
                OutputBuffer[count++] = input[i];
                lineStart = input[i] == (byte)'\n';
            }
            outputIndex = 0;
            outputLength = count;
            return OutputBuffer;
        }

        public override void Reset()
        {
            lineStart = true;
            base.Reset();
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
