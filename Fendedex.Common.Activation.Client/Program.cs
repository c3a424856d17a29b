using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace Fendedex.Common.Activation.Client
{
	class Program
	{
		
		private static string _licenseLocation = String.Empty;
		private static Uri _activationUrl;
		private static Guid _serialNumber;

		static void Main(string[] args)
		{					
			Console.WriteLine("Fendedex (R) License Activation Utility version " + GetVersion() );
			Console.WriteLine("Copyright (C) Fendedex Ltd 2006. All rights reserved.");
			Console.WriteLine("");

			// Two or three arguments: the serial number, the required /l option and the optional
			// /s option. Exit codes are -1 for usage, -2 for bad arguments, -3 for failed
			// activation and 0 for success.
			if (args.Length < 2  || args.Length > 3)
			{
				PrintUsage();
				Environment.Exit(-1);
				return;
			}

			if (!SplitArguments(args))
			{
				Environment.Exit(-2);
				return;
			}

			bool bResult = false;
			try
			{
				bResult = LicenseActivator.Activate(_serialNumber, _activationUrl, _licenseLocation);
			}
			catch(Exception ex)
			{
				// Logged only to the event log, not the console. bResult stays false, so execution
				// falls through to the failure message and exit code -3.
				LogError("An error occured processing the activation request\n" + ex.ToString(), false);
			}

			if (bResult)
			{
				LogInformation("Activation was successful");
				Environment.Exit(0);				
				return;
			}
			else
			{
				LogError("Activation was unsuccesful. Please consult the event log for more information");
				Environment.Exit(-3);
				return;
			}

		}


		/// <summary>
		/// Pulls apart the command line arguments into their different bits: the serial number,
		/// a path for writing the license returned, and optionally a URL for the activation service.
		/// </summary>
		private static bool SplitArguments(string[] args)
		{
			//the first parameter has to be the serial number
			try
			{
				// Any parse failure, not just a format error, is reported as a bad serial number.
				_serialNumber = new Guid(args[0]);
			}
			catch
			{
				LogError("The serial number supplied was in a incorrect format");
				return false;
			}

			for (int i = 1; i < args.Length; i++)
			{
				string szArgument = args[i];
				if (!szArgument.StartsWith("/"))
				{
					LogError("Invalid argument: " + szArgument);
					return false;
				}

				// Strips the leading slash and splits on the first '=', so "/l=c:\temp\x.lic" gives
				// ["l", "c:\temp\x.lic"]. Option letters are case-sensitive.
				szArgument = szArgument.Substring(1);
				string[] arguments = szArgument.Split(new char[] { '=' }, 2);
				switch(arguments[0])
				{
					case "l":
						if (arguments.Length < 2)
						{
							LogError("You must include a path (i.e. /l=c:\\temp\\license.lic)");
							return false;
						}
						_licenseLocation = arguments[1];
						if (!CheckPath(_licenseLocation))
							return false;
						break;
					case "s":
						if (arguments.Length < 2)
						{
							LogError("You must include the address of the activation service");
							return false;
						}
						try
						{
							_activationUrl = new Uri(arguments[1]);
						}
						catch (UriFormatException)
						{
							LogError("The address of the activation service was in an incorrect format");
							return false;
						}
						break;
					default:
						LogError("Unknown command line option: " + arguments[0]);
						return false;
				}				

			}

			// /l is mandatory, but /s is not, so _activationUrl stays null when /s is absent.
			if (_licenseLocation.Length == 0)
			{
				LogError("You must supply a license path location");
				return false;
			}

			

			return true;
			
		}

		/// <summary>
		/// Make sure that you can write to the directory you specified to save the local license file to
		/// </summary>
		private static bool CheckPath(string path)
		{
			

			string szFolder = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!Directory.Exists(szFolder))
			{
				LogError("The directory you specified does not exist");
				return false;
			}

			//now make sure we can write to this directory				
			try
			{
				// Proves write access by creating and deleting a file in the licence's folder.
				string szTestFile = szFolder + "\\test.tmp";
				File.WriteAllText(szTestFile, "Test");
				File.Delete(szTestFile);
			}
			catch
			{
                LogError("You do not have sufficient rights to destination specified");
				return false;				
			}

			return true;
		}


		private static void PrintUsage()
		{
			Console.WriteLine("Command line options:");
			Console.WriteLine("");
			Console.WriteLine("LicenseActivatorCmd.exe <serialnumber> /l=<pathtostorelicense> [options]\n\n");
			Console.WriteLine("Options:\n");
			Console.WriteLine("/s=<urlofactivationservice>\nSpecifies the server to communicate with. To be used with the proxy server\n");
		}

		private static void LogError(string message)
		{
			LogError(message, true);
		}

		private static void LogError(string message, bool dumpToConsole)
		{
			if (dumpToConsole)
				Console.WriteLine("ERROR: " + message);

			EventLog.WriteEntry("License Activation Client", message, EventLogEntryType.Error);
		}

		private static void LogInformation(string message)
		{
			Console.WriteLine(message);
			EventLog.WriteEntry("License Activation Client", message, EventLogEntryType.Information);
		}

		/// <summary>
		/// Reads the file version of the executing assembly
		/// </summary>
		private static string GetVersion()
		{
			Assembly exe = Assembly.GetExecutingAssembly();
			object[] attrs = exe.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false );
			// Requires an AssemblyFileVersion attribute on this assembly. Without one, attrs is
			// empty and indexing throws.
			AssemblyFileVersionAttribute productVersion = (AssemblyFileVersionAttribute)attrs[0];
			return productVersion.Version;
		}



	}
}
