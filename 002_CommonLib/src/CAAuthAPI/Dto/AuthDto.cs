/*
 * Holds certificate and token serial numbers with a random phrase and a request time.
 */
using System;

namespace CAAuthAPI.Dto
{
    public class AuthDto
    {
        public string CertificateSerialNumber { get; set; }
        public string TokenSerialNumber { get; set; }
        public string AuthRandomPhrase { get; set; }
        public DateTime RequestTime { get; set; }
    }
}
