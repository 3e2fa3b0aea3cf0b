// Stand-in for com.softwarekey.Client.Licensing.AuthorEncryptionKey: the key pair a product reads its
// licence with. It only holds the two strings; the stand-in verifies nothing with them.
namespace com.softwarekey.Client.Licensing
{
    public class AuthorEncryptionKey
    {
        public AuthorEncryptionKey(string key1, string key2, bool tripleDes)
        {
            Key1 = key1;
            Key2 = key2;
            TripleDes = tripleDes;
        }

        public string Key1 { get; }
        public string Key2 { get; }
        public bool TripleDes { get; }
    }
}
