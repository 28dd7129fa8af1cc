using System.Collections.Generic;
using System.Threading.Tasks;

namespace AquaMaster.Core.Services
{
    public interface IMailService
    {
        bool CanSendEmail { get; }

        bool CanSendAttachments { get; }

        Task ComposeEmail(string to, string cc = null, string subject = null, string body = null,
            bool isHtml = false, List<EmailAttachment> attachments = null, string dialogTitle = null);
    }

    /// <summary>
    /// A file attached to a mail; Content holds its text in parts, written one after the other.
    /// </summary>
    public class EmailAttachment
    {
        public string ContentType { get; set; }

        public string FileName { get; set; }

        public string[] Content { get; set; }
    }
}
