using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы ClientDocument - хранит в себе информацию о копиях документов по клиентам, а также сами копии в поле DocumentBody
    /// </summary>
    public class ClientDocumentDto
    {
        public Guid Id { get; set; }
        public string DocumentName { get; set; }
        public string DocumentExt { get; set; }
        public int DocumentTypeId { get; set; }
        public bool IsJpeg
        {
            get
            {
                // This throws when DocumentExt is null. Dots are removed, so ".JPG" becomes "jpg".
                string ext = DocumentExt.ToLower().Replace(".", "");
                return ext == "jpg" || ext == "jpeg";
            }
        }
        public byte[] DocumentBody { get; set; }
    }
}
