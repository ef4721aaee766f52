// Replacement for Aspose.Email's message, save options and licence, over MimeKit: only the members
// that the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email
{
    /// <summary>A mail message, kept as a MimeKit message.</summary>
    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        internal MailMessage(MimeMessage mime) { Mime = mime; }

        /// <summary>
        /// BodyEncoding is stored but never read here, so it has no effect on what Save writes,
        /// unlike Aspose.Email, where it sets the encoding of the body.
        /// </summary>
        public Encoding BodyEncoding { get; set; }

        public string Subject => Mime.Subject ?? "";

        public DateTime Date => Mime.Date.LocalDateTime;

        public MailAddress From => Mime.From.Mailboxes.Select(m => new MailAddress(m)).FirstOrDefault();

        public MailAddressCollection To => new MailAddressCollection(Mime.To);

        public MailAddressCollection CC => new MailAddressCollection(Mime.Cc);

        public MailAddressCollection Bcc => new MailAddressCollection(Mime.Bcc);

        public void Save(string fileName, SaveOptions options) => options.Save(this, fileName);

        /// <summary>The message as an HTML page: the header block (From, Sent, To, Cc, Subject), then the body.</summary>
        internal string ToHtmlPage(bool writeHeader)
        {
            var page = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(Subject)).Append("</title></head><body>\n");
            if (writeHeader)
            {
                void Row(string label, string value)
                {
                    if (!string.IsNullOrEmpty(value))
                        page.Append("<b>").Append(label).Append(":</b> ").Append(WebUtility.HtmlEncode(value)).Append("<br>\n");
                }
                Row("From", Mime.From.ToString());
                Row("Sent", Date.ToString("dddd, MMMM d, yyyy h:mm tt", System.Globalization.CultureInfo.InvariantCulture));
                Row("To", Mime.To.ToString());
                Row("Cc", Mime.Cc.ToString());
                Row("Subject", Subject);
                page.Append("<hr>\n");
            }
            if (Mime.HtmlBody != null)
            {
                var body = Regex.Match(Mime.HtmlBody, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                page.Append(body.Success ? body.Groups[1].Value : Mime.HtmlBody);
            }
            else
                page.Append(WebUtility.HtmlEncode(Mime.TextBody ?? "").Replace("\r\n", "\n").Replace("\n", "<br>\n"));
            return page.Append("\n</body></html>\n").ToString();
        }
    }

    public class MailAddress
    {
        readonly MailboxAddress address;

        internal MailAddress(MailboxAddress address) { this.address = address; }

        public override string ToString() => address.ToString();
    }

    public class MailAddressCollection : List<MailAddress>
    {
        internal MailAddressCollection(InternetAddressList list) : base(list.Mailboxes.Select(m => new MailAddress(m))) { }

        public override string ToString() => string.Join(", ", this);
    }

    /// <summary>How Save writes a message: DefaultEml the MIME message, DefaultHtml an HTML page.</summary>
    public abstract class SaveOptions
    {
        public static SaveOptions DefaultEml => new EmlSaveOptions();

        public static SaveOptions DefaultHtml => new HtmlSaveOptions();

        internal abstract void Save(MailMessage message, string fileName);
    }

    public class EmlSaveOptions : SaveOptions
    {
        internal override void Save(MailMessage message, string fileName) => message.Mime.WriteTo(fileName);
    }

    [Flags]
    public enum HtmlFormatOptions { WriteHeader = 1, DisplayAsOutlook = 2 }

    [Flags]
    public enum MhtFormatOptions { WriteHeader = 1, DisplayAsOutlook = 2 }

    public class HtmlSaveOptions : SaveOptions
    {
        /// <summary>
        /// Only the WriteHeader flag is read, here and in MhtSaveOptions: DisplayAsOutlook and
        /// CheckBodyContentEncoding are ignored, while Aspose.Email uses DisplayAsOutlook to lay
        /// the header out as Outlook does.
        /// </summary>
        public HtmlFormatOptions HtmlFormatOptions { get; set; }

        public bool CheckBodyContentEncoding { get; set; }

        internal override void Save(MailMessage message, string fileName) =>
            File.WriteAllText(fileName, message.ToHtmlPage(HtmlFormatOptions.HasFlag(HtmlFormatOptions.WriteHeader)), new UTF8Encoding(false));
    }

    /// <summary>Writes the HTML page as MHTML: multipart/related with the message's inline parts.</summary>
    public class MhtSaveOptions : SaveOptions
    {
        public MhtFormatOptions MhtFormatOptions { get; set; }

        public bool CheckBodyContentEncoding { get; set; }

        internal override void Save(MailMessage message, string fileName)
        {
            var related = new MultipartRelated();
            related.Add(new TextPart("html") { Text = message.ToHtmlPage(MhtFormatOptions.HasFlag(MhtFormatOptions.WriteHeader)) });
            foreach (var part in message.Mime.BodyParts.OfType<MimePart>().Where(p => p.ContentId != null && !p.IsAttachment))
                related.Add(part);
            var mht = new MimeMessage();
            mht.From.AddRange(message.Mime.From);
            mht.Subject = message.Subject;
            mht.Date = message.Mime.Date;
            mht.Body = related;
            mht.WriteTo(fileName);
        }
    }

    /// <summary>The replacements have no evaluation limits to lift: the licence is read and changes nothing.</summary>
    public class License
    {
        public void SetLicense(Stream stream) => new StreamReader(stream).ReadToEnd();
    }
}
