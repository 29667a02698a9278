/*
 * Reads the plugin's startup parameters and picks the root visual: one of three report controls
 * built from decoded XML, or MainPage as the fallback. The host page sends the XML Base64-encoded,
 * and DecodeBase64 turns it back into UTF-8 text before any report control sees it. Outside a
 * debugger, unhandled exceptions are marked handled and rethrown into the hosting page as a
 * JavaScript error, so the plugin keeps running.
 */
namespace SilverReport
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Text;
    using System.Windows.Browser;

    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

       

        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // Only the presence of ReportName is checked here. Once it exists, Title, Width,
            // Height, Year, Month, Day, RenderAs and Xml must all be present, and the numeric ones
            // must parse as int, or the dictionary indexer or int.Parse throws during startup.
            if (e.InitParams.ContainsKey("ReportName"))
            {
                string ReportName = e.InitParams["ReportName"];
                string reportTitle = e.InitParams["Title"];
                int width = int.Parse(e.InitParams["Width"]);
                int height = int.Parse(e.InitParams["Height"]);

                int year = int.Parse(e.InitParams["Year"]);
                int month = int.Parse(e.InitParams["Month"]);
                int day = int.Parse(e.InitParams["Day"]);
                int renderAs = int.Parse(e.InitParams["RenderAs"]);
                String inputXml = e.InitParams["Xml"];
                // The Xml parameter arrives Base64-encoded; from here on inputXml holds the
                // decoded UTF-8 text that each report parses.
                inputXml = DecodeBase64("UTF-8", inputXml);

                // The match on the report name is case-sensitive. Any other name falls to
                // MainPage, which rereads the same parameters itself and is the only view that
                // applies RenderAs.
                switch (ReportName)
                {
                    case "ColumnReport":
                        Application.Current.RootVisual = new ColumnReport(reportTitle, inputXml, width, height, year, month);
                        break;
                    case "MonthReport":
                        Application.Current.RootVisual = new MonthReport(reportTitle, inputXml, width, height, year, month);
                        break;
                    case "PieReport":
                        Application.Current.RootVisual = new PieReport(reportTitle, inputXml, width, height, year, month);
                        break;
                    default:
                        Application.Current.RootVisual = new MainPage(e.InitParams);
                        break;
                }

            }
            else
            {
                Application.Current.RootVisual = new MainPage(e.InitParams);
            }

           
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The Base64 decoding sits outside the try, so malformed input throws FormatException to
        /// the caller. Only failures in the encoding lookup or the byte-to-text conversion are
        /// caught, and then the still-encoded input string is returned unchanged.
        /// </summary>
        public static string DecodeBase64(string code_type, string code)
        {
            string decode = "";
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                Encoding encode = Encoding.GetEncoding(code_type);
                decode = encode.GetString(bytes, 0, bytes.Length);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                e.Handled = true;
                // The report is queued on the dispatcher instead of running inline, so it executes
                // after this event handler has returned.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // Any failure while reporting, for instance if the browser bridge is unavailable, is
            // swallowed so that error reporting never raises a second unhandled exception.
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes so the message cannot close the JavaScript
                // string literal below. CRLF pairs become a backslash followed by n, so the script
                // stays on one line.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", "\\n");

                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
