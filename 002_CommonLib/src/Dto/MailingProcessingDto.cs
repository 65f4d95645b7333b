using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы MailingProcessing - содержит информацию на 2 этапе рассылки, хранится в очереди ожидания отравления, включает в себя информацию о получателе
    /// </summary>
    public class MailingProcessingDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// опосляется на 1 этапа рассылки
        /// </summary>
        public Guid MailingId { get; set; }

        public string EmailTo { get; set; }

        public string Subject { get; set; }

        public string Text { get; set; }

        public bool IsSent { get; set; }

        public DateTime? ProcessedOn { get; set; }

        public string LastError { get; set; }
    }
}
