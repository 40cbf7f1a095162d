// Stand-in for Windows' RegAsm.exe, only for what the uninstaller asks of it:
//   RegAsm [/u] file.dll
// loads the assembly and, for each COM-visible class, calls its [ComRegisterFunction] methods,
// or with /u its [ComUnregisterFunction] methods, with the class as argument.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RegAsm
{
    class Program
    {
        static void Main(string[] aArgs)
        {
            bool AUnregister = aArgs.Contains("/u");
            Type AFunction = AUnregister ? typeof(ComUnregisterFunctionAttribute) : typeof(ComRegisterFunctionAttribute);
            foreach (Type AType in Assembly.LoadFrom(aArgs.Last()).GetExportedTypes())
            {
                if (AType.IsClass && IsComVisible(AType))
                {
                    foreach (MethodInfo AMethod in AType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (AMethod.IsDefined(AFunction, false))
                        {
                            AMethod.Invoke(null, new object[] { AType });
                        }
                    }
                }
            }
            Console.WriteLine("Types " + (AUnregister ? "un" : "") + "registered successfully");
        }

        /// <summary>
        /// A public class is COM-visible unless its own ComVisible attribute, or else its
        /// assembly's, says false.
        /// </summary>
        private static bool IsComVisible(Type aType)
        {
            ComVisibleAttribute AVisible = (ComVisibleAttribute)(Attribute.GetCustomAttribute(aType, typeof(ComVisibleAttribute), false)
                ?? Attribute.GetCustomAttribute(aType.Assembly, typeof(ComVisibleAttribute)));
            return AVisible == null || AVisible.Value;
        }
    }
}
