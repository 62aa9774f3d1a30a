/*
 * Initializes the documentation viewer. It decides developer mode from marker files under the
 * program directory, starts logging, and resolves the documentation, data and profile database
 * paths. It then scans the command line for two maintenance switches. Each switch restores game
 * settings, the uninstall switch also removes wrap hooks, and both shut the application down.
 */
using System;
using System.IO;
using System.Windows;
using vorpConfig;
using vorpConfig.GameSettings;

namespace vorpDocViewer
{
	class DocViewerBase
	{
		static internal class Paths
		{
			public static String ProgramDir;
			public static String MainDataDir;
			public static String DocumentationDir;

			public static String ProfileDBPath;

			static public void Init()
			{
				ProgramDir = AppDomain.CurrentDomain.BaseDirectory;

				// The installed docs folder is checked first, then the source-tree location. If
				// neither holds directvr.html, DocumentationDir stays null.
				if (File.Exists(ProgramDir + "\\docs\\directvr.html"))
				{
					DocumentationDir = ProgramDir + "docs\\";
				}
				else if (File.Exists(ProgramDir + "..\\src\\Documentation\\docs\\directvr.html"))
				{
					DocumentationDir = ProgramDir + "..\\src\\Documentation\\docs\\";
				}

				// main data directory
				if (File.Exists(ProgramDir + ".localdata"))
				{
					MainDataDir = ProgramDir + "UserData\\";
				}
				else
				{
					// Without the .localdata marker, data lives under the machine-wide application
					// data folder. Both branches end the path with a separator, so
					// PROFILE_DB_FILENAME can be appended directly.
					MainDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					MainDataDir += @"\ObtaBex\vorpX\";
				}

				ProfileDBPath = MainDataDir + PROFILE_DB_FILENAME;
			}
		}

		public const String PROFILE_DB_FILENAME = "Profiles.vpd";

		static public bool IsDeveloperMode = false;

		public static void Init()
		{
			// do some initializations
			var exeDir = AppDomain.CurrentDomain.BaseDirectory;
			// All three markers must exist. Developer mode raises the logger to debug level.
			IsDeveloperMode = Directory.Exists(exeDir + "UserData")
			&& Directory.Exists(exeDir + @"UserData\Devices")
			&& File.Exists(exeDir + @"UserData\vorpX.ini");

			Logger.Init("vorpDocViewer", IsDeveloperMode);
			Paths.Init();

			// init the commandline arguments
			string[] cmdLineArgs = System.Environment.GetCommandLineArgs();

			if (cmdLineArgs.Length > 0)
			{
				foreach (string str in cmdLineArgs)
				{
					// break only leaves the switch, so the loop continues after Shutdown and both
					// switches run if both are given. Each step has its own try, so one failure
					// does not skip the next.
					switch (str)
					{
						case "-restoreAllGameSettingsSilent":
							try
							{
								GameSettingsBackupManager.RestoreAllSettingsSilent(Paths.MainDataDir, Paths.ProfileDBPath);
							}
							catch { }

							// close viewer
							System.Windows.Application.Current.Shutdown();

							break;

						case "-uninstallCleanup":
							try
							{
								GameSettingsBackupManager.RestoreAllSettingsSilent(Paths.MainDataDir, Paths.ProfileDBPath);
							}
							catch { }

							try
							{
								WrapHookManager.RemoveAllWrapHooksSilent(DocViewerBase.Paths.MainDataDir, DocViewerBase.Paths.ProfileDBPath);
							}
							catch { }

							// close viewer
							System.Windows.Application.Current.Shutdown();
							break;
					}
				}
			}
		}
	}
}
