// Replacement for Aspose.Email's MAPI message view of a mail message, over MimeKit: only the
// members that the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public class MapiConversionOptions
    {
        public static MapiConversionOptions UnicodeFormat => new MapiConversionOptions();
    }

    public class MapiMessage
    {
        internal readonly MimeMessage Mime;

        MapiMessage(MimeMessage mime)
        {
            Mime = mime;
            Attachments = new MapiAttachmentCollection();
            Attachments.AddRange(mime.Attachments.OfType<MimePart>().Select(p => new MapiAttachment(p)));
        }

        public static MapiMessage FromMailMessage(MailMessage message) => new MapiMessage(message.Mime);

        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options) => new MapiMessage(message.Mime);

        public string Subject => Mime.Subject ?? "";

        /// <summary>The text body, or the HTML body's text when there is no text part.</summary>
        public string Body => Mime.TextBody
            ?? WebUtility.HtmlDecode(Regex.Replace(Mime.HtmlBody ?? "", "<[^>]*>", ""));

        public string SenderEmailAddress => Mime.From.Mailboxes.FirstOrDefault()?.Address;

        public string SenderSmtpAddress => SenderEmailAddress;

        public DateTime DeliveryTime => Mime.Date.LocalDateTime;

        public string DisplayTo => Display(Mime.To);

        public string DisplayCc => Display(Mime.Cc);

        public MapiAttachmentCollection Attachments { get; }

        static string Display(InternetAddressList list) =>
            string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }

    public class MapiAttachment
    {
        readonly MimePart part;

        internal MapiAttachment(MimePart part) { this.part = part; }

        public string LongFileName => part.FileName;

        public string DisplayName => part.FileName ?? part.ContentType.Name;

        public string FileName => part.FileName;

        /// <summary>Writes the attachment's decoded content.</summary>
        public void Save(string fileName)
        {
            using var file = File.Create(fileName);
            part.Content.DecodeTo(file);
        }
    }
}
