/*
 * Loads a proxy assembly from beside this one and forwards four parameterless calls to an object
 * inside it through reflection. The DLL is recompiled from a text template when it is missing or
 * older than that template. The static constructor does all of this once: it checks timestamps,
 * fills in the template placeholders, compiles, then loads the DLL. It caches the MethodInfo
 * handles and a single proxy instance in static fields, so every wrapper instance shares them.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;

namespace Subassembly
{
    internal class Kabelkanalformstein_einzuegig_V2021
    {
        /// <summary>
        /// Shared by all instances; stays null if loading or construction below fails.
        /// </summary>
        private static object _subassemblyProxy = null;

        private static MethodInfo _DrawMethod = null;

        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;
        /// <summary>
        /// Runs once, before the first member access, so any compilation happens at most once per
        /// process.
        /// </summary>
        static Kabelkanalformstein_einzuegig_V2021()
        {
            string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string dllFile = Path.Combine(assemblyFolder, "38e861fb0a7e4cb585995152f6ce337b_Proxy.dll");

            // The template comes from the host executable's folder, which can differ from the
            // DLL's folder above.
            string exeFolder = Path.GetDirectoryName(Application.ExecutablePath);
            string templateFile = Path.Combine(exeFolder, "ProxyDllTemplate.tpl");

            bool needToCompile = false;
            if (!File.Exists(dllFile))
            {
                needToCompile = true;
            }
            else if (File.Exists(templateFile))
            {
                DateTime dllTime = File.GetLastWriteTime(dllFile);
                DateTime templateTime = File.GetLastWriteTime(templateFile);
                // Example: DLL written at 10:00 and template at 10:05 makes dllTime earlier, so it
                // rebuilds. Without a template, an existing DLL is used as it is.
                if (dllTime < templateTime)
                    needToCompile = true;
            }

            if (needToCompile)
            {
                string sourceCodes = File.ReadAllText(templateFile);

                // Replace swaps every occurrence, and a placeholder absent from the template
                // leaves the text unchanged.
                sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "Kabelkanalformstein_einzuegig_V2021");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "38e861fb0a7e4cb585995152f6ce337b");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.1361.0");

                string[] assembliesReferenced = new[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
                // Removes the outdated DLL so the compiler can write a fresh file to the same
                // path.
                if (File.Exists(dllFile))
                    File.Delete(dllFile);

                CompileCodes(sourceCodes, assembliesReferenced, dllFile);
            }

            InitializeMethods(dllFile);
        }

        private static void InitializeMethods(string dllFile)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(dllFile);
                // Passing true makes GetType throw instead of returning null, and the catch below
                // absorbs that exception.
                Type type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Kabelkanalformstein_einzuegig_V2021", true);  // 'true' means the type of 'proxyObject' is a must
                
                // Looks up by name only, so an overloaded method would raise
                // AmbiguousMatchException and a missing one yields null.
                _DrawMethod = type.GetMethod("Draw");
            
                _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = type.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
            
                // Needs a public parameterless constructor on the proxy type.
                _subassemblyProxy = Activator.CreateInstance(type);
            }
            catch (Exception)
            {
            }
        }
        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument requests debug information; the output is a library because
            // GenerateExecutable is false.
            CompilerParameters parameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            parameters.GenerateExecutable = false;

            using (var compiler = new CSharpCodeProvider())
            {
                CompilerResults results = compiler.CompileAssemblyFromSource(parameters, sourceCodes);
                // Only errors abort compilation; warnings are ignored.
                if (results.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
                }
            }
        }
        public void Draw()
        {
            // Exceptions thrown by the proxy method surface wrapped in TargetInvocationException.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }
    
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
