// Stand-in for Autodesk Civil 3D, the CAD host: loads a subassembly's assembly, creates the class that a tool catalog names and calls its four jobs.
using System;
using System.Reflection;

namespace Civil3D
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Assembly assembly = Assembly.LoadFrom(args[0]);
            Type type = assembly.GetType(args[1], true);
            object subassembly = Activator.CreateInstance(type);
            foreach (string job in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                type.GetMethod(job).Invoke(subassembly, null);
            }
        }
    }
}
