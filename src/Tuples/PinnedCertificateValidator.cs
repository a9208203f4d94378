using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace BelreTra.App.Tuples;

public static class PinnedCertificateValidator
{
    /// <summary>
    /// Base64 SHA-256 hashes of the pinned servers' SubjectPublicKeyInfo. Shipped empty: no pins are
    /// known, so ApiClient leaves platform validation as it is.
    /// </summary>
    public static string[] PinnedSpkiSha256 { get; set; } = [];

    /// <summary>
    /// Refuses a missing certificate or any policy error; accepts only when the SPKI hash of the
    /// certificate or of an element of its chain is pinned.
    /// </summary>
    public static bool ValidateServerCertificate(HttpRequestMessage request, X509Certificate2? certificate, X509Chain? chain, SslPolicyErrors errors)
        => certificate != null && errors == SslPolicyErrors.None
           && (chain?.ChainElements.Select(e => e.Certificate) ?? []).Prepend(certificate).Any(c => PinnedSpkiSha256.Contains(SpkiSha256(c)));

    private static string SpkiSha256(X509Certificate2 certificate)
        => Convert.ToBase64String(SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo()));
}
