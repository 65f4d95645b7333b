using CommonLib.Enums;
using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы DocumentRegistry - таблица с регистрацией выгружаемых и выгружаемых с сертификатов документов, включает в себя как форматированные по формам документы, так и присоединенные скан копии документов
    /// </summary>
    public class DocumentRegistryDto
    {
        public virtual Guid Id { get; set; }
        /// <summary>
        /// указывается id одного из трех объектов, который в последствии отображается в качетсве ссылки, могут ссылаться - на RequestId - запрос сертификата, CertificateId - по которому была выдана, или был распечатан, или был отозван, ClientId - если это присоединение документа по клиенту
        /// </summary>
        public Guid OwnerEntityId { get; set; }
        public ReportsDocumentsTypes ReportDocumentType { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string PrinterName { get; set; }
        public DateTime PrintedOn { get; set; }
        public Guid PrintedBy { get; set; }
        public string IpAddress { get; set; }
        public bool IsSignedByClient { get; set; }
        public byte[] DocumentBody { get; set; }
    }
}
