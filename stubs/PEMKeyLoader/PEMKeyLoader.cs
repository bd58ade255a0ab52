// Stand-in for the PEMKeyLoader helper: reads a base64 X.509 SubjectPublicKeyInfo (as Google Play
// gives an app's licence key) into an RSACryptoServiceProvider; null when it is not such a key.
using System;
using System.Security.Cryptography;

public static class PEMKeyLoader
{
    public static RSACryptoServiceProvider CryptoServiceProviderFromPublicKeyInfo(string base64)
    {
        try
        {
            using (RSA rsa = RSA.Create())
            {
                int bytesRead;
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(base64), out bytesRead);
                var provider = new RSACryptoServiceProvider();
                provider.ImportParameters(rsa.ExportParameters(false));
                return provider;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
