// Replacement for Aspose.Email's MAPI message view of a mail message, over MimeKit: only the
// members that the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using MimeKit.Text;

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
            // An attached message counts with or without a disposition.
            Attachments.AddRange(mime.BodyParts.Where(e => e is MessagePart || (e is MimePart && e.IsAttachment)).Select(e => new MapiAttachment(e)));
        }

        public static MapiMessage FromMailMessage(MailMessage message) => new MapiMessage(message.Mime);

        /// <summary>
        /// The options are ignored in this stub, unlike Aspose.Email, where they choose the format
        /// of the MAPI message, such as Unicode.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options) => new MapiMessage(message.Mime);

        public string Subject => Mime.Subject ?? "";

        /// <summary>The text body, or the HTML body's text when there is no text part.</summary>
        public string Body => Mime.TextBody ?? HtmlText(Mime.HtmlBody ?? "");

        public string SenderEmailAddress => Mime.From.Mailboxes.FirstOrDefault()?.Address;

        public string SenderSmtpAddress => SenderEmailAddress;

        public DateTime DeliveryTime => Mime.Date.LocalDateTime;

        public string DisplayTo => Display(Mime.To);

        public string DisplayCc => Display(Mime.Cc);

        public MapiAttachmentCollection Attachments { get; }

        static readonly HashSet<HtmlTagId> blocks = new HashSet<HtmlTagId> { HtmlTagId.P, HtmlTagId.Div, HtmlTagId.TR, HtmlTagId.LI, HtmlTagId.HR, HtmlTagId.Table,
            HtmlTagId.H1, HtmlTagId.H2, HtmlTagId.H3, HtmlTagId.H4, HtmlTagId.H5, HtmlTagId.H6, HtmlTagId.Pre, HtmlTagId.BlockQuote };

        /// <summary>The text of the elements but the title, style and script, a line per block.</summary>
        static string HtmlText(string html)
        {
            var text = new StringBuilder();
            var tokenizer = new HtmlTokenizer(new StringReader(html));
            var skipped = HtmlTagId.Unknown;
            while (tokenizer.ReadNextToken(out var token))
            {
                if (token is HtmlTagToken tag)
                {
                    if (tag.Id == HtmlTagId.Title || tag.Id == HtmlTagId.Style || tag.Id == HtmlTagId.Script)
                        skipped = tag.IsEndTag ? HtmlTagId.Unknown : tag.Id;
                    else if (tag.Id == HtmlTagId.Br || (tag.IsEndTag && blocks.Contains(tag.Id)))
                        text.Append('\n');
                }
                else if (token is HtmlDataToken data && skipped == HtmlTagId.Unknown)
                    text.Append(Regex.Replace(data.Data, @"\s+", " "));
            }
            return string.Join("\n", text.ToString().Split('\n').Select(line => line.Trim()));
        }

        static string Display(InternetAddressList list) =>
            string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }

    public class MapiAttachment
    {
        readonly MimeEntity entity;

        internal MapiAttachment(MimeEntity entity) { this.entity = entity; }

        /// <summary>A part's file name; an attached message's, else its subject.</summary>
        public string LongFileName => entity is MimePart part ? part.FileName : entity.ContentDisposition?.FileName ?? ((MessagePart)entity).Message.Subject;

        public string DisplayName => LongFileName ?? entity.ContentType.Name;

        public string FileName => LongFileName;

        /// <summary>Writes a part's decoded content, or the attached message.</summary>
        public void Save(string fileName)
        {
            using var file = File.Create(fileName);
            if (entity is MimePart part)
                part.Content.DecodeTo(file);
            else
                ((MessagePart)entity).Message.WriteTo(file);
        }
    }
}
