/*
 * Result that carries a Guid Id in addition to the base success flag and message.
 */
using CommonLib.Dto.Base;
using System;

namespace CommonLib.Dto.Result
{
    public class AddConfirmationResultDto : BaseResultDto
    {
        public Guid Id { get; set; }
    }
}
