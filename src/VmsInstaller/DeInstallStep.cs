/*
 * Names the uninstall stages, with None as zero before any stage.
 */
namespace VmsInstaller
{
    public enum DeInstallStep 
    { 
        None = 0,
        RemoveVideo = 1,
        DeInstallVms = 2,
        DeInstallWsl = 3,
    }
}
