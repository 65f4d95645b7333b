using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы Confirmation - отвечает за подтверждения владения своими учетными записями
    /// </summary>
    public class ConfirmationDto
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string CheckCode { get; set; }
        public DateTime DateInsert { get; set; }
        public DateTime? DateConfirmation { get; set; }
        public Guid UserId { get; set; }
    }
}
