/*
 * Holds the four numbered step switches that can be passed on the command line, as string
 * constants.
 */
using System;

namespace VmsInstaller
{
    public static class AppCommandLineParams
    {
        public const String STEP1 = "/step1";
        public const String STEP2 = "/step2";
        public const String STEP3 = "/step3";
        public const String STEP4 = "/step4";
    }
}
