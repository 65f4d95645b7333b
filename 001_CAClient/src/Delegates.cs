/*
 * Declares async callback signatures that each report success as a bool: creating a key pair and
 * CSR for a subject on a card reader, posting a signed PDF with its registry data, and revoking a
 * certificate.
 */
using CommonLib.Dto;
using CommonLib.Dto.Request;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace CAClient
{
    public delegate Task<bool> CreateKeyPairAndCSRAction(SubjectDto subjectData, string cardReader);
    public delegate Task<bool> PostSignedAction(byte[] pdfSignedBytes, CertificateDto certificatedDto, DocumentRegistryDto documentRegistryDto, string tokenSerialNumber, X509Certificate2 selectedCertificate);
    public delegate Task<bool> RevokeCertificateAction(CertificateDto currentCertRow, CertificateRevocationRequestDto model, X509Certificate2 selectedCertificate);
}
