/*
 * Holds state shared across the add-in in static fields, and offers helpers that cancel the
 * background conversion after a confirmation, format doubles independently of culture and read a
 * machine-wide registry string.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;  //for register events

namespace SWToUMAddIn
{
    internal class GlobalTools
    {

        public static string globalUMInputFilePath = string.Empty;
        public static bool globalRunUMInputEnabled = false;
        /// <summary>
        /// While this is null, a confirmed cancel does nothing.
        /// </summary>
        public static BackgroundWorker globalBackgroundWorker = null;
        public static bool globalSaveFileDone = false;
        public static string globalCurrentPartName = string.Empty;


        public static void CancelConvertWorker()
        {
            DialogResult dlgResult = MessageBox.Show("Do you really want to cancel conversion?",
                                                     "Confirmation",
                                                     MessageBoxButtons.OKCancel,
                                                     MessageBoxIcon.Warning);

            if (dlgResult == System.Windows.Forms.DialogResult.OK)
            {
                if (GlobalTools.globalBackgroundWorker != null)
                {
                    // CancelAsync only requests a stop by setting CancellationPending; the worker
                    // must poll it, and the call throws if the worker does not support
                    // cancellation.
                    GlobalTools.globalBackgroundWorker.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator whatever the system locale, so 1.5
        /// is written as 1.5, never 1,5.
        /// </summary>
        public static string DoubleToString(double aValue)
        {
            // return the double value as string
            return Convert.ToString(aValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a value under HKEY_LOCAL_MACHINE and returns true only for a non-empty one; a
        /// missing key, a missing or empty value, or an exception leaves aParamValue empty and
        /// returns false, and an exception is also shown in a message box.
        /// </summary>
        public static Boolean GetRegistryValue(string aSubKey, string aParamKey, out string aParamValue)
        {
            aParamValue = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(aSubKey);
                if (key != null)
                {
                    object installDir = key.GetValue(aParamKey, "");
                    key.Close();
                    if (installDir.ToString().Length > 0)
                    {
                        aParamValue = installDir.ToString();
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // should not come here.
                MessageBox.Show("Error read Registry: " + ex.Message, "UM converter", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }
    }
}
