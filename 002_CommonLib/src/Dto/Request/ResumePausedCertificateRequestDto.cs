namespace CommonLib.Dto.Request
{
    /// <summary>
    /// Resumes a paused signing; the signed PDF bytes go with the registry record.
    /// </summary>
    public class ResumePausedCertificateRequestDto
    {
        // Token SerialNumber
        public string SerialNumber { get; set; }

        public DocumentRegistryDto DocumentRegistryDto { get; set; }

        // Imzolanmış PDF Bytes, xdocument registry ga save qilish ucun
        public byte[] PdfSignedBytes { get; set; }
    }
}
