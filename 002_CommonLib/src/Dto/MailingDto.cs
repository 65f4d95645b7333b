/*
 * Mailing record with subject, text, publish and processing state, plus creation and modification
 * audit fields.
 */
using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы Mailing - содержит информацию о рассылках на первом уровне
    /// </summary>
    public class MailingDto
    {
        public Guid Id { get; set; }

        public string Subject { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// IsPublished and PublishedOn are independent members; nothing here keeps them consistent.
        /// </summary>
        public bool IsPublished { get; set; }

        public DateTime? PublishedOn { get; set; }

        public bool IsSuccessfull { get; set; }

        public DateTime? ProcessedOn { get; set; }
        public DateTime CreatedOn { get; set; }
        
        public Guid CreatedBy { get; set; }
        public DateTime ModifiedOn { get; set; }
        
        public Guid ModifiedBy { get; set; }
    }
}
