/*
 * Builds mail texts and mbox files for the tests. Message assembles headers and a plain-text or
 * HTML body, and with an attachment wraps them in a multipart/mixed part, optionally followed by a
 * message/rfc822 part. Mailbox joins finished messages into one mbox file, putting a "From "
 * envelope line before each and quoting body lines so that they can't be taken for a separator.
 * The count overload fills a mailbox with numbered default messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CalnoTro.Tests
{
    /// <summary>Mailboxes for the tests, written as mboxrd: body lines that start with '>'s and then
    /// "From " quoted with one more '>'.</summary>
    static class Data
    {
        /// <summary>A text message, or HTML only when html is given; with a text attachment, and an
        /// attached message (without a disposition), when given.</summary>
        public static string Message(int number, string subject = null, string attachment = null, string cc = null, string html = null, string attachedMessage = null)
        {
            subject ??= "Message " + number;
            // Message n is dated n days after a fixed base time, so the number also fixes its date
            // and its place in time order; the offset is written as a literal +0000.
            string date = new DateTime(2024, 1, 1, 10, 0, 0).AddDays(number).ToString("ddd, dd MMM yyyy HH:mm:ss") + " +0000";
            var text = new StringBuilder()
                .Append("From: Alice Sender <alice@example.com>\n")
                .Append("To: Bob Receiver <bob@example.com>\n")
                .Append(cc == null ? "" : "Cc: " + cc + "\n")
                .Append("Subject: ").Append(subject.Any(c => c > 127) ? "=?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(subject)) + "?=" : subject).Append('\n')
                .Append("Date: ").Append(date).Append('\n')
                .Append("Message-ID: <m").Append(number).Append("@example.com>\nMIME-Version: 1.0\n");
            // The text body has one line starting "From " and one starting ">From ", so that the
            // mboxrd quoting in Mailbox and its undoing on reading are both exercised.
            string body = html == null ? "Content-Type: text/plain; charset=utf-8\n\nBody of message " + number + ".\nFrom here a line.\n>From the quoted line.\n"
                : "Content-Type: text/html; charset=utf-8\n\n" + html + "\n";
            // Without an attachment, the body's Content-Type becomes the message's only top-level
            // content type.
            if (attachment == null)
                return text.Append(body).ToString();
            // The body becomes the first part under the boundary "b"; the attachment holds the
            // base64 of "Content of " plus its name, which the tests compare after export.
            text.Append("Content-Type: multipart/mixed; boundary=\"b\"\n\n--b\n").Append(body)
                .Append("--b\nContent-Type: text/plain; name=\"").Append(attachment).Append("\"\nContent-Disposition: attachment; filename=\"").Append(attachment)
                .Append("\"\nContent-Transfer-Encoding: base64\n\n").Append(Convert.ToBase64String(Encoding.UTF8.GetBytes("Content of " + attachment))).Append('\n');
            // The attached message is inserted as it is after its part header, with no
            // Content-Disposition.
            if (attachedMessage != null)
                text.Append("--b\nContent-Type: message/rfc822\n\n").Append(attachedMessage);
            return text.Append("--b--\n").ToString();
        }

        /// <summary>Writes the messages as an mbox at dir/name and returns its path.</summary>
        public static string Mailbox(string dir, string name, params string[] messages)
        {
            Directory.CreateDirectory(dir);
            var text = new StringBuilder();
            foreach (var message in messages)
                text.Append("From alice@example.com Mon Jan  1 10:00:00 2024\n").Append(Regex.Replace(message, "^>*From ", ">$0", RegexOptions.Multiline)).Append('\n');
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text.ToString());
            return path;
        }

        /// <summary>
        /// Writes messages 0 to count - 1, each with its default subject and no attachment.
        /// </summary>
        public static string Mailbox(string dir, string name, int count) =>
            Mailbox(dir, name, Enumerable.Range(0, count).Select(i => Message(i)).ToArray());
    }
}
