/*
 * Runs an external analyzer program with the application's bin subfolder as its working directory
 * and waits for it to finish, logging rather than throwing if the launch fails.
 */
using System;
using static InverterEdgeV32netcore.MethodLibrary;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            //启动EXE
            public static void startEXE()
            {
                System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
                sInfo.FileName = "AnalyzingMyDrive_V3.0.exe";

                // The path is joined without a separator, so this relies on the base path ending
                // with one.
                sInfo.WorkingDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "bin";

                try
                {
                    // WaitForExit blocks the caller until the analyzer exits.
                    using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(sInfo)) process.WaitForExit();
                }
                catch (System.ComponentModel.Win32Exception err)
                {
                    // Only Win32Exception is caught and logged; other exceptions still reach the
                    // caller.
                    logger.WriteLog("系统找不到指定的文件。/r{0}" + err.ToString());
                    return;
                }
            }
        }
    }
}
