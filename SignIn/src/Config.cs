/*
 * Process-wide mutable settings shared as static fields; serial port defaults to 9600 baud and
 * SignInInterval to 5.
 */
namespace SignIn
{
	public class Config
	{
		public static string PortName = "";
		public static int BaudRate = 9600;
		public static bool AutoRun = false;
		public static bool AutoLogin = false;
        public static bool ShowPhoto = false;
		public static string UserName;
		public static string Password;
		public static string ServiceUrl;
		public static int SignInInterval = 5;
	}	
}
