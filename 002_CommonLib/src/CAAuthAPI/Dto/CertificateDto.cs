/*
 * Certificate record for the authentication API whose client status is derived on read, not
 * stored.
 */
using CommonLib.Common;
using CommonLib.Enums;
using System;

namespace CAAuthAPI.Dto
{
    public class CertificateDto
    {
        public Guid Id { get; set; }
        public string SerialNumber { get; set; }
        public DateTime SubmittedWhen { get; set; }
        public string RawCertificate { get; set; }
        public DateTime? ResolvedWhen { get; set; }
        public RevocationReasons RevocationReason { get; set; }
        public DateTime? RevokedWhen { get; set; }
        /// <summary>
        /// Recomputed on every read from the resolve and revoke dates, the reason and the raw
        /// certificate, so changing any of those changes it.
        /// </summary>
        public CertificateClientStatuses CertificateClientStatus { get { return Utils.GetCertificateClientStatus(ResolvedWhen, RevokedWhen, RevocationReason, RawCertificate); } }
    }
}
