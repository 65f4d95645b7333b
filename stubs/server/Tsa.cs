// Stand-in server: the time-stamping authority the program names (http://keys.example/tsa, pointed
// at this machine): RFC 3161 tokens signed by the test CA's TSA certificate.
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;

namespace StandIn;

/// <summary>
/// Parses each POST to /tsa as a time-stamp request and replies with a response signed by the CA's
/// TSA key, generated under a lock on the CA.
/// </summary>
public static class Tsa
{
    public static void Map(WebApplication app, TestCa ca)
    {
        app.MapPost("/tsa", async (HttpContext ctx) =>
        {
            var body = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(body);
            var request = new TimeStampRequest(body.ToArray());
            var generator = new TimeStampTokenGenerator(ca.TsaKey, ca.TsaCertificate, NistObjectIdentifiers.IdSha256.Id, "1.3.6.1.4.1.99999.1");
            generator.SetCertificates(CollectionUtilities.CreateStore(new[] { ca.TsaCertificate, ca.IssuingCertificate }));
            var responseGenerator = new TimeStampResponseGenerator(generator, TspAlgorithms.Allowed);
            TimeStampResponse response;
            lock (ca)
                response = responseGenerator.Generate(request, Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.UtcNow.Ticks), DateTime.UtcNow);
            return Results.Bytes(response.GetEncoded(), "application/timestamp-reply");
        });
    }
}
