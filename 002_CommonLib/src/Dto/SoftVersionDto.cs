/*
 * Pairs a software name with its version string.
 */
using System;

namespace CommonLib.Dto
{
    public class SoftVersionDto
    {
        public string SoftName { get; set; }
        public string Version { get; set; }
    }
}
