using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class PushCertificateRequestResultDto : BaseResultDto
    {
        /// <summary>
        /// Выданный сертификат в кодировке BASE-64
        /// </summary>
        public string RawCertificate { get; set; }
    }
}
