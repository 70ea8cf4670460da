/*
 * The values are implicit: Exists is 0, Updated 1, Installed 2.
 */
namespace VmsInstaller
{
    public enum VmsState
    {
        Exists,
        Updated,
        Installed
    }
}
