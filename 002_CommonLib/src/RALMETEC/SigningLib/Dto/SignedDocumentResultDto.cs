/*
 * Result envelope from BaseResultDto carrying the signed file as bytes.
 */
using CommonLib.Dto.Base;

namespace RALMETEC.SigningLib.Dto
{
    public class SignedDocumentResultDto : BaseResultDto
    {
        public byte[] SignedFile { get; set; }
    }
}
