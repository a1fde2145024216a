// Stand-in for AutoCAD's application services: system variables, the active document and its
// command line (standard output), and the host's exception type.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        /// <summary>
        /// Starts empty, so unset variables throw here; AutoCAD defines them all from startup.
        /// </summary>
        private static readonly Dictionary<string, object> m_sysVars = new Dictionary<string, object>();

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            if (!m_sysVars.TryGetValue(name, out object value))
                throw new Autodesk.AutoCAD.Runtime.Exception("Unknown system variable: " + name);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            m_sysVars[name] = value;
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        public Autodesk.AutoCAD.EditorInput.Editor Editor { get; } = new Autodesk.AutoCAD.EditorInput.Editor();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        // The command line: the message as it is, no format string.
        public void WriteMessage(string message)
        {
            System.Console.Write(message);
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}
