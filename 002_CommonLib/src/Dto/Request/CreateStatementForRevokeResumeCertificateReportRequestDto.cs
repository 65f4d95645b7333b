/*
 * Request DTO for a statement on one certificate, chosen by Guid. It holds an action and a reason
 * enum, a free-text cause and an optional day count.
 */
using CommonLib.Enums;
using System;

namespace CommonLib.Dto.Request
{
    public class CreateStatementForRevokeResumeCertificateReportRequestDto
    {
        public RevokeResumeActions RevokeResumeAction { get; set; }
        public RevocationReasons Reason { get; set; }
        public string Cause { get; set; }
        public int? PausedDays { get; set; }
        public Guid CertificateId { get; set; }
    }
}
