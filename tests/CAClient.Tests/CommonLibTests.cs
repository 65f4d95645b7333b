/*
 * Tests CommonLib helpers directly, with no server involved. The status tests check how a
 * certificate's disposition and revocation reason, or a record's resolved time, revoked time and
 * raw certificate, become the status shown to the user. The remaining tests cover directory-string
 * quoting, file-name cleanup, random code generation, hex normalization and the exception message
 * built from a failed REST response. Each test feeds fixed input to a static Utils method or a
 * CertificateDto property and compares the result with a fixed expected value.
 */
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Enums;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace CAClient.Tests
{
    public class CommonLibTests
    {
        /// <summary>
        /// Suspension is the one revocation reason that turns a Revoked disposition into Paused.
        /// Any other reason, such as the token-password one here, stays Revoked. Processes has no
        /// client status of its own and gives None.
        /// </summary>
        [Theory]
        [InlineData(CertificateDispositions.UnderSubmission, RevocationReasons.CRL_REASON_UNSPECIFIED, CertificateClientStatuses.UnderSubmission)]
        [InlineData(CertificateDispositions.Issued, RevocationReasons.CRL_REASON_UNSPECIFIED, CertificateClientStatuses.Issued)]
        [InlineData(CertificateDispositions.Revoked, RevocationReasons.CertificateSuspension, CertificateClientStatuses.Paused)]
        [InlineData(CertificateDispositions.Revoked, RevocationReasons.PVNotSaveTokenPassword, CertificateClientStatuses.Revoked)]
        [InlineData(CertificateDispositions.Denied, RevocationReasons.CRL_REASON_UNSPECIFIED, CertificateClientStatuses.Denied)]
        [InlineData(CertificateDispositions.Processes, RevocationReasons.CRL_REASON_UNSPECIFIED, CertificateClientStatuses.None)]
        public void StatusFromDisposition(CertificateDispositions disposition, RevocationReasons reason, CertificateClientStatuses expected)
        {
            Assert.Equal(expected, new CertificateDto { Disposition = disposition, RevocationReason = reason }.CertificateClientStatus);
        }

        [Fact]
        public void StatusFromRecordWhileRequested()
        {
            DateTime now = DateTime.Now;
            // The record overload chooses by which fields are set. With no resolved time the
            // request is still under submission, whatever else is given. Once resolved, an empty
            // raw certificate means denied and any certificate text means issued. A revoked time
            // together with the suspension reason means paused.
            Assert.Equal(CertificateClientStatuses.UnderSubmission, Utils.GetCertificateClientStatus(null, null, RevocationReasons.CRL_REASON_UNSPECIFIED, null));
            Assert.Equal(CertificateClientStatuses.Denied, Utils.GetCertificateClientStatus(now, null, RevocationReasons.CRL_REASON_UNSPECIFIED, ""));
            Assert.Equal(CertificateClientStatuses.Issued, Utils.GetCertificateClientStatus(now, null, RevocationReasons.CRL_REASON_UNSPECIFIED, "MII"));
            Assert.Equal(CertificateClientStatuses.Paused, Utils.GetCertificateClientStatus(now, now, RevocationReasons.CertificateSuspension, "MII"));
            // The same rule reached through the DTO property: a revoked time with any reason other
            // than suspension gives Revoked, not Paused.
            Assert.Equal(CertificateClientStatuses.Revoked, new CertificateDto { ResolvedWhen = now, RevokedWhen = now, RawCertificate = "MII",
                RevocationReason = RevocationReasons.InaccurateDataInCertificate }.CertificateClientStatus);
        }

        /// <summary>
        /// Straight quotes become guillemets in pairs, opening then closing. An unpaired quote is
        /// dropped rather than left open. In the third case both pairs are converted, and the lone
        /// trailing quote leaves only the space before it.
        /// </summary>
        [Theory]
        [InlineData("ООО \"Ромашка\"", "ООО «Ромашка»")]
        [InlineData("ООО \"Ромашка", "ООО Ромашка")]
        [InlineData("\"А\" и \"Б\" \"", "«А» и «Б» ")]
        public void QuoteDirectoryString(string text, string expected)
        {
            Assert.Equal(expected, Utils.QuoteDirectoryString(text));
        }

        [Fact]
        public void PrepareStringForFileNameDropsCharactersWindowsRefuses()
        {
            // Quotes and the slash are removed, not replaced, so "1/2" becomes "12". Spaces and
            // the dot of the extension are kept.
            Assert.Equal("ООО Ромашка 12.pdf", Utils.PrepareStringForFileName("ООО \"Ромашка\" 1/2.pdf"));
        }

        [Fact]
        public void GenerateRandomCodeBoundsAndErrors()
        {
            // Runs 50 times because the output is random. Every mixed code must fall within 6..10
            // characters and contain both a digit and a letter. The digits-only flag with 6..6
            // must give only digits.
            for (int i = 0; i < 50; i++)
            {
                string code = Utils.GenerateRandomCode(6, 10);
                Assert.InRange(code.Length, 6, 10);
                Assert.Contains(code, char.IsDigit);
                Assert.Contains(code, char.IsLetter);
                Assert.All(Utils.GenerateRandomCode(6, 6, true), c => Assert.True(char.IsDigit(c)));
            }
            // A minimum of 5, and a minimum above the maximum (9 over 8), are both rejected with a
            // plain Exception, not a derived type.
            Assert.Throws<Exception>(() => Utils.GenerateRandomCode(5, 8));
            Assert.Throws<Exception>(() => Utils.GenerateRandomCode(9, 8));
        }

        [Fact]
        public void NormalizeHexString()
        {
            // All three separator kinds (dash, colon, space) are removed and the letters
            // upper-cased: "0a-1b:2c 3d" gives "0A1B2C3D".
            Assert.Equal("0A1B2C3D", Utils.NormalizeHexString("0a-1b:2c 3d"));
        }

        [Fact]
        public void RestResponseExceptionMessage()
        {
            // For an HTML body, the message holds a line with the numeric status, a blank line,
            // then each visible text line of the page on its own line. Tags and the page's own
            // CR/LF are dropped, and the empty head adds nothing.
            var html = new RestResponse { StatusCode = HttpStatusCode.BadGateway,
                Content = "<html>\r\n<head></head><body><center><h1>502 Bad Gateway</h1></center>\r\n<hr><center>nginx</center>\r\n</body></html>" };
            var ex = Assert.Throws<Exception>(() => Utils.GenerateRestResponseException(html));
            Assert.Equal($"Код ответа HTTP=502{Environment.NewLine}{Environment.NewLine}502 Bad Gateway{Environment.NewLine}nginx", ex.Message);

            // A plain body follows the status line after a single newline, with no blank line,
            // unlike the HTML case.
            var plain = new RestResponse { StatusCode = HttpStatusCode.InternalServerError, Content = "boom" };
            ex = Assert.Throws<Exception>(() => Utils.GenerateRestResponseException(plain));
            Assert.Equal($"Код ответа HTTP=500{Environment.NewLine}boom", ex.Message);
        }
    }
}
