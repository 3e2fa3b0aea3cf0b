// Stand-in for com.softwarekey.Client.Gui.LicenseError: an error number from the licensing library.
// 9200 (NetOperationRequested) is the number the callers treat as "a refresh with the server is due".
namespace com.softwarekey.Client.Gui
{
    public class LicenseError
    {
        public const int None = 0;
        public const int LicenseNotFound = 1;
        public const int LicenseInvalid = 2;
        public const int ServerRefused = 3;
        public const int NetOperationRequested = 9200;

        public LicenseError(int errorNumber)
        {
            ErrorNumber = errorNumber;
        }

        public int ErrorNumber { get; }
    }
}
