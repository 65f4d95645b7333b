/*
 * Short certificate summary whose display status text is derived from disposition, revocation
 * reason and expiry date.
 */
using CommonLib.Common;
using CommonLib.Enums;
using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO с сжаой информацией о сертификате
    /// </summary>
    public class CertificateInfoDto
    {
        public string SerialNumber { get; set; }
        /// <summary>
        /// Issue time, disposition and revocation reason are public fields marked NonSerialized,
        /// unlike the other members, which are properties.
        /// </summary>
        [NonSerialized]
        public DateTime IssuedWhen;
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public string Issuer { get; set; }
        public string CommonName { get; set; }
        [NonSerialized]
        public CertificateDispositions Disposition;
        [NonSerialized]
        public RevocationReasons RevocationReason;
        
        /// <summary>
        /// Maps the status from Utils to Russian text. For Issued it also compares NotAfter with
        /// local now, so an issued certificate whose NotAfter was yesterday reads as expired.
        /// NotBefore is not checked.
        /// </summary>
        public string CertificateStatusText
        {
            get
            {
                CertificateClientStatuses result = Utils.GetCertificateClientStatus(this.Disposition, this.RevocationReason);

                if (result == CertificateClientStatuses.Issued)
                {
                    return NotAfter > DateTime.Now ? "Сертификат действителен" : "Сертификат просрочен";
                }
                else if (result == CertificateClientStatuses.Revoked)
                {
                    return "Сертификат отозван";
                }
                else if (result == CertificateClientStatuses.Paused)
                {
                    return "Сертификат приостановлен";
                }
                // Any other status yields an empty string, not null.
                return "";
            }
        }
    }
}
