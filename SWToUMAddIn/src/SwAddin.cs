using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;

namespace SWToUMAddIn
{
    /// <summary>
    /// The class that SolidWorks loads: adds the menu command that saves the active part or
    /// assembly as a UM file.
    /// </summary>
    [ComVisible(true)]
    [Guid("F09141EC-CC82-4CA1-8987-7E8D58FE7D6F")]
    public class SwAddin : ISwAddin
    {
        private SldWorks mSWApp;

        private int mCookie;

        public bool ConnectToSW(object ThisSW, int Cookie)
        {
            mSWApp = (SldWorks)ThisSW;
            mCookie = Cookie;
            mSWApp.SetAddinCallbackInfo(0, this, mCookie);

            foreach (swDocumentTypes_e ADocumentType in new[] { swDocumentTypes_e.swDocPART, swDocumentTypes_e.swDocASSEMBLY })
            {
                mSWApp.AddMenuItem2((int)ADocumentType, mCookie, "Save as UM file...@&File", -1, "SaveAsUMFile", "", "Save the model as a UM file");
            }

            // UM Input is started on the saved file when UM is installed.
            string AInstallDir;
            if (GlobalTools.GetRegistryValue("SOFTWARE\\Universal Mechanism", "InstallDir", out AInstallDir))
            {
                GlobalTools.globalUMInputFilePath = System.IO.Path.Combine(AInstallDir, "UMInput.exe");
                GlobalTools.globalRunUMInputEnabled = true;
            }
            return true;
        }

        public bool DisconnectFromSW()
        {
            mSWApp = null;
            return true;
        }

        /// <summary>
        /// The menu command: asks for the file name and converts the active document.
        /// </summary>
        public void SaveAsUMFile()
        {
            IModelDoc2 ADocument = (IModelDoc2)mSWApp.ActiveDoc;
            if (ADocument == null)
            {
                MessageBox.Show("Open a part or an assembly first.", "UM Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            SaveFileDialog ADialog = new SaveFileDialog();
            ADialog.Filter = "UM text files (*.txt)|*.txt";
            ADialog.FileName = ADocument.GetTitle();
            if (ADialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            Converter AConverter = new Converter(ADialog.FileName, ref ADocument);
            AConverter.RunConvert();

            if (GlobalTools.globalSaveFileDone && GlobalTools.globalRunUMInputEnabled)
            {
                System.Diagnostics.Process.Start(GlobalTools.globalUMInputFilePath, "\"" + ADialog.FileName + "\"");
            }
        }

        /// <summary>
        /// Called by RegAsm: writes the key by which SolidWorks finds its add-ins.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterFunction(Type aType)
        {
            RegistryKey AKey = Registry.LocalMachine.CreateSubKey(AddInKey(aType));
            AKey.SetValue(null, 0);
            AKey.SetValue("Title", "SWToUMAddIn");
            AKey.SetValue("Description", "Saves the active part or assembly as a Universal Mechanism file");
            AKey.Close();
        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type aType)
        {
            Registry.LocalMachine.DeleteSubKey(AddInKey(aType), false);
        }

        /// <summary>
        /// The key under HKEY_LOCAL_MACHINE by which SolidWorks finds the add-in.
        /// </summary>
        private static string AddInKey(Type aType)
        {
            return "SOFTWARE\\SolidWorks\\Addins\\{" + aType.GUID.ToString() + "}";
        }
    }
}
