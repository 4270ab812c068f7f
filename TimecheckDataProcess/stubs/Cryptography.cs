// Stand-in for the maker's licence decryptor (library Cryptographys), which cannot be had here.
// It refuses every value, so no licence package is unlocked.
namespace Cryptographys
{
    public static class Cryptography
    {
        public static string Decrypt(string strValue)
        {
            throw new System.Security.Cryptography.CryptographicException("The licence decryptor is a stand-in: it refuses every value.");
        }
    }
}
