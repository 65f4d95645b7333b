/*
 * Result envelope from BaseResultDto carrying a sequence of users.
 */
using System.Collections.Generic;

namespace CommonLib.Dto.Base
{
    public class GetUsersListResultDto : BaseResultDto
    {
        public IEnumerable<UserDto> Users { get; set; }
    }
}
