using System;
using System.Reflection;

namespace SoltaNor.Ext.Objects {
    /// <summary>
    /// Ergebnis einer Kompilierung: die gefundene Methode oder die Fehlermeldung.
    /// </summary>
    public class CodeCompilerResult {
        public CodeCompilerResult(MethodInfo method) {
            Method = method;
        }

        public CodeCompilerResult(String error) {
            ErrorMessage = error;
        }

        public bool IsSuccess {
            get { return Method != null; }
        }

        public MethodInfo Method { get; private set; }

        public String ErrorMessage { get; private set; }
    }
}
