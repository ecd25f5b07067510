namespace SimpleEncryption
{
    /// <summary>AES string encryption for usage records and confirmation codes, through Aap.Security.</summary>
    public static class encryption
    {
        public static string EncryptStringAES(string plainText)
        {
            return new Aap.Security.encryption().EncryptString(plainText);
        }

        public static string DecryptStringAES(string cipherText)
        {
            return new Aap.Security.encryption().DecryptString(cipherText);
        }
    }
}
