/*
 * Result that returns report PDF bytes and a DocumentRegistryDto, plus a flag telling whether a
 * visit to the CA office is needed.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class CreateDocumentRegistryReportPdfResultDto : BaseResultDto
    {
        public bool IsNeedToVisitCAOffice { get; set; }
        public byte[] ReportPdfBytes { get; set; }
        public DocumentRegistryDto DocumentRegistryDto { get; set; }
    }
}
