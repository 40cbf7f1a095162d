// Stand-in for SolidWorks itself: the application object that an add-in gets, with only the
// members that the add-in calls, and SldWorks.exe, which plays the host for one command:
//   SldWorks.exe <add-in DLL> <document>
// It opens the document as the active one, creates and connects the add-in class found in the
// DLL, clicks the menu command that the add-in registered for the document's type, then
// disconnects the add-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolidWorks.Interop.swpublished;

namespace SolidWorks.Interop.sldworks
{
    public class SldWorks
    {
        public object ActiveDoc;

        private object mCallbacks;

        // The callback method's name for each document type that has a menu command.
        private Dictionary<int, string> mMenuCallbacks = new Dictionary<int, string>();

        public bool SetAddinCallbackInfo(int aModuleHandle, object aAddinCallbacks, int aCookie)
        {
            mCallbacks = aAddinCallbacks;
            return true;
        }

        public bool AddMenuItem2(int aDocumentType, int aCookie, string aMenuItem, int aPosition,
                                 string aMenuCallback, string aMenuEnableMethod, string aHintString)
        {
            mMenuCallbacks[aDocumentType] = aMenuCallback;
            return true;
        }

        /// <summary>
        /// Calls the menu command's method by its name on the add-in's callback object, as a
        /// click does.
        /// </summary>
        public void ClickMenu(int aDocumentType)
        {
            mCallbacks.GetType().GetMethod(mMenuCallbacks[aDocumentType]).Invoke(mCallbacks, null);
        }

        [STAThread]
        public static void Main(string[] aArgs)
        {
            if (aArgs.Length != 2)
            {
                Console.Error.WriteLine("usage: SldWorks.exe <add-in DLL> <document>");
                Environment.Exit(2);
            }
            SldWorks AApplication = new SldWorks();
            IModelDoc2 ADocument = ModelDoc2.Open(aArgs[1]);
            AApplication.ActiveDoc = ADocument;

            Type AAddInType = Assembly.LoadFrom(aArgs[0]).GetExportedTypes()
                .First(AType => typeof(ISwAddin).IsAssignableFrom(AType) && !AType.IsAbstract);
            ISwAddin AAddIn = (ISwAddin)Activator.CreateInstance(AAddInType);
            AAddIn.ConnectToSW(AApplication, 1);
            AApplication.ClickMenu(ADocument.GetType());
            AAddIn.DisconnectFromSW();
        }
    }
}
