/*
 * Console output helpers for the service's startup and shutdown code: plain writes, red error
 * writes, and fixed text blocks (header, footer, help, machine and assembly info, welcome text)
 * whose wording comes from the resources. Every method is static and writes straight to the
 * console.
 */
using System;
using System.Linq;
using System.Text;
using SoltaNor.Service.Properties;
using System.Reflection;
using SoltaNor.Core;

namespace SoltaNor.Service
{
    internal static class CON
    {
        public static void W(string text)
        {
            Console.Write(text);
        }

        public static void WL(string text)
        {
            Console.WriteLine(text);
        }

        public static void WL()
        {
            Console.WriteLine();
        }

        /// <summary>
        /// Stores the current colour first so the caller's colour, whatever it was, comes back
        /// after the red text; this variant adds no newline.
        /// </summary>
        public static void ERR(string text)
        {
            var c = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            W(text);
            Console.ForegroundColor = c;
        }

        /// <summary>
        /// Same colour save and restore as ERR, but ends the line.
        /// </summary>
        public static void ERRL(string text)
        {
            var c = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            WL(text);
            Console.ForegroundColor = c;
        }

        /// <summary>
        /// Only writes an empty line; no colour change is needed because nothing visible is
        /// printed.
        /// </summary>
        public static void ERRL()
        {
            WL();
        }

        /// <summary>
        /// The startup time is the local time, formatted with the current culture's default date
        /// and time pattern.
        /// </summary>
        public static void Header()
        {
            Console.WriteLine(Properties.Resources.Header);
            Console.Write(Properties.Resources.StartupTime + ": ");
            Console.WriteLine(DateTime.Now.ToString());
            Console.WriteLine();
        }

        public static void Footer()
        {
            Console.WriteLine();
            Console.WriteLine(Properties.Resources.Footer);
            Console.WriteLine();
        }

        public static void Help()
        {
            Console.WriteLine(Properties.Resources.file_HelpText);
            Console.WriteLine();
        }

        public static void Info()
        {
            // typeof(object), typeof(IRuntime) and typeof(Program) each pick one assembly, so the
            // three version lines report the base runtime library, the core library and this
            // executable.
            var systemName = typeof(object).Assembly.GetName();
            var coreAssembly = typeof(IRuntime).Assembly;
            var coreName = coreAssembly.GetName();
            var programName = typeof(Program).Assembly.GetName();


            Headline(Properties.Resources.Info_Head);
            Console.WriteLine("{0}: {1}", Properties.Resources.MaschineName, Environment.MachineName);
            Console.WriteLine("{0}: {1}", Properties.Resources.OS, Environment.OSVersion);
            Console.WriteLine("{0}: {1}", Properties.Resources.Processors, Environment.ProcessorCount);

            Version(systemName.Name, systemName);
            Version(coreName.Name, coreName);
            Version(programName.Name, programName);

            Console.WriteLine();
        }

        private static void Version(string a, AssemblyName n)
        {
            Console.WriteLine("{0}: {1}", a, n.Version);
        }

        /// <summary>
        /// Prints the text indented by one space, then a dash underline two characters longer than
        /// the text, so it also covers the space. For example, "Info" has 4 characters and gets 6
        /// dashes.
        /// </summary>
        public static void Headline(string txt)
        {
            Console.Write(" ");
            Console.WriteLine(txt);
            var b = new StringBuilder();
            for (int i = 0; i < txt.Length + 2; i++)
            {
                b.Append("-");
            }
            Console.WriteLine(b.ToString());
        }

        public static void StartUp()
        {
            Console.WriteLine(Properties.Resources.WelcomeText);
        }
    }
}
