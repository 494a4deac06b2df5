/*
 * Signs and verifies text with elliptic-curve keys supplied as PEM, through the OpenSSL wrapper.
 * Both sides ASCII-encode the text, which turns non-ASCII characters into '?', hash it with
 * SHA-256, and sign or verify the digest. Signatures travel as Base64, and malformed Base64 in
 * Verify throws a FormatException.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Infra.Common.Form.Services;
using OpenSSL.Crypto;
using Key = OpenSSL.Crypto.EC.Key;

namespace Infra.Common.Droid.Services
{
    public class ChecksumVerifier : IChecksumVerifier
    {
        public bool Verify(string publicKeyAsPem, string data, string sign)
        {
            using var cryptoKey = CryptoKey.FromPublicKey(publicKeyAsPem, null);
            using var publicKey = cryptoKey.GetEC();
            var messageBytes = Encoding.ASCII.GetBytes(data);
            using var hasher = SHA256.Create();
            var result = hasher.ComputeHash(messageBytes);

            return publicKey.Verify(0, result, System.Convert.FromBase64String(sign));
        }


        public string Sign(string privateKeyAsPem, string msg)
        {
            var messageBytes = Encoding.ASCII.GetBytes(msg);
            var privateKey = CryptoKey.FromPrivateKey(privateKeyAsPem, null).GetEC();
            var hasher = SHA256.Create();
            var result = hasher.ComputeHash(messageBytes);
            // The signature is written into a 255-byte buffer, and only the first signBufLen bytes
            // reported by Sign are Base64-encoded.
            var buffer = new byte[255];
            var signBufLen = privateKey.Sign(0, result, buffer);
            var sign = System.Convert.ToBase64String(buffer.Skip(0).Take(int.Parse(signBufLen.ToString())).ToArray());
            return sign;
        }
    }
}
