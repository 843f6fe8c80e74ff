// Stand-in for the licence library (CheckLisence.CheckLicenseOK and its LicenseStatus). Not the
// real library: it always refuses, every flag is false. It lives in namespace Capacitor_V2._1,
// the namespace Program.ThreadStruct.cs imports.
namespace Capacitor_V2._1
{
    public class LicenseStatus
    {
        public bool TempLicesence;
        public bool LicesenceOK;
        public bool PermanentLicesence;
    }

    public static class CheckLisence
    {
        public static LicenseStatus CheckLicenseOK(string LogPath)
        {
            return new LicenseStatus();
        }
    }
}
