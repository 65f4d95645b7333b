/*
 * Defines an asynchronous callback signature taking subject and certificate data, yielding a
 * result object.
 */
using CommonLib.Dto;
using CommonLib.Dto.Result;
using System.Threading.Tasks;

namespace CryptoAPILib
{
    public delegate Task<AddCertificateRequestToCAResultDto> AddCertificateRequestToCA(SubjectDto subjectDto, CertificateDto certificateDto);
}
