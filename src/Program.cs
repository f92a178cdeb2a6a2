/*
 * Hooks assembly resolution to Siemens Automation Portal install folders, then starts the Windows
 * Forms UI on MainForm. The static constructor builds the folder list once, and the resolver
 * searches it whenever the runtime cannot find an assembly.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace SiemensTagOku
{
    internal static class Program
    {
        /// <summary>
        /// The static constructor runs before Main, so the resolver is registered before MainForm
        /// or anything it uses needs these assemblies.
        /// </summary>
        static Program()
        {
            var searchPaths = new List<string>();
            // Versions are scanned from 20 down to 17, so when several are installed a matching
            // DLL under V20 is found first.
            for (int v = 20; v >= 17; v--)
            {
                string baseDir = $@"C:\Program Files\Siemens\Automation\Portal V{v}";
                if (Directory.Exists(baseDir))
                {
                    searchPaths.Add($@"{baseDir}\PublicAPI\V{v}");
                    searchPaths.Add($@"{baseDir}\PublicAPI\V{v}\AddIn");
                    searchPaths.Add($@"{baseDir}\bin");
                }
            }

            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                foreach (var path in searchPaths)
                {
                    string dllPath = Path.Combine(path, new AssemblyName(e.Name).Name + ".dll");
                    if (File.Exists(dllPath)) return Assembly.LoadFrom(dllPath);
                }
                // Returning null lets the runtime report its normal load failure.
                return null;
            };
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
