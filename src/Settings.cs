/*
 * Keeps the program's settings in static fields shared by the whole application.
 * initializeVariables must run first. It makes sure the temp folder exists, then either reads the
 * ini file beside the executable or builds defaults and saves them. After that it rewrites the
 * browser context-menu script if needed and loads the resource set for the chosen language.
 * GetStringResx only works once rm has been set this way.
 */
using System;
using System.Text;
using System.IO;

using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Threading;



namespace UDManager
{
	public class Settings
	{
		public	enum DownloadPriority
		{
			Highest = 5,
			High = 10,
			Normal = 15,
			Low = 20
		};

		public static string	fileExtension			= ".data";
		public static string	unfinishedDlExtension	= ".unfinished";		

		public static string	auxUrlFile				= "newUri.ies";
		
		public static int		nrMaxDLs				= 4;
		public static string	strTempFolder;		
		public static string	strDlFolder;
		public static string	strLanguage;
		public static string	strUserDir;
		public static ResourceManager rm;			


		private static void ProcessLanguageSelection()
		{			
			// A strLanguage other than these three leaves rm as it was, which is null if it was
			// never set.
			switch(strLanguage)
			{
				case "English":
				{
					rm = new ResourceManager("UDManager.en", Assembly.GetExecutingAssembly());
					break;
				}
				case "Romana":
				{
					rm = new ResourceManager("UDManager.ro", Assembly.GetExecutingAssembly());
					break;
				}
				case "Deutsch":
				{
					rm = new ResourceManager("UDManager.de", Assembly.GetExecutingAssembly());
					break;
				}
			}
		}

		public static string GetStringResx(string str)
		{
			try
			{
				// A null rm throws here and yields "". A missing key makes GetString return null,
				// not "".
				return rm.GetString(str);
			}
			catch
			{
				return "";
			}			
		}
		

		/// <summary>
		/// "UDManager Downloads" on the system drive, e.g. "C" from C:\Windows\system32; where
		/// there is no system folder (Mono on Linux), in the user's home folder.
		/// </summary>
		private static string DownloadsRoot()
		{
			string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
			return Path.Combine(systemFolder == "" ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) : systemFolder[0] + @":\", "UDManager Downloads");
		}

		public static void initializeVariables()
		{		
			strUserDir = Path.Combine(DownloadsRoot(), "Temp");

			if(!Directory.Exists(strUserDir))
				Directory.CreateDirectory(strUserDir);				

			if(File.Exists(Application.StartupPath+@"\UDManagerSettings.ini"))
			{
				StreamReader sr = new StreamReader(Application.StartupPath+@"\UDManagerSettings.ini");				
				try
				{
					// The first line is the header that saveSettings writes. The next three lines
					// must follow its order: download folder, temp folder, language.
					sr.ReadLine();
					// A missing line reads as null, which fails these checks like an empty one.
					if(String.IsNullOrEmpty(strDlFolder = sr.ReadLine()))
						throw new Exception();
					if(String.IsNullOrEmpty(strTempFolder = sr.ReadLine()))
						throw new Exception();
						if(String.IsNullOrEmpty(strLanguage = sr.ReadLine()))
						throw new Exception();			
					sr.Close();
                }
				catch
				{
					sr.Close();
					// Any unreadable or empty entry deletes the file and starts over. The second
					// call finds no file, writes defaults and ends the recursion. The rest of this
					// outer call then loads the script and language a second time.
					File.Delete(Application.StartupPath+@"\UDManagerSettings.ini");
					initializeVariables();
				}
			}
			else
			{
				if(!Directory.Exists(strUserDir))
					Directory.CreateDirectory(strUserDir);
				
				strTempFolder = strUserDir;				
				
				strDlFolder = DownloadsRoot();

				string currentCulture = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;

				// Any culture other than ro or de, the invariant one too, gets English.
				switch(currentCulture.Substring(0, 2))
				{
					case "en":
					default:
					{
						strLanguage = "English";
						break;
					}
					case "ro":
					{
						strLanguage = "Romana";
						break;
					}
					case "de":
					{
						strLanguage = "Deutsch";
						break;
					}
				}


				// saveSettings also calls ProcessLanguageSelection, so on a first run the
				// resources load twice.
				saveSettings();				
			}


			checkHtmlScript();
			ProcessLanguageSelection();

		}
		
		public static void saveSettings()
		{
			// Overwrites the whole file. The line order here is the format initializeVariables
			// reads back.
			StreamWriter sw = new StreamWriter(Application.StartupPath+@"\UDManagerSettings.ini");

			sw.WriteLine("[UDManager Settings File]");
			sw.WriteLine(strDlFolder);
			sw.WriteLine(strTempFolder);
			sw.WriteLine(strLanguage);

			sw.Close();

			ProcessLanguageSelection();
		}

		public static void checkHtmlScript()
		{
			StreamWriter sw;

			if(!File.Exists(Application.StartupPath+@"\udmanager.htm")) 
			{
                sw = new StreamWriter(Application.StartupPath+@"\udmanager.htm");
				sw.Write(htmlScriptIeContextIntegration());
				sw.Close();
			}
			else
			{
				FileInfo fi = new FileInfo(Application.StartupPath+@"\udmanager.htm");

				// The check is by length only. The script text contains the startup path, so
				// moving the program to a path of a different length makes the file be rebuilt. A
				// change that keeps the length is not seen.
				if(fi.Length != htmlScriptIeContextIntegration().Length)
				{
					fi.Delete();					
					// The file was just deleted, so this call takes the first branch and ends.
					checkHtmlScript();
				}
			}
		}

		/// <summary>
		/// Builds a script that starts at the clicked element and walks up to the nearest A, AREA
		/// or HTML element. It takes the link's href, or an image's src, and runs this executable
		/// with that URL as its argument.
		/// </summary>
		private static string htmlScriptIeContextIntegration()
		{			
			// Backslashes in the startup path are doubled so they survive inside the JavaScript
			// string literal.
			return
				"<SCRIPT TYPE=\"text/javascript\" LANGUAGE=\"JavaScript1.2\">\r\n"+
				"var shell =new ActiveXObject(\"WScript.Shell\");\r\n"+
				"if(shell){\r\n"+
				"var dpEvent = external.menuArguments.event;\r\n"+
				"var dpDoc = external.menuArguments.document;"+
				"var dpElement = dpDoc.elementFromPoint(dpEvent.clientX, dpEvent.clientY);\r\n"+
				"var dpAnchor = dpElement;\r\n"+
				"var URL = \"\";\r\n"+
				"while(dpAnchor.tagName!=\"A\" && dpAnchor.tagName!=\"AREA\" && dpAnchor.tagName!=\"HTML\")\r\n"+
				"{\r\n"+
				"\tdpAnchor=dpAnchor.parentElement;\r\n"+
				"}\r\n"+
				"if(dpEvent.type==\"MenuExtUnknown\" || dpEvent.type==\"MenuExtImage\" || dpEvent.type==\"MenuExtAnchor\")\r\n"+
				"{\r\n"+
				"\tif(dpAnchor.tagName==\"A\" || dpAnchor.tagName==\"AREA\") {URL = dpAnchor.href;}\r\n"+
				"\tif(dpAnchor.tagName==\"HTML\" && dpElement.tagName==\"IMG\") {URL = dpElement.src;}\r\n"+
				"}\r\n"+
				"if(URL!=\"\")\r\n"+
				"{\r\n"+
				"\tshell.run(\"\\\"" + Application.StartupPath.Replace("\\","\\\\") + @"\\" + Application.ProductName + ".exe \\\"" +"\" +URL);\r\n" + 
				"}\r\n"+
				"}else\r\nalert(\"Operation not suported by browser!\");\r\n"+
				"</SCRIPT>"
				;
		}
	}
}
