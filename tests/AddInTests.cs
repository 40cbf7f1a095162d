using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Xunit;

namespace SWToUMAddIn.Tests
{
    public class AddInTests
    {
        // Mono keeps HKEY_LOCAL_MACHINE in this folder, here and in the programs started.
        private static readonly string mRegistry = NewFolder();

        static AddInTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", mRegistry);
        }

        private static string NewFolder()
        {
            string AFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(AFolder);
            return AFolder;
        }

        private static void Run(string aFolder, string aProgram, string aArguments)
        {
            ProcessStartInfo AInfo = new ProcessStartInfo("mono", "\"" + aProgram + "\" " + aArguments);
            AInfo.UseShellExecute = false;
            AInfo.WorkingDirectory = aFolder;
            AInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            AInfo.EnvironmentVariables["PATH"] = ConverterTests.Stubs + Path.PathSeparator + AInfo.EnvironmentVariables["PATH"];
            Process.Start(AInfo).WaitForExit();
        }

        [Fact]
        public void ConnectFindsUMInputAndAddsMenuCommands()
        {
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Universal Mechanism").SetValue("InstallDir", "/opt/UM");
            SldWorks AApplication = new SldWorks();
            Assert.True(new SwAddin().ConnectToSW(AApplication, 1));

            Assert.True(GlobalTools.globalRunUMInputEnabled);
            Assert.Equal(Path.Combine("/opt/UM", "UMInput.exe"), GlobalTools.globalUMInputFilePath);

            // With no active document, the command of either document type only says so.
            Assert.Equal(2, ConverterTests.CloseForms("UM Converter", () =>
            {
                AApplication.ClickMenu((int)swDocumentTypes_e.swDocPART);
                AApplication.ClickMenu((int)swDocumentTypes_e.swDocASSEMBLY);
            }));
        }

        [Fact]
        public void UninstallRemovesFilesAndRegistration()
        {
            string AFolder = NewFolder();
            string ABin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string AName in new[] { "UninstallAddIn.exe", "SWToUMAddIn.dll", "SldWorks.exe" })
            {
                File.Copy(Path.Combine(ABin, AName), Path.Combine(AFolder, AName));
            }
            string AAddIn = Path.Combine(AFolder, "SWToUMAddIn.dll");
            string AListed = Path.Combine(AFolder, "listed.txt");
            File.WriteAllText(AListed, "");
            File.WriteAllText(Path.Combine(AFolder, "undelfile"), AListed + "\n");
            File.WriteAllText(Path.Combine(AFolder, "undelenv"), "SWTOUM_TEST\n");
            File.WriteAllText(Path.Combine(AFolder, "undelunreg"), AAddIn + "\n");
            string AKey = Path.Combine(mRegistry, "LocalMachine", "software", "solidworks", "addins", "{" + typeof(SwAddin).GUID + "}");

            Run(AFolder, Path.Combine(ABin, "RegAsm.exe"), "\"" + AAddIn + "\"");
            Assert.True(Directory.Exists(AKey));

            // The program leaves the scripts running when it ends.
            Run(AFolder, Path.Combine(AFolder, "UninstallAddIn.exe"), "");
            for (int I = 0; I < 300 && (Directory.GetFiles(AFolder).Length > 1 || Directory.Exists(AKey)); I++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Equal(new[] { "SldWorks.exe" }, Directory.GetFiles(AFolder).Select(Path.GetFileName));
            Assert.False(Directory.Exists(AKey));
        }
    }
}
