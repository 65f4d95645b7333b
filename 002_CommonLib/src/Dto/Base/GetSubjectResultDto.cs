/*
 * Result envelope from BaseResultDto that adds one returned subject.
 */
namespace CommonLib.Dto.Base
{
    public class GetSubjectResultDto : BaseResultDto
    {
        public SubjectDto Subject { get; set; }
    }
}
