// Shared by the iText and FirmaXadesNet stand-ins (linked into both): asks an RFC 3161 TSA for a
// time-stamp token over a digest, and checks that the answer is for that request.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Tsp;
using System;
using System.Net.Http;

namespace StandIn.Tsa
{
    internal static class TimeStampRequester
    {
        public static byte[] GetToken(string url, DerObjectIdentifier digestOid, byte[] digest)
        {
            var generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            TimeStampRequest request = generator.Generate(digestOid, digest, new Org.BouncyCastle.Math.BigInteger(64, new Random()));
            using (var http = new HttpClient())
            {
                var content = new ByteArrayContent(request.GetEncoded());
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/timestamp-query");
                HttpResponseMessage answer = http.PostAsync(url, content).GetAwaiter().GetResult();
                answer.EnsureSuccessStatusCode();
                var response = new TimeStampResponse(answer.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                response.Validate(request);
                if (response.TimeStampToken == null)
                    throw new Exception("TSA refused the request: " + response.GetStatusString());
                return response.TimeStampToken.GetEncoded();
            }
        }
    }
}
