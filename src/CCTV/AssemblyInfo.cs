namespace CCTV
{
    static internal class AssemblyInfo
    {
        internal const string VERSION_STRING = "1.2.0.62";
    }
}
