/*
 * Checks that a freshly made self-signed certificate is accepted only once its SPKI hash is pinned
 * and no policy error is reported. The pin list is static, so the test empties it again in
 * finally.
 */
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using BelreTra.App.Tuples;

namespace BelreTra.App.Tests;

public sealed class PinnedCertificateValidatorTests
{
    /// <summary>
    /// The chain is passed as null, so only the leaf certificate's hash is compared.
    /// </summary>
    private static bool Validate(X509Certificate2? certificate, SslPolicyErrors errors)
        => PinnedCertificateValidator.ValidateServerCertificate(new HttpRequestMessage(), certificate, null, errors);

    [Fact]
    public void ValidateServerCertificate_AcceptsOnlyAPinnedCertificateWithoutPolicyErrors()
    {
        using var key = ECDsa.Create();
        using var certificate = new CertificateRequest("CN=vpn.test", key, HashAlgorithmName.SHA256)
            .CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddDays(1));
        // With the shipped empty pin list, even a certificate that has no policy errors is
        // refused.
        Assert.False(Validate(certificate, SslPolicyErrors.None));

        PinnedCertificateValidator.PinnedSpkiSha256 = [Convert.ToBase64String(SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo()))];
        try
        {
            Assert.True(Validate(certificate, SslPolicyErrors.None));
            Assert.False(Validate(certificate, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(Validate(null, SslPolicyErrors.None));
        }
        finally { PinnedCertificateValidator.PinnedSpkiSha256 = []; }
    }
}
