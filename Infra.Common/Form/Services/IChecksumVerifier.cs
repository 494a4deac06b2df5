/*
 * Contract for signing a message and verifying a signature with PEM keys.
 */
namespace Infra.Common.Form.Services
{
    public interface IChecksumVerifier
    {
        bool Verify(string publicKeyAsPem, string data, string sign);
        string Sign (string privateKeyAsPem, string msg);
    }
}
