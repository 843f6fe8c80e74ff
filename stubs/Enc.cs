// Stand-in for the licence encryption library (namespace Dec, class Enc). Not the real library:
// there is no working encoder or decoder here, both calls throw NotSupportedException.
namespace Dec
{
    public class Enc
    {
        public string DesEncrypt(string text)
        {
            throw new NotSupportedException("Dec.Enc stand-in: licence encryption is not available.");
        }

        public string DesDecrypt(string text)
        {
            throw new NotSupportedException("Dec.Enc stand-in: licence decryption is not available.");
        }
    }
}
