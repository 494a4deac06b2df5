// Stand-in for OpenSSL.NET (OpenSSL.Crypto.CryptoKey, OpenSSL.Crypto.EC.Key), written for this app from its callers:
// PEM keys and ECDSA over a digest with DER-encoded signatures, done by .NET's ECDsa.
using System;
using System.Security.Cryptography;

namespace OpenSSL.Crypto
{
    public class CryptoKey : IDisposable
    {
        private readonly ECDsa _key;

        private CryptoKey(ECDsa key)
        {
            _key = key;
        }

        /// <summary>A public key in PEM (SubjectPublicKeyInfo).</summary>
        public static CryptoKey FromPublicKey(string pem, string password) => Import(pem, null);

        /// <summary>A private key in PEM, encrypted when a password is given.</summary>
        public static CryptoKey FromPrivateKey(string pem, string password) => Import(pem, password);

        private static CryptoKey Import(string pem, string password)
        {
            ECDsa key = ECDsa.Create();
            if (password == null) key.ImportFromPem(pem);
            else key.ImportFromEncryptedPem(pem, password);
            return new CryptoKey(key);
        }

        public EC.Key GetEC() => new EC.Key(_key);

        public void Dispose() => _key.Dispose();
    }
}

namespace OpenSSL.Crypto.EC
{
    public class Key : IDisposable
    {
        private readonly ECDsa _key;

        internal Key(ECDsa key)
        {
            _key = key;
        }

        /// <summary>ECDSA_verify: true when sig is a valid DER signature of the digest (type is ignored, as by OpenSSL).</summary>
        public bool Verify(int type, byte[] digest, byte[] sig) => _key.VerifyHash(digest, sig, DSASignatureFormat.Rfc3279DerSequence);

        /// <summary>ECDSA_sign: writes the DER signature of the digest into sig and returns its length.</summary>
        public uint Sign(int type, byte[] digest, byte[] sig)
        {
            byte[] signature = _key.SignHash(digest, DSASignatureFormat.Rfc3279DerSequence);
            signature.CopyTo(sig, 0);
            return (uint)signature.Length;
        }

        /// <summary>The key's .NET object belongs to the CryptoKey that gave it, which frees it.</summary>
        public void Dispose()
        {
        }
    }
}
