// Stand-in for the proxy template that Civil 3D keeps beside its program; in place of the Subassembly Composer runtime, each job prints what it was bound as.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw()
        {
            Print("Draw");
        }

        public void GetLogicalNames()
        {
            Print("GetLogicalNames");
        }

        public void GetInputParameters()
        {
            Print("GetInputParameters");
        }

        public void GetOutputParameters()
        {
            Print("GetOutputParameters");
        }

        private static void Print(string method)
        {
            Console.WriteLine("%SubassemblyClassName_Proxy%." + method + " %XamlFileName_Proxy% %Version_Proxy%");
        }
    }
}
