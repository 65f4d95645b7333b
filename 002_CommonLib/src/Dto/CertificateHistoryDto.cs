/*
 * One history row for a certificate: its client status, when and by whom an action happened,
 * details and a linked document id.
 */
using CommonLib.Enums;
using Newtonsoft.Json;
using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы View_CertificateHistory для показа истории сертификата
    /// </summary>
    public class CertificateHistoryDto
    {
        public CertificateClientStatuses CertificateClientStatus { get; set; }
        /// <summary>
        /// Numeric form of CertificateClientStatus, read-only and recomputed on each read.
        /// </summary>
        public int CertificateClientStatusInt { get { return (int)CertificateClientStatus; } }
        public DateTime? ActionDate { get; set; }
        public Guid? ActionUserId { get; set; }
        public string Details { get; set; }
        public Guid? DocRegId { get; set; }
        public bool IsClientNotifiedAboutExpire { get; set; }
        public int HistoryId { get; set; }
        public bool IsStatusChangedInThisRow { get; set; }
        /// <summary>
        /// Зарезервиованное поле
        /// </summary>
        [JsonIgnore]
        public DateTime? NextDate { get; set; }
    }
}
