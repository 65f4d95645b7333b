/*
 * Shared static holders for a log delegate and the users list; both start null.
 */
using CommonLib.Dto;
using System.Collections.Generic;

namespace CommonLib
{
    public static class CommonObject
    {
        public static WriteLogAction WriteLog { get; set; }
        public static List<UserDto> UsersList { get; set; }
    }
}
