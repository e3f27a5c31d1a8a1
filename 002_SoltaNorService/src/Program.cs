/*
 * Entry point: builds StartupSettings from the command line and prints the optional header, any
 * parse errors, help, info and settings. It then runs the graph through ConsoleCore unless help
 * was requested, no program file remained or parsing failed. With NoUI, the header, welcome,
 * footer and help offer are left out, but the error texts still print.
 */
using SoltaNor.Service.Properties;
using SoltaNor.Core;

namespace SoltaNor.Service
{
    class Program
    {
        public static ConsoleCore cc;

        static void Main(string[] args)
        {
            var ss = new StartupSettings();

            if (!ss.NoUI)
            {
                CON.WL();
                CON.Header();
            }

            if (ss.HasParseError)
            {
                CON.ERRL(ss.ParseErrorMsg);
            }

            if (ss.HelpText)
            {
                CON.Help();
            }

            if (ss.Info)
            {
                CON.Info();
            }

            if (ss.ShowSettings)
            {
                CON.Headline(Properties.Resources.Settings_Head);
                CON.WL(ss.ToString());
            }

            // Help alone is enough not to run, so -help given together with a program file only
            // prints the help.
            bool error = ss.HelpText || ss.StartupFile == null || ss.HasParseError;
            if (!error)
            {
                if (!ss.NoUI)
                    CON.StartUp();
                cc = new ConsoleCore(ss);
                bool ok = cc.Initialize();
                if (ok)
                {
                    // Printed once initialization has succeeded; Run blocks until the program
                    // stops.
                    if (!ss.NoUI)
                        CON.WL(Properties.Resources.Finished);
                    cc.Run();
                }
                else
                {
                    CON.ERRL(Properties.Resources.Init_Failed);
                    if (!ss.NoUI)
                    {
                        CON.WL(Properties.Resources.OfferHelp);
                        CON.Footer();
                    }
                }

            }
            else
            {
                if (!ss.NoUI)
                {
                    // The help offer appears only when nothing else was shown, such as a missing
                    // program file without -i or -ss.
                    if (!ss.HelpText && !ss.Info && !ss.ShowSettings)
                        CON.WL(Properties.Resources.OfferHelp);
                    CON.Footer();
                }
            }
        }
    }
}
