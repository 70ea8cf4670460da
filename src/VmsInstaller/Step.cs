/*
 * Names the install stages in numbered order, with None as zero.
 */
namespace VmsInstaller
{
    public enum Step 
    { 
        None = 0,
        TurnOnWSLComponent = 1,
        DownloadUbuntu = 2,
        InstallUbuntu = 3,
        SetupVMS = 4,
        AutoRunVMS = 5,
    }
}
