/*
 * Request DTO pairing a Guid Id with a CheckCode string.
 */
using System;

namespace CommonLib.Dto.Request
{
    public class CheckConfirmationRequestDto
    {
        public Guid Id { get; set; }
        public string CheckCode { get; set; }
    }
}
