using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace UninstallAddIn
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = Application.StartupPath;
            // cmd reads its scripts in the console's code page, with no byte order mark.
            Encoding scriptEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

			// 删除文件
            string delFileName = path + "\\undelfile";
            if (File.Exists(delFileName))
            {
                // An exception stops the remaining lines here, but the later steps still run.
                try
                {
                    // The list is closed on an exception too, so that the script can delete it.
                    using (StreamReader sr = new StreamReader(delFileName, Encoding.UTF8))
                    {
                        string line = string.Empty;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Each line is read as a file path, and paths that no longer exist are
                            // skipped.
                            if (File.Exists(line))
                            {
                                File.Delete(line);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("DeleteFile: " + ex.Message);
                }
            }

			// 清除环境变量
            string delEnvName = path + "\\undelenv";
            if (File.Exists(delEnvName))
            {
                try
                {
                    StreamReader sr = new StreamReader(delEnvName, Encoding.UTF8);
                    string line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
						// An empty value removes the variable from this process's environment and
						// from the user's and the machine's, where the installer set it.
						Environment.SetEnvironmentVariable(line, string.Empty);
						Environment.SetEnvironmentVariable(line, string.Empty, EnvironmentVariableTarget.User);
						Environment.SetEnvironmentVariable(line, string.Empty, EnvironmentVariableTarget.Machine);
                    }
                    sr.Close();
                }
                catch (Exception) { }
            }

			// 反注册 com
			string delRegName = path + "\\undelunreg";
			if (File.Exists(delRegName))
            {
                try
                {
					StreamReader sr = new StreamReader(delRegName, Encoding.UTF8);
					StreamWriter unregWriter = new StreamWriter(path + "\\unregister.bat", false, scriptEncoding);
					unregWriter.WriteLine("@echo off");
					string line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (File.Exists(line))
                        {
                            // start takes its first quoted argument as a window title, so the
                            // title must come before the quoted RegAsm path. /wait lets RegAsm
                            // finish before the DLL is deleted. RegAsm is taken from the running
                            // runtime's directory.
                            unregWriter.WriteLine("@start \"Unregister SWToUMAddIn\" /wait /i \"" + RuntimeEnvironment.GetRuntimeDirectory() + "RegAsm.exe\" /u \"" + line + "\"");
							unregWriter.WriteLine("@del /q \"" + line + "\"");
						}
                    }
                    sr.Close();
					unregWriter.WriteLine("@del /q \"undelunreg\"");
					// %~f0 expands to this script's own full path, so the script deletes itself as
					// its final command.
					unregWriter.WriteLine("@del /q \"%~f0\"");
					unregWriter.Close();
					System.Diagnostics.ProcessStartInfo unregInfo = new System.Diagnostics.ProcessStartInfo("cmd", "/C unregister.bat");
					// The script uses bare file names, so it must run in the helper's directory.
					unregInfo.WorkingDirectory = path;
					System.Diagnostics.Process.Start(unregInfo);
				}
                catch (Exception ex)
                {
                    Console.WriteLine("Unregister: " + ex.Message);
                }
            }

			// 卸载插件
			StreamWriter uninstallWriter = new StreamWriter(path + "\\uninstall.bat", false, scriptEncoding);
			uninstallWriter.WriteLine("@echo off");
			uninstallWriter.WriteLine("@del /q \"undelfile\"");
			uninstallWriter.WriteLine("@del /q \"undelenv\"");
			// A running exe cannot delete itself, so this script removes it and is started as the
			// last step of Main.
			uninstallWriter.WriteLine("@del /q \"UninstallAddIn.exe\"");
			uninstallWriter.WriteLine("@del /q \"%~f0\"");
			uninstallWriter.Close();
			System.Diagnostics.ProcessStartInfo uninstallInfo = new System.Diagnostics.ProcessStartInfo("cmd", "/C uninstall.bat");
			uninstallInfo.WorkingDirectory = path;
			System.Diagnostics.Process.Start(uninstallInfo);
		}
    }
}
