using CommonLib.Common;
using System.Collections.Generic;

namespace CommonLib.Dto
{
    /// <summary>
    /// Описывает структуру сообщения, в последующем сохраняемого в БД, с целью последующей отправки
    /// </summary>
    public class EMailMessageDto
    {
        /// <summary>
        /// The toName argument is never stored. Passing a null to throws in AddRange.
        /// </summary>
        public EMailMessageDto(string toName, IEnumerable<string> to, string subject, string content)
        {
            To = new List<string>();

            To.AddRange(to);
            Subject = subject;
            Content = content;
        }

        public List<string> To { get; set; }
       
        public string Subject { get; set; }
        public string Content { get; set; }

    }
}
