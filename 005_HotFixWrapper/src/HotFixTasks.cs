/*
 * Applies or removes a hotfix for an installed desktop application. Run drives the whole
 * operation: it opens a log, checks administrator rights, the installed version, the product ID
 * and whether the hotfix is already present, and then either copies files, updates the GAC and
 * registers COM assemblies, or undoes those steps. Almost every step reads its file or assembly
 * list as a comma-separated value from the config file beside the executable, and writes to the
 * shared log writer swLog. The install path and locale come from the registry and are kept in
 * instance fields, which must be filled before the copy and GAC steps run. A failure in one step
 * is logged and recorded in bFailed instead of stopping the run, and the final dialog reports that
 * flag.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using System.Security;
using System.Security.Principal;
using System.Globalization;

namespace HotFixWrapper
{
	internal class HotFixTasks
	{
		// public static variables
		public static string ACTVERFORHOTFIX = "11.0.367.0";
		/// <summary>
		/// File version the hotfix DLL carries once it has been applied. ValidateHotFix compares
		/// against it to detect a repeat install.
		/// </summary>
		public static string HOTFIXVER = "11.0.367.1";
		public static string COMPATIBLEPRODUCT = "ACT11PremiumACT11StandardACT11PremiumWeb";

		/// <summary>
		/// gacutil and regasm are launched from the install path (sInstallPath + name). The batch
		/// files and the config updater below are launched from CurrentDir.
		/// </summary>
		public static string GACUTILEXE = @"gacutil.exe";
		public static string GACUTILITBAT = @"gacutilithotfix.bat";
		public static string REGASM = @"regasm.exe";
		/// <summary>
		/// Subfolder of the install path that receives a copy of the wrapper executable and its
		/// config after the install steps.
		/// </summary>
		public static string HOTFIXFOLDER = @"_HotFix1100_01";
		public static string HOTFIXWRAPPER_EXE = @"HotFixWrapper.exe";
		public static string NGENIT_BAT = @"ngenithotfix.bat";
		public static string UNNGENIT_BAT = @"unngenithotfix.bat";
		public static string MACHINECONFIGUPDATER = @"MachineConfigUpdater.exe";

		// these functions and instance variables are for the config file
		public static string CurrentDir = System.IO.Directory.GetCurrentDirectory();
		/// <summary>
		/// CurrentDir is captured once from the working directory when the type is initialised. The
		/// SetCurrentDirectory call in RunRegasm therefore does not move ConfigFile or any other
		/// path built from CurrentDir.
		/// </summary>
		public string ConfigFile = CurrentDir + @"\HotFixWrapper.config";

		//instance variables
		public string sFullActVersion;
		public string sOSType;
		/// <summary>
		/// InstallPath from the registry. GatherInfo normalises it to end with a backslash so file
		/// names can be appended directly. It stays null when the key is missing, which makes Run
		/// abort.
		/// </summary>
		public string sInstallPath;
		public string sLanguage;
		/// <summary>
		/// Region code read from the registry Language value. It selects the locale folder and the
		/// file variants used by the locale copy and delete steps.
		/// </summary>
		public string sInstallLocale;
		public bool bIsAdmin;
		/// <summary>
		/// Set by any step whose per-file action throws. Those steps keep going, and Run reports
		/// the failure only at the end.
		/// </summary>
		public bool bFailed;
		public string sTempFolder;
		public string sLogFile;

		/// <summary>
		/// Shared log writer opened by CreateLogFile. Every method writes to it, so CreateLogFile
		/// must run first. Either CloseLogFile or an early return in Run closes it.
		/// </summary>
		public System.IO.StreamWriter swLog;

		/// <summary>
		/// Stays null in silent mode. The failure branches of Run test it for null, while the
		/// progress updates test isSilent instead.
		/// </summary>
		private PBar progBar = null;

		public HotFixTasks()
		{
		}

		/// <summary>
		/// processAsInstall chooses between install and uninstall, and isSilent suppresses the
		/// progress form and the result dialogs. Steps run in a fixed order because later ones read
		/// fields filled by earlier ones; for example, CheckForLanguage needs sInstallPath from
		/// GatherInfo.
		/// </summary>
		public void Run( bool processAsInstall, bool isSilent )
		{
			Console.WriteLine("HotFixTasks Run()");

			// Reset at the start so that only failures from this run are reported.
			bFailed = false;

			if(processAsInstall)
			{
				// Both modes log into the user's Personal (Documents) folder; only the log file
				// name differs.
				sTempFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				//set the log file
				sLogFile = sTempFolder + @"\HotFix.log";
				// The log must exist before any check below runs, because every check writes to
				// swLog.
				CreateLogFile(sLogFile);
			}
			else
			{
				sTempFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				//set the log file
				sLogFile = sTempFolder + @"\HotFixUninst.log";
				CreateLogFile(sLogFile);
			}

			if(!isSilent)
			{
				progBar = new PBar();
				progBar.label1.Text = "Applying Updates...";
				progBar.Show();
				// Lets the new form paint before the blocking work below starts.
				Application.DoEvents();

				progBar.progressBar1.Minimum = 0;
				progBar.progressBar1.Maximum = 100;
				progBar.progressBar1.Value = 5;
			}

			//check for Admin
			bool bAdmin;
			// A non-admin user ends the run here. The log is closed without a footer, and the ngen
			// batches are not run.
			bAdmin = CheckForAdmin();
			if(!bAdmin)
			{
				if(progBar != null)
					progBar.Close();
				// Closed directly, so CloseLogFile's footer is not written on this path.
				swLog.Close();
				return;
			}

			//check for compatability
			bool bVersion;
			bool  bProduct;
			// Both checks run in either mode, but their results only matter in install mode.
			bVersion = ValidateVersion();
			bProduct = ValidateProduct();

			// Fills sInstallPath. ValidateHotFix calls GatherInfo again, so the path is read
			// twice.
			GatherInfo();

			//Validate the hotfix, i.e. that it hasn't already been install, etc.
			bool bHotFix;
			bHotFix = ValidateHotFix();
			// Uninstall needs only a known install path. Install also needs the expected version,
			// a listed product and no existing hotfix. Example: in install mode with a matching
			// version but the hotfix DLL already at HOTFIXVER, bHotFix is false and the run stops
			// here.
			if(sInstallPath == null || (processAsInstall && (!bVersion || !bProduct || !bHotFix)))
			{
				bFailed = true;
				if(progBar != null)
				{
					progBar.Close();
					// Shown only in interactive mode, because progBar is non-null exactly when
					// isSilent is false.
					MessageBox.Show(HotFixWrapper.Properties.Resources.ResourceManager.GetString("HotfixFailed"),HotFixWrapper.Properties.Resources.ResourceManager.GetString("ActTitle"));
				}
				swLog.Close();
				return;
			}

			// Must follow GatherInfo, because it copies into sInstallPath. CheckForLocale must
			// precede the copy steps that switch on sInstallLocale.
			CheckForLanguage();
			CheckForLocale();

			if(!isSilent)
			{
				progBar.progressBar1.Value = 15;
			}
	
			//check for open (i.e. check to see if the autoupdater should run)
			bool bOpen;
			// Returns false, after a dialog, while a process with the application's name is
			// running. The run then stops before any file is touched.
			bOpen = CheckForOpenACT();
			if(!bOpen)
			{
				if(progBar != null)
					progBar.Close();
				swLog.Close();
				return;
			}

			if(processAsInstall)
			{
				if(!isSilent)
				{
					// Progress runs 5, 15 and 30 here, then 40 to 95 inside ProcessHotFix, and 100
					// at the end.
					progBar.progressBar1.Value = 30;
				}

				ProcessHotFix(isSilent);
				// Runs only in install mode, after the install steps. A copy failure sets bFailed.
				CopyHotFixToInstallDir();
			}
			else
			{
				ProcessHotFix_Uninstall();
			}

			if(!isSilent)
			{
				progBar.progressBar1.Value = 100;
				progBar.Close();
			}

			// bFailed reflects any per-file failure recorded by ProcessHotFix,
			// CopyHotFixToInstallDir or the uninstall steps.
			if(bFailed)
			{
				swLog.WriteLine("bFailed " + bFailed);
				if(!isSilent)
				{
					MessageBox.Show(HotFixWrapper.Properties.Resources.ResourceManager.GetString("HotfixFailed"),HotFixWrapper.Properties.Resources.ResourceManager.GetString("ActTitle"));
				}
			}
			else
			{
				if(!isSilent)
				{
					MessageBox.Show(HotFixWrapper.Properties.Resources.ResourceManager.GetString("HotfixSuccessful"),HotFixWrapper.Properties.Resources.ResourceManager.GetString("ActTitle"));
				}
			}
			// Native image removal and regeneration run in both modes, even when bFailed is set,
			// and before the log footer is written.
			CallUnNgen();
			CallNgen();
			CloseLogFile();
			// Ends the message loop; nothing runs on this object after this call.
			Application.Exit();
		}

		/// <summary>
		/// Deleting the file first makes each run's log replace the previous one instead of
		/// appending to it. The header is flushed at once so it is on disk before any later step.
		/// </summary>
		public void CreateLogFile(String logFile)
		{
			// if file exists, delete file
			if (File.Exists(logFile))
				File.Delete(logFile);

			swLog = File.CreateText(logFile);
			swLog.WriteLine("This is the ACT! for Windows 11.0.367.1 hotfix.");
			swLog.WriteLine("");
			swLog.WriteLine("Applied " + System.DateTime.Now.ToString());
			swLog.WriteLine("");
			swLog.Flush();
		}

		/// <summary>
		/// Returns false only when the current identity is definitely not in the Administrators
		/// role. If reading the identity throws, the exception is logged, admin stays true and the
		/// run continues. The warning dialog appears even in silent mode.
		/// </summary>
		public bool CheckForAdmin()
		{
			bool admin = true;
			try 
			{
				// Get the current user passed to this process.
				WindowsIdentity wi = WindowsIdentity.GetCurrent();
				WindowsPrincipal wp = new WindowsPrincipal(wi);
				// Determine if user passed to this process is in the Administrators group
				bool isAdmin = wp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
				if(isAdmin)
				{
					// user is a member of the local Administrators group
					bIsAdmin = true;
				}
				else
				{
					string message = HotFixWrapper.Properties.Resources.ResourceManager.GetString("NotAdmin") + "\n" + HotFixWrapper.Properties.Resources.ResourceManager.GetString("Closing");
					MessageBox.Show(message,HotFixWrapper.Properties.Resources.ResourceManager.GetString("AdminTitle"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
					swLog.WriteLine("Not a member of Administrators");
					admin = false;
				}
			}
			catch(System.Security.SecurityException e)
			{
				swLog.WriteLine("SecurityException: " + e.Message);
			}
			catch(System.Exception e)
			{
				swLog.WriteLine("Exception: " + e.Message);
			}
			
			// Its result is what stops Run; bIsAdmin is set only on the success path.
			return admin;
		}

		public bool ValidateVersion()
		{
			bool bValidVersion = true;

			//registry path for Act 3.1- 7.0
			try
			{
				// The first key is tried first, and the second only when the first is absent. If
				// neither exists, sFullActVersion stays null and the comparison below fails.
				Microsoft.Win32.RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Software\ACT\Act7Updater",false);
				if( subKey != null)
				{
					String valueName = @"LastAppliedUpdateVersion";
					// A missing value makes GetValue return null and ToString throw. The catch
					// logs this, and the version stays unset.
					sFullActVersion = subKey.GetValue(valueName).ToString();
					subKey.Close();
				}
				else
				{
					//start registry path for Act 8
					subKey = Registry.LocalMachine.OpenSubKey(@"Software\ACT\ActUpdater",false);
					if( subKey != null)
					{
						String valueName = @"LastAppliedUpdateVersion";
						sFullActVersion = subKey.GetValue(valueName).ToString();
						subKey.Close();
					}
				}
			}
			catch(Exception exc)
			{
				swLog.WriteLine("ValidateVersion Exception: " + exc.Message);
			}
			// Logged even when the version is null, so the log line then shows no version.
			swLog.WriteLine("ACT! version is: " + sFullActVersion);

			// Requires an exact string match. A null version, or any version that differs in even
			// one digit, makes this false.
			if(ACTVERFORHOTFIX.Equals(sFullActVersion)==false)
			{
				String caption = HotFixWrapper.Properties.Resources.ResourceManager.GetString("InvalidVersionInstalled");
				swLog.WriteLine("Not version " + ACTVERFORHOTFIX);
				bValidVersion = false;
			}

			return bValidVersion;
		}

		public bool ValidateProduct()
		{
			bool bValidProduct = false;

			RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Software\ACT\Install",false);
			String valueName = "";
			String sProduct = "";
			if(subKey != null)
			{
				valueName = @"ProductID";
				// Lower-cased so that a stored ID differing only in letter case still matches one
				// of the entries below.
				sProduct = subKey.GetValue(valueName).ToString().ToLower();
				subKey.Close();
			}
			swLog.WriteLine("ACT! product is " + sProduct);

			//see if the product is compatible
			if(Array.IndexOf(new string[] {"act11premium", "act11standard", "act11premiumweb"}, sProduct) >= 0)
				bValidProduct = true;
			else
			{
				bValidProduct = false;
				swLog.WriteLine("Not a compatible product.");
			}

			return bValidProduct;
		}
		public void GatherInfo()
		{
			RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Software\ACT\Install",true);
			String valueName;

			if( subKey != null)
			{
				valueName = @"InstallPath";
				sInstallPath = subKey.GetValue(valueName).ToString();
				subKey.Close();
			}
			// Example: C:\Prog\App becomes C:\Prog\App\, so later code can simply write
			// sInstallPath + fileName. A null path is left null for Run to reject.
			if(sInstallPath != null && sInstallPath.EndsWith(@"\") == false)
			{
				sInstallPath = sInstallPath + @"\";
			}
		}

		/// <summary>
		/// Returns false only when the hotfix DLL already exists in the install folder with a file
		/// version equal to HOTFIXVER. A missing file, a different version or an exception all
		/// return true.
		/// </summary>
		public bool ValidateHotFix()
		{
			bool bExists = true;

			try
			{
				GatherInfo();
				String fileName = sInstallPath + @"\Act.Hotfix.dll";

				if(File.Exists(fileName))	//check for file to update
				{
					System.Diagnostics.FileVersionInfo fVersionInfo =  FileVersionInfo.GetVersionInfo(fileName);
					// FileVersion is the version string from the DLL's version resource, compared
					// as text.
					if(fVersionInfo.FileVersion == HOTFIXVER)
					{
						swLog.WriteLine("HotFix: " + HOTFIXVER + " already exists.");
						bExists = false;
					}
				}
			}
			catch(Exception exc)
			{
				swLog.WriteLine("Validate Hotfix exception: " + exc.ToString());
			}

			return bExists;
		}

		/// <summary>
		/// For any culture other than en-US, copies a folder named after the culture from the
		/// working directory into the install path. Directory.GetFiles returns relative paths such
		/// as fr-FR\x.dll, so sInstallPath + sFile becomes &lt;install&gt;\fr-FR\x.dll and the
		/// subfolder is kept.
		/// </summary>
		public void CheckForLanguage()
		{
			//grab the language directory
			sLanguage = CultureInfo.CurrentCulture.Name;
			swLog.WriteLine("Culture Info is: " + sLanguage);

			string[] fileArray;
			// The two comparisons together hold only when sLanguage compares equal to en-US.
			if(!(string.Compare(sLanguage, "en-US") >= 0 &&
                string.Compare(sLanguage, "en-US") <= 0))
            {
				if(Directory.Exists(sLanguage))
				{
					// The target culture folder is created first, because File.Copy does not
					// create directories.
					if(!Directory.Exists(sInstallPath + sLanguage))
						Directory.CreateDirectory(sInstallPath + sLanguage);

					fileArray = Directory.GetFiles(sLanguage);
					foreach(String sFile in fileArray)
					{
						File.Copy(sFile, sInstallPath + sFile,true);
						swLog.WriteLine("Copied " + sInstallPath + sFile);
					}
				}
				else
				{
					// A missing culture folder is only logged and does not set bFailed.
					swLog.WriteLine("Didn't find the language directory for " + sLanguage);
				}
			}
		}

		public void CheckForLocale()
		{
			try
			{        
				// Reads the same key that GatherInfo read. A missing Language value throws inside
				// the try and leaves sInstallLocale null, which matches no case in the locale
				// switches.
				Microsoft.Win32.RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ACT\Install",false);
				if( subKey != null)
				{
					String valueName = @"Language";
					sInstallLocale = subKey.GetValue(valueName).ToString();
					subKey.Close();
				}
			}
			catch(Exception exc)
			{
				swLog.WriteLine("CheckForLocale Exception: " + exc.Message);
			}

			swLog.WriteLine("ACT! locale is " + sInstallLocale);
		}

		public bool CheckForOpenACT()
		{
			//check to see if ACT! is open
			string strApp = @"ActSage";
			// GetProcessesByName takes the process name without its .exe extension; any running
			// instance aborts the run.
			Process[] p = Process.GetProcessesByName(strApp);

			if(p.Length > 0)
			{
				String message = HotFixWrapper.Properties.Resources.ResourceManager.GetString("ActOpen");
				DialogResult result = MessageBox.Show(message,HotFixWrapper.Properties.Resources.ResourceManager.GetString("ActTitle"));
				swLog.WriteLine("ACT! application(s) open.  Abort hotfix.");
				return false;
			}
			return true;
		}

		public void CheckForOpenMicrosoft()
		{
			Process[] p;
			string msg;
			bool bResult = false;

			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);
			string sApps = config.GetValue("OpenMicrosoft","Applications");
			char[] delimiter = new char[] {','};
			System.Array apps = sApps.Split(delimiter);
			
			for(int i = 0; i < apps.Length; ++i)
			{
				p = Process.GetProcessesByName(apps.GetValue(i).ToString());
				if(p.Length > 0)
					bResult = true;
			}

			if(bResult)
			{
				msg = HotFixWrapper.Properties.Resources.ResourceManager.GetString("MSOpen") + " " + HotFixWrapper.Properties.Resources.ResourceManager.GetString("Cancel");
				DialogResult result = MessageBox.Show(msg,
					HotFixWrapper.Properties.Resources.ResourceManager.GetString("MsTitle"),
					MessageBoxButtons.OKCancel);

				if(result == DialogResult.Cancel)
				{
					swLog.WriteLine("Microsoft application(s) open.  User chose to cancel.");
				}
				else
				{
					CheckForOpenMicrosoft();
				}
			}
			streamReaderConfig.Close();
		}

		/// <summary>
		/// Install sequence, with progress set to 40, 55, 70, 85 and 95 along the way. The config
		/// updater's remove pass runs before its install pass, and old assemblies leave the GAC
		/// before new ones are added.
		/// </summary>
		private void ProcessHotFix(bool isSilent )
		{
			ExecuteMachineConfigUpdater_Remove();
			ExecuteMachineConfigUpdater_Install();

			if(!isSilent)
			{
				progBar.progressBar1.Value = 40;
			}

			CopyApplicationFiles();

			if(!isSilent)
			{
				progBar.progressBar1.Value = 55;
			}

			CopyLocaleSpecificFiles();
			
			if(!isSilent)
			{
				progBar.progressBar1.Value = 70;
			}

			DeleteOldAssemblyFiles();

			if(!isSilent)
			{
				progBar.progressBar1.Value = 85;
			}
			
			InstallAssemblyFiles();

			if(!isSilent)
			{
				progBar.progressBar1.Value = 95;
			}
			
			RunRegasm();
		}

		/// <summary>
		/// Undo steps: delete the copied files, delete the locale files, remove the assemblies and
		/// policies from the GAC, and unregister the COM types. There are no progress updates or
		/// config-updater steps on this path.
		/// </summary>
		private void ProcessHotFix_Uninstall()
		{
			CopyApplicationFiles_Uninstall();
			CopyLocaleSpecificFiles_Uninstall();
			InstallAssemblyFiles_Undo();
			RunRegasm_Undo();
		}

		/// <summary>
		/// Copies the config and the wrapper executable into the HOTFIXFOLDER subfolder of the
		/// install path. CreateDirectory does nothing when the folder already exists, and both
		/// copies overwrite existing files.
		/// </summary>
		private void CopyHotFixToInstallDir()
		{
			string sInstPath;
			sInstPath = sInstallPath + "\\" + HOTFIXFOLDER;
			try
			{
				System.IO.Directory.CreateDirectory(@sInstPath);
				System.IO.File.Copy(ConfigFile, sInstPath + "\\" + Path.GetFileName(ConfigFile), true);
				System.IO.File.Copy(CurrentDir + "\\" + HOTFIXWRAPPER_EXE, sInstPath + "\\" + HOTFIXWRAPPER_EXE, true);
			}
			catch(Exception exc)
			{
				System.Console.WriteLine(exc.Message);
				swLog.WriteLine("CopyHotFixToInstallDir failed: " + exc.Message);
				bFailed = true;
			}
		}
        
		/// <summary>
		/// Runs the batch from CurrentDir with its output captured. ReadToEnd returns only once the
		/// batch closes its output, so this call blocks until the batch finishes. The whole output
		/// goes into the log between marker lines.
		/// </summary>
		private void CallUnNgen()
		{
			try
			{
				System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
				myProcess.StartInfo.FileName = CurrentDir + "\\" + UNNGENIT_BAT;
				myProcess.StartInfo.WorkingDirectory = CurrentDir;
				// Redirecting standard output requires UseShellExecute to be false.
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.CreateNoWindow = true;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.Start();
				System.IO.StreamReader myStream = myProcess.StandardOutput;
				String sOutput = myStream.ReadToEnd();
				swLog.WriteLine("---------------------Start - UNNGEN------------------------------------------------");
				swLog.WriteLine(sOutput);
				swLog.WriteLine("---------------------End - UNNGEN------------------------------------------------");
				myProcess.Close();
			}
			catch(Exception exc)
			{
				// A batch that is missing or fails to start is logged but does not set bFailed.
				swLog.WriteLine("NGEN Exception: " + exc.ToString());
			}
		}

		/// <summary>
		/// Same pattern as CallUnNgen; Run calls this immediately after it.
		/// </summary>
		private void CallNgen()
		{
			try
			{
				System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
				myProcess.StartInfo.FileName = CurrentDir + "\\" + NGENIT_BAT;
				myProcess.StartInfo.WorkingDirectory = CurrentDir;
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.CreateNoWindow = true;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.Start();
				System.IO.StreamReader myStream = myProcess.StandardOutput;
				String sOutput = myStream.ReadToEnd();
				swLog.WriteLine("---------------------Start - NGEN------------------------------------------------");
				swLog.WriteLine(sOutput);
				swLog.WriteLine("---------------------End - NGEN------------------------------------------------");
				myProcess.Close();
			}
			catch(Exception exc)
			{
				swLog.WriteLine("NGEN Exception: " + exc.ToString());
			}
		}

		/// <summary>
		/// Runs the config updater with /REMOVE, before the install pass in ProcessHotFix.
		/// Exceptions, such as a missing executable, are logged without setting bFailed.
		/// </summary>
		private void ExecuteMachineConfigUpdater_Remove()
		{
			try
			{
				Process myProcess = new Process();
				myProcess.StartInfo.FileName = CurrentDir + "\\" + MACHINECONFIGUPDATER;
				myProcess.StartInfo.Arguments = "/REMOVE";
				myProcess.StartInfo.WorkingDirectory = CurrentDir;
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.CreateNoWindow = true;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.Start();
				swLog.WriteLine("Start Remove: " + myProcess.StartInfo.FileName);
				StreamReader streamReader = myProcess.StandardOutput;
				// Blocks until the updater closes its output, so the install pass never overlaps
				// this one.
				string sTemp = streamReader.ReadToEnd();
				swLog.WriteLine("--------------------Start - MachineConfigUpdater(Remove)-------------------------------------------------");
				swLog.WriteLine(sTemp);
				swLog.WriteLine("--------------------End - MachineConfigUpdater(Remove)-------------------------------------------------");
				myProcess.Close();
				swLog.WriteLine(MACHINECONFIGUPDATER + " executed");
			}
			catch(Exception exc)
			{
				swLog.WriteLine(MACHINECONFIGUPDATER + " failed: " + exc.Message);
			}
		}
		private void ExecuteMachineConfigUpdater_Install()
		{
			try
			{
				String tempFolder;
				tempFolder = Environment.GetEnvironmentVariable("windir");
				System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
				myProcess.StartInfo.FileName = CurrentDir + "\\" + MACHINECONFIGUPDATER;
				// The updater is pointed at a log file under the Temp folder of the Windows
				// directory, taken from the windir environment variable.
				myProcess.StartInfo.Arguments = "/LOG:" + @"""" + tempFolder + @"\Temp\ActInstLog\MachineConfigLog.txt";
				myProcess.StartInfo.WorkingDirectory = CurrentDir;
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.CreateNoWindow = true;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.Start();
				swLog.WriteLine("Start Install: " + myProcess.StartInfo.FileName);
				StreamReader streamReader = myProcess.StandardOutput;
				string sTemp = streamReader.ReadToEnd();
				swLog.WriteLine("--------------------Start - MachineConfigUpdater(Install)-------------------------------------------------");
				swLog.WriteLine(sTemp);
				swLog.WriteLine("--------------------End - MachineConfigUpdater(Install)-------------------------------------------------");
				myProcess.Close();
				swLog.WriteLine(MACHINECONFIGUPDATER + " executed");
			}
			catch(Exception exc)
			{
				swLog.WriteLine(MACHINECONFIGUPDATER + " failed: " + exc.Message);
			}							
		}

		/// <summary>
		/// Copies each file named in the config's Application/Files list from the working directory
		/// into the install folder, overwriting existing files. Split does not trim, so a list
		/// written as a.dll, b.dll yields the name " b.dll" with a leading space. One failed file
		/// is logged and sets bFailed, and the loop moves on to the next.
		/// </summary>
		private void CopyApplicationFiles()
		{
			string tmp = String.Empty;

			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);
			string sAppFiles = config.GetValue("Application","Files");
			char[] delimiter = new char[] {','};
			System.Array files = sAppFiles.Split(delimiter);

			for(int count = 0; count < files.Length; ++count)
			{
				try
				{
					tmp = files.GetValue(count).ToString();
					File.Copy(tmp, sInstallPath + tmp,true);
					swLog.WriteLine("Copied " + sInstallPath + tmp);
				}
				catch(Exception exc)
				{
					swLog.WriteLine(tmp + " failed to copy.\r\n" + exc.Message);
					bFailed = true;
				}
			}
			// The config reader stays open for the whole loop and is closed only afterwards.
			streamReaderConfig.Close();
		}

		/// <summary>
		/// Copies region-specific variants into the install folder. sInstallLocale picks the folder
		/// and the file variants. Example for UK: localPath is en-gb, and the UK-suffixed exe
		/// config and data DLL are copied under their plain names. Any other locale keeps the plain
		/// names and an empty localPath, so only the two single files can be copied and the list
		/// loop is skipped.
		/// </summary>
		private void CopyLocaleSpecificFiles()
		{
			string strFilename = "";
			string sLangPath;
			string actSageEXEConfig = "ActSage.exe.config";
			string dataCreationDLL = "Act.Data.Creation.dll";
			string sActTargetLang = "";
			string localPath = "";

			switch(sInstallLocale)
			{
				case "AU":
					localPath = "en-au";
					actSageEXEConfig = "ActSageAU.exe.config";
					dataCreationDLL = "Act.Data.CreationAU.dll";
					break;
				case "CA":
					localPath = "en-ca";
					actSageEXEConfig = "ActSageCA.exe.config";
					dataCreationDLL = "Act.Data.CreationCA.dll";
					break;
				case "EU":
					localPath = "en-ie";
					actSageEXEConfig = "ActSageEU.exe.config";
					dataCreationDLL = "Act.Data.CreationEU.dll";
					break;
				case "UK":
					localPath = "en-gb";
					actSageEXEConfig = "ActSageUK.exe.config";
					dataCreationDLL = "Act.Data.CreationUK.dll";
					break;
				case "LA":
					localPath = "en-jm";
					actSageEXEConfig = "ActSageLA.exe.config";
					dataCreationDLL = "Act.Data.CreationLA.dll";
					break;
			}

			//Copy the files in LocaleSpecific
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);
			string sLocalFiles = config.GetValue("LocaleSpecific","Files");
			char[] delimiter = new char[] {','};
			System.Array files = sLocalFiles.Split(delimiter);
			// The list is read up front, and the config is closed before any copying starts.
			streamReaderConfig.Close();

			//copy the ActSage.exe.config
			if(System.IO.File.Exists(actSageEXEConfig))
			{
				try
				{
					File.Copy(actSageEXEConfig, sInstallPath + "ActSage.exe.config",true);
					swLog.WriteLine("[LocaleSpecific] Copied " + actSageEXEConfig + " to: " + sInstallPath + "ActSage.config.exe");
				}
				catch(Exception exc)
				{
					swLog.WriteLine(strFilename + " failed to copy locale specific files.\r\n" + exc.Message);
					bFailed = true;
				}
			}

			//copy the Act.Data.Creation.dll
			if(System.IO.File.Exists(dataCreationDLL))
			{
				try
				{
					File.Copy(dataCreationDLL, sInstallPath + "Act.Data.Creation.dll",true);
					swLog.WriteLine("[LocaleSpecific] Copied " + dataCreationDLL + " to: " + sInstallPath + "Act.Data.Creation.dll");
				}
				catch(Exception exc)
				{
					swLog.WriteLine(strFilename + " failed to copy locale specific files.\r\n" + exc.Message);
					bFailed = true;
				}
			}

			//copy the rest of the files
			if(localPath != "")
			{
				//first verify the directory
				if(System.IO.Directory.Exists(sInstallPath + localPath) == false)
				{
					//find out if there's a folder we can use (KInstall only installs Englih into locale specific directories.)
					try 
					{
						// Fallback for when <install>\<localPath> is missing: scan the subfolders
						// whose names contain a hyphen and take one that holds the word-processor
						// resources DLL. If several match, the last one enumerated wins.
						string[] dirs = System.IO.Directory.GetDirectories(sInstallPath, "*-*");
						foreach(String sDir in dirs)
						{
							if(System.IO.File.Exists(sDir + "\\Act.UI.WordProcessor.resources.dll"))
							{
								sActTargetLang = sDir;
								swLog.WriteLine("Target path for locale specific files is " + sActTargetLang);
							}
						}
					}
					catch(Exception exc)
					{
						swLog.WriteLine("Couldn't verify language directory.");
					}

					// Logged whenever the expected folder is missing, even when a fallback was
					// found.
					swLog.WriteLine("Couldn't verify directory " + sInstallPath + localPath);
				}

				// With no fallback, the missing folder is still used as the target. The copies
				// then throw DirectoryNotFoundException and set bFailed.
				if(sActTargetLang == "")
					sActTargetLang = sInstallPath + localPath;

				for(int count = 0; count < files.Length; ++count)
				{
					// The catches go from most to least specific. FileNotFoundException,
					// DirectoryNotFoundException and PathTooLongException derive from IOException,
					// so they must come before it to compile. Every branch sets bFailed and the
					// loop continues.
					try
					{
						strFilename = files.GetValue(count).ToString();
						// The source is <working dir>\<localPath>\<name>. Names absent there are
						// skipped and do not count as failures.
						if(System.IO.File.Exists(localPath + "\\" + strFilename) == true)
						{
							File.Copy(localPath + "\\" + strFilename, sActTargetLang + "\\" + strFilename,true);
							swLog.WriteLine("Copied " + sActTargetLang + "\\" + strFilename);
						}
					}
					catch(UnauthorizedAccessException exc)
					{
						swLog.WriteLine(strFilename + "UnauthorizedAccessException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(ArgumentNullException exc)
					{
						swLog.WriteLine(strFilename + "ArgumentNullException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(PathTooLongException exc)
					{
						swLog.WriteLine(strFilename + "PathTooLongException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(DirectoryNotFoundException exc)
					{
						swLog.WriteLine(strFilename + "DirectoryNotFoundException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(FileNotFoundException exc)
					{
						swLog.WriteLine(strFilename + "FileNotFoundException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(IOException exc)
					{
						swLog.WriteLine(strFilename + "IOException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(Exception exc)
					{
						swLog.WriteLine(strFilename + "Exception.\r\n" + exc.Message);
						bFailed = true;
					}
				}
			}
		}

		/// <summary>
		/// Removes each assembly in the DeleteOldAssembly/Assemblies list from the GAC. Example:
		/// the entry Foo runs gacutil /silent /u Foo,Version=&lt;ACTVERFORHOTFIX&gt;. The log line
		/// is written once gacutil exits, whatever its exit code; only a failure to start gacutil
		/// sets bFailed.
		/// </summary>
		private void DeleteOldAssemblyFiles()
		{
			//local instance vars
			string strDeleteOldAsmPath = "";
			string strAsmName = "";

			//used to handle the Global Assembly Cache
			//Create the GAC process info
			System.Diagnostics.ProcessStartInfo gacprocessstartinfo = new ProcessStartInfo(sInstallPath + GACUTILEXE);
			gacprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            
			//get the Config file info
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);
			
			//get list of assemblies for deleting from GAC
			char[] delimiter = new char[] {','};
			string sDeleteOldAssemblies = config.GetValue("DeleteOldAssembly","Assemblies");
			System.Array oldassemblies = sDeleteOldAssemblies.Split(delimiter);
			streamReaderConfig.Close();
			
			//do the unGac'ing
			for(int count = 0; count < oldassemblies.Length; ++count)
			{
				try
				{
					//get data ready to unGAC
					strAsmName = oldassemblies.GetValue(count).ToString();

					//unGAC assembly
					gacprocessstartinfo.Arguments = "/silent /u " + strAsmName + ",Version=" + ACTVERFORHOTFIX;
					// WaitForExit runs the removals one after another, each gacutil finishing
					// before the next starts.
					System.Diagnostics.Process.Start(gacprocessstartinfo).WaitForExit();

					swLog.WriteLine("unGACed " + strAsmName);
				}
				catch(Exception exc)
				{
					swLog.WriteLine(strAsmName + " failed unGAC.\r\n" + exc.Message);
					bFailed = true;
				}
			}
		}

		/// <summary>
		/// Adds each assembly in InstallAssembly/Assemblies to the GAC with gacutil /i, then runs
		/// the GAC batch on the install folder. The one add-in DLL named in the check below is
		/// never added here.
		/// </summary>
		private void InstallAssemblyFiles()
		{
			//local instance vars
			string strInsertedAsmPath = "";

			//used to handle the Global Assembly Cache
			//Create the GAC process info
			System.Diagnostics.ProcessStartInfo gacprocessstartinfo = new ProcessStartInfo(sInstallPath + GACUTILEXE);
			gacprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

			//get the Config file info
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);

			//get list of assemblies for inserting in GAC
			char[] delimiter = new char[] {','};
			string sInstallAssemblies = config.GetValue("InstallAssembly","Assemblies");
			System.Array installassemblies = sInstallAssemblies.Split(delimiter);
			streamReaderConfig.Close();

			//do the insert of remaining new files
			for(int count = 0; count < installassemblies.Length; ++count)
			{
				strInsertedAsmPath = installassemblies.GetValue(count).ToString();

				//only perform GAC on listed assemblies.
				if(strInsertedAsmPath.CompareTo("Act.Office.Addin.dll")==0)
					continue;

				try
				{
					// The entry is passed as given. No WorkingDirectory is set, so a relative name
					// is resolved against this process's current directory, which RunRegasm has
					// not yet changed at this point.
					gacprocessstartinfo.Arguments = "/i " + strInsertedAsmPath;
					System.Diagnostics.Process.Start(gacprocessstartinfo);
					System.Diagnostics.Process.Start(gacprocessstartinfo).WaitForExit();
					swLog.WriteLine("GACed " + strInsertedAsmPath);
				}
				catch(Exception exc)
				{
					swLog.WriteLine(strInsertedAsmPath + " failed GAC.\r\n" + exc.Message);
					bFailed = true;
				}
			}

			//run the gacutil on the act directory.
			try
			{
				System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
				myProcess.StartInfo.FileName = CurrentDir + "\\" + GACUTILITBAT;
				// The install path is passed in quotes so that a path containing spaces reaches
				// the batch as one argument.
				myProcess.StartInfo.Arguments = @"""" + sInstallPath + @"""";
				myProcess.StartInfo.WorkingDirectory = CurrentDir;
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.CreateNoWindow = true;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.Start();
				StreamReader myStream = myProcess.StandardOutput;
				String sOutput = myStream.ReadToEnd();
				swLog.WriteLine("--------------------Start - GAC-------------------------------------------------");
				swLog.WriteLine(sOutput);
				swLog.WriteLine("--------------------End - GAC-------------------------------------------------");
				myProcess.Close();
				swLog.WriteLine(GACUTILITBAT + " executed");
			}
			catch(Exception exc)
			{
				swLog.WriteLine(GACUTILITBAT + " failed: " + exc.Message);
			}
		}

		/// <summary>
		/// Registers each assembly in Regasm/Files with regasm /codebase, using its full install
		/// path. It then registers the attach-file plugin DLL found in a language subfolder. regasm
		/// is started without waiting, so registrations may still be running when Run moves on.
		/// </summary>
		private void RunRegasm()
		{
			string strArguments;
			string strRegisteredFile;
			string strActAttachRegsiteredFile;

			//Create the regasm process info
			System.Diagnostics.ProcessStartInfo regasmprocessstartinfo = new ProcessStartInfo(sInstallPath + REGASM);

			strActAttachRegsiteredFile = "";
			strRegisteredFile = "";

			//get the Config file info
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);

			//get list of assemblies to regasm
			char[] delimiter = new char[] {','};
			string sRegAsmPath = config.GetValue("Regasm","Files");
			System.Array regasmfiles = sRegAsmPath.Split(delimiter);
			streamReaderConfig.Close();

			// When the install folder does not exist, nothing is registered and nothing is logged.
			if(Directory.Exists(sInstallPath))
			{
				//detect the directories in sintallpath - retrieve the AttachToACT Dir in a certain language
				string[] directories = System.IO.Directory.GetDirectories(sInstallPath);
				// Keeps the last subfolder that contains the plugin. Exceptions from the existence
				// check are ignored.
				foreach(string sDir in directories)
				{
					try
					{
						if(System.IO.File.Exists(sDir + "\\Act.UI.InternetExplorer.Plugins.AttachFile.dll"))
							strActAttachRegsiteredFile = sDir;
					}
					catch(Exception exc)
					{
					}
				}

				// Changes the process's current directory for everything that follows. Paths built
				// from CurrentDir are unaffected, because CurrentDir was captured at startup.
				System.IO.Directory.SetCurrentDirectory(sInstallPath);
				for(int count = 0; count < regasmfiles.Length; ++count)
				{
					try
					{
						strRegisteredFile = regasmfiles.GetValue(count).ToString();

						// Example: the entry x.dll with install path C:\App\ gives /silent
						// /codebase "C:\App\x.dll". The quotes keep a path with spaces in one
						// piece.
						strArguments = " /silent /codebase " + @"""" + sInstallPath + strRegisteredFile + @"""";

						regasmprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
						regasmprocessstartinfo.Arguments = strArguments;
						System.Diagnostics.Process.Start(regasmprocessstartinfo);
						swLog.WriteLine("Regasm'd " + strRegisteredFile);
					}
					catch(Exception exc)
					{
						swLog.Write(strRegisteredFile + " failed to regasm.\r\n" + exc.Message);
					}
				}

				try
				{
					// Uses the plugin folder found above. The file name is appended to the folder
					// with a backslash, in quotes.
					strArguments = " /silent /codeBase " + @"""" + strActAttachRegsiteredFile + "\\Act.UI.InternetExplorer.Plugins.AttachFile.dll" + @"""";
										
					regasmprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
					regasmprocessstartinfo.Arguments = strArguments;
					System.Diagnostics.Process.Start(regasmprocessstartinfo);
					swLog.WriteLine("Regasm'd Act.UI.InternetExplorer.Plugins.AttachFile.dll");
				}
				catch(Exception exc)
				{
					swLog.WriteLine("Act.UI.InternetExplorer.Plugins.AttachFile.dll failed to regasm.\r\n" + exc.Message);
				}
			}
		}

		/// <summary>
		/// Writes the footer, flushes and closes swLog. Nothing may write to the log after this
		/// call.
		/// </summary>
		public void CloseLogFile()
		{
			swLog.WriteLine("");
			swLog.WriteLine("HotFix completed");
			swLog.WriteLine("*********************");
			swLog.WriteLine("");
			swLog.Flush();
			swLog.Close();
		}
 
		private void LaunchReadMe()
		{
			string readmeFile = System.IO.Directory.GetCurrentDirectory() + "\\ReadMe.txt";
			System.Diagnostics.ProcessStartInfo readme = new ProcessStartInfo(readmeFile);
			System.Diagnostics.Process.Start(readme);
		}
        
        /// <summary>
        /// Undoes CopyApplicationFiles by deleting each listed file from the install folder.
        /// File.Delete does not throw when the file is already gone, so only real errors such as
        /// denied access set bFailed.
        /// </summary>
        private void CopyApplicationFiles_Uninstall()
		{
			string tmp = String.Empty;

			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);
			string sAppFiles = config.GetValue("Application","Files");
			char[] delimiter = new char[] {','};
			System.Array files = sAppFiles.Split(delimiter);

			for(int count = 0; count < files.Length; ++count)
			{
				try
				{
					tmp = files.GetValue(count).ToString();
					File.Delete(sInstallPath + tmp);
					swLog.WriteLine("Deleted (CopyApplicationFiles_Uninstall) " + sInstallPath + tmp);
				}
				catch(Exception exc)
				{
					swLog.WriteLine(tmp + " failed to delete. (CopyApplicationFiles_Uninstall)\r\n" + exc.Message);
					bFailed = true;
				}
			}
			streamReaderConfig.Close();
		}

		/// <summary>
		/// Removes the installed assemblies, and then their publisher policy assemblies, from the
		/// GAC. The same start info is reused, with new Arguments for each launch.
		/// </summary>
		private void InstallAssemblyFiles_Undo()
		{
			string strInsertedAsmPath = "";
			string strInsertedAsmPolicyPath = "";

			//used to handle the Global Assembly Cache
			//Create the GAC process info
			System.Diagnostics.ProcessStartInfo gacprocessstartinfo = new ProcessStartInfo(sInstallPath + GACUTILEXE);
			gacprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

			//get the Config file info
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);

			//get list of config file verison for removing and assemblies for deleting in GAC
			char[] delimiter = new char[] {','};
			// Version entries are split on commas just like the assembly list; they form the
			// middle part of each policy assembly name.
			string sInstallAssemblyVersion = config.GetValue("InstallAssembly","Version");
			System.Array installassemblyversions = sInstallAssemblyVersion.Split(delimiter);

			string sInstallAssemblies = config.GetValue("InstallAssembly","Assemblies");
			System.Array installassemblies = sInstallAssemblies.Split(delimiter);
			streamReaderConfig.Close();

			for(int count = 0; count < installassemblies.Length; ++count)
			{
				try
				{
					//get data ready to unGAC
					strInsertedAsmPath = installassemblies.GetValue(count).ToString();

					//unGAC assembly
					gacprocessstartinfo.Arguments = "/silent /u " + strInsertedAsmPath + ",Version=" + ACTVERFORHOTFIX;
					// Not waited for, so these gacutil removals can run concurrently.
					System.Diagnostics.Process.Start(gacprocessstartinfo);
					swLog.WriteLine("unGACed " + strInsertedAsmPath);
				}
				catch(Exception exc)
				{
					swLog.WriteLine(strInsertedAsmPath + " failed unGAC.\r\n" + exc.Message);
					bFailed = true;
				}
			}

			// Every assembly is paired with every version entry, so n assemblies and m versions
			// start n×m gacutil processes. Example: version 1.0 and assembly Foo give /silent /u
			// policy.1.0.Foo,Version=<ACTVERFORHOTFIX>.
			for(int i = 0; i < installassemblies.Length; ++i)
			{
				strInsertedAsmPath = installassemblies.GetValue(i).ToString();
				for(int j = 0; j < installassemblyversions.Length; ++j)
				{
					strInsertedAsmPolicyPath = installassemblyversions.GetValue(j).ToString();
					try
					{
						gacprocessstartinfo.Arguments = "/silent /u policy." + strInsertedAsmPolicyPath + "." + strInsertedAsmPath + ",Version=" + ACTVERFORHOTFIX;
						System.Diagnostics.Process.Start(gacprocessstartinfo);
					}
					catch(Exception exc)
					{
						swLog.WriteLine("policy." + strInsertedAsmPolicyPath + "." + strInsertedAsmPath + " failed unGAC.\r\n" + exc.Message);
						bFailed = true;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of RunRegasm using /unregister. It performs the same plugin-folder search and the
		/// same change of current directory.
		/// </summary>
		private void RunRegasm_Undo()
		{
			string strArguments;
			string strRegisteredFile;
			string strActAttachRegsiteredFile;

			//Create the regasm process info
			System.Diagnostics.ProcessStartInfo regasmprocessstartinfo = new ProcessStartInfo(sInstallPath + REGASM);

			strActAttachRegsiteredFile = "";
			strRegisteredFile = "";

			//get the Config file info
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);

			//get list of regasm'd assemblies to unregister
			char[] delimiter = new char[] {','};
			string sRegAsmPath = config.GetValue("Regasm","Files");
			System.Array regasmfiles = sRegAsmPath.Split(delimiter);
			streamReaderConfig.Close();

			if(Directory.Exists(sInstallPath))
			{
				//detect the directories in sintallpath - retrieve the AttachToACT Dir in a certain language
				string[] directories = System.IO.Directory.GetDirectories(sInstallPath);
				foreach(string sDir in directories)
				{
					try
					{
						if(System.IO.File.Exists(sDir + "\\Act.UI.InternetExplorer.Plugins.AttachFile.dll"))
							strActAttachRegsiteredFile = sDir;
					}
					catch(Exception exc)
					{
					}
				}

				System.IO.Directory.SetCurrentDirectory(sInstallPath);
				for(int count = 0; count < regasmfiles.Length; ++count)
				{
					try
					{
						strRegisteredFile = regasmfiles.GetValue(count).ToString();

						// Example: x.dll with install path C:\App\ gives /unregister
						// "C:\App\x.dll".
						strArguments = " /unregister " + @"""" + sInstallPath + strRegisteredFile + @"""";

						regasmprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
						regasmprocessstartinfo.Arguments = strArguments;
						System.Diagnostics.Process.Start(regasmprocessstartinfo);
						swLog.WriteLine("unRegasm'd " + strRegisteredFile);
					}
					catch(Exception exc)
					{
						swLog.Write(strRegisteredFile + " failed to UNregasm. (RunRegasm_Undo)\r\n" + exc.Message);
					}
				}

				try
				{
					strArguments = " /unregister " + @"""" + strActAttachRegsiteredFile + "\\Act.UI.InternetExplorer.Plugins.AttachFile.dll" + @"""";
										
					regasmprocessstartinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
					regasmprocessstartinfo.Arguments = strArguments;
					System.Diagnostics.Process.Start(regasmprocessstartinfo);
					swLog.WriteLine("unRegasm'd Act.UI.InternetExplorer.Plugins.AttachFile.dll RunRegasm_Undo");
				}
				catch(Exception exc)
				{
					swLog.WriteLine("Act.UI.InternetExplorer.Plugins.AttachFile.dll failed to UNregasm. (RunRegasm_Undo)\r\n" + exc.Message);
				}
			}
		}

		/// <summary>
		/// Maps sInstallLocale to the same folders as CopyLocaleSpecificFiles. It deletes each
		/// listed file from that folder, or from the fallback found by the same search. The two
		/// single files replaced during install are not touched here. Unknown locales leave
		/// localPath empty, and nothing is deleted.
		/// </summary>
		private void CopyLocaleSpecificFiles_Uninstall()
		{
			string strFilename = "";
			string localPath = "";
			string sActTargetLang = "";

			switch(sInstallLocale)
			{
				case "AU":
					localPath = "en-au";
					break;
				case "CA":
					localPath = "en-ca";
					break;
				case "LA":
					localPath = "en-jm";
					break;
				case "EU":
					localPath = "en-ie";
					break;
				case "UK":
					localPath = "en-gb";
					break;
			}

			//Copy the files in LocaleSpecific
			System.IO.FileStream fileStreamConfig = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader streamReaderConfig = new System.IO.StreamReader(fileStreamConfig);
			streamReaderConfig.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			AccessINI config =  new AccessINI(streamReaderConfig);
			string sLocalFiles = config.GetValue("LocaleSpecific","Files");
			char[] delimiter = new char[] {','};
			System.Array files = sLocalFiles.Split(delimiter);
			streamReaderConfig.Close();

			//delete the rest of the files
			if(localPath != "")
			{
				//first verify the directory
				if(System.IO.Directory.Exists(sInstallPath + localPath) == false)
				{
					//find out if there's a folder we can use (KInstall only installs Englih into locale specific directories.)
					try 
					{
						// Same fallback search as the install path: the last hyphenated subfolder
						// that holds the word-processor resources DLL wins.
						string[] dirs = System.IO.Directory.GetDirectories(sInstallPath, "*-*");
						foreach(String sDir in dirs)
						{
							if(System.IO.File.Exists(sDir + "\\Act.UI.WordProcessor.resources.dll"))
							{
								sActTargetLang = sDir;
								swLog.WriteLine("Target path for locale specific files is " + sActTargetLang);
							}
						}
					}
					catch(Exception exc)
					{
						swLog.WriteLine("Couldn't verify language directory.");
					}

					swLog.WriteLine("Couldn't verify directory " + sInstallPath + localPath);
				}

				if(sActTargetLang == "")
					sActTargetLang = sInstallPath + localPath;

				for(int count = 0; count < files.Length; ++count)
				{
					try
					{
						strFilename = files.GetValue(count).ToString();
						// Deletes each name as listed, whether or not it was copied during
						// install. A missing file is not an error, but a missing folder throws
						// DirectoryNotFoundException and sets bFailed.
						File.Delete(sActTargetLang + "\\" + strFilename);
						swLog.WriteLine("Deleted (CopyLocaleSpecificFiles_Uninstall) " + sActTargetLang + "\\" + strFilename);
					}
					catch(UnauthorizedAccessException exc)
					{
						swLog.WriteLine(strFilename + "UnauthorizedAccessException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(ArgumentNullException exc)
					{
						swLog.WriteLine(strFilename + "ArgumentNullException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(PathTooLongException exc)
					{
						swLog.WriteLine(strFilename + "PathTooLongException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(DirectoryNotFoundException exc)
					{
						swLog.WriteLine(strFilename + "DirectoryNotFoundException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(FileNotFoundException exc)
					{
						swLog.WriteLine(strFilename + "FileNotFoundException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(IOException exc)
					{
						swLog.WriteLine(strFilename + "IOException.\r\n" + exc.Message);
						bFailed = true;
					}
					catch(Exception exc)
					{
						swLog.WriteLine(strFilename + "Exception.\r\n" + exc.Message);
						bFailed = true;
					}
				}
			}
		}
	}
}
