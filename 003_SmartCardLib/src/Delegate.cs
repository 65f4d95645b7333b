/*
 * Declares an asynchronous callback type that takes subject and certificate DTOs and returns a
 * result DTO.
 */
using CommonLib.Dto;
using CommonLib.Dto.Result;
using System.Threading.Tasks;

namespace SmartCardLib
{
    public delegate Task<AddCertificateRequestToCAResultDto> AddCertificateRequestToCA(SubjectDto subjectDto, CertificateDto certificateDto);
}
