/*
 * Request DTO for one certificate, chosen by SerialNumber. It pairs a RevocationReasons value with
 * free text, a nullable day count and signed PDF bytes, alongside a DocumentRegistryDto.
 */
using CommonLib.Enums;
using System;

namespace CommonLib.Dto.Request
{
    public class CertificateRevocationRequestDto
    {
        public DateTime RevocationDate { get; set; }
        public RevocationReasons RevocationReason { get; set; }
        public string RevocationReasonComment { get; set; }
        public string SerialNumber { get; set; }
        public int? PausedDays { get; set; }
        public byte[] PdfSignedBytes { get; set; }
        public DocumentRegistryDto DocumentRegistryDto { get; set; }
    }
}
