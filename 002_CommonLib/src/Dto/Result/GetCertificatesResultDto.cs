/*
 * Result carrying a CertificateDto sequence, typed as IEnumerable, so it may be enumerated lazily.
 */
using CommonLib.Dto.Base;
using System.Collections.Generic;

namespace CommonLib.Dto.Result
{
    public class GetCertificatesResultDto : BaseResultDto
    {
        public IEnumerable<CertificateDto> Certificates { get; set; }
    }
}
