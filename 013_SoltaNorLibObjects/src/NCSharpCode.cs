using System;
using System.Text;
using System.CodeDom.Compiler;
using System.Reflection;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;
using Microsoft.CSharp;

namespace SoltaNor.Lib.Objects
{
    /// <summary>
    /// Führt zur Laufzeit C#-Code aus.
    /// </summary>
    [StaticNodeInfo(typeof(NCSharpCode), "GetNodeInfo")]
    public class NCSharpCode : NCode
    {
        /// <summary>
        /// Beschreibt diesen Knoten.
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("C# Code", ".NET",
                    "Kompiliert C#-Code zur Laufzeit und führt ihn aus.");
        }

        /// <summary>
        /// Erstellt einen C#-Code Knoten mit einem initialen Codegerüst.
        /// </summary>
        public NCSharpCode()
            : base()
        {
            // The skeleton is set without compiling, so constructing a node does not start the
            // compiler.
            base.SetCodeSourceWithoutCompilation(
@"/* 
 * Autor: Unbekannt
 * Datum: 31.07.2009
 */

// Arbeiterklasse
static class SoftNode
{
	// Arbeitermethode
	static public int Work(int a, int b)
	{
		return a + b;
	}
}
");
        }

        /// <summary>
        /// Liefert die Sprache C#.
        /// </summary>
        public override string CodeLanguage
        {
            get { return "C# SoftNode"; }
        }

        /// <summary>
        /// Kompiliert den im <see cref="CodeSource"/> enthaltenen C#-Code.
        /// </summary>
        /// <returns>Das Ergebnis des Kompilationsvorgangs</returns>
        protected override CodeCompilerResult Compile()
        {
            string src = this.CodeSource;
            try
            {
                CSharpCodeProvider cscp = new CSharpCodeProvider();
                // The assembly is built as a library in memory; no file is written.
                CompilerParameters cp = new CompilerParameters()
                {
                    GenerateExecutable = false,
                    GenerateInMemory = true,
                };
                var cr = cscp.CompileAssemblyFromSource(cp, src);

                // Only real errors fail compilation; warnings alone do not.
                if (cr.Errors.HasErrors)
                    // Falls Compilerfehler aufgetreten sind, die Fehlermeldungen zusammensetzen.
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (object err in cr.Errors)
                        sb.AppendLine(err.ToString());
                    return new CodeCompilerResult(sb.ToString());
                }
                else
                // Wenn der Compiler das Programm fehlerfrei übersetzen konnte, versuchen die Methode mit 
                // Namen methodName zu finden.
                {
                    string methodName = this.CodeName;
                    Assembly ass = cr.CompiledAssembly;
                    // The first public static method named CodeName in any compiled type wins;
                    // overloads and other types holding the same name are not told apart.
                    foreach (var type in ass.GetTypes())
                        foreach (var info in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                            if (info.Name.Equals(methodName))
                                return new CodeCompilerResult(info);
                    return new CodeCompilerResult(
                        String.Format("Die statische öffentliche Methode '{0}' wurde nicht gefunden.",
                            methodName));
                }
            }
            catch (Exception ex)
            // Im Fehlerfall werden Fehlermeldung und Message zurückgegeben.
            {
                // Any exception, including one from the compiler itself, turns into an error
                // result instead of leaving Compile.
                return new CodeCompilerResult(ex.ToString());
            }

        }
    }
}
