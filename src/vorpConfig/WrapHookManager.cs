/*
 * Lists and removes per-program wrap hooks by reading the [WrapHookPaths] section of
 * vorpControlPerProgram.ini and handing removal to vorpControl.exe with a "-delwrpini" command.
 * GetWrapHookInfos parses and caches only entries for which at least one listed file still exists,
 * sorted by executable name. Removal neither edits the ini here nor clears the cache, so the cache
 * must be cleared with ReleaseInstalledWrapHookInfos before a reread shows the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace vorpConfig
{
	internal class WrapHookManager
	{
		public struct WrapHookInfo
		{
			public string ExeName;
			public string FriendlyName;
			public string[] RestoreFilePaths;
		}

		/// <summary>
		/// Filled lazily, and an empty list counts as not yet loaded.
		/// </summary>
		private List<WrapHookInfo> m_installedWrapHooks = new List<WrapHookInfo>();
		private string m_iniPath;
		private string m_profileDBPath;


		public static void RemoveAllWrapHooksSilent( string mainDataDir, string profileDBPath )
		{
			WrapHookManager whManager = new WrapHookManager( mainDataDir, profileDBPath );
			whManager.RemoveAllWrapHooks( true );
		}


		public WrapHookManager( string mainDataDir, string profileDBPath )
		{
			Init( mainDataDir, profileDBPath );
		}


		public void Init( string mainDataDir, string profileDBPath )
		{
			m_iniPath = mainDataDir + "\\" + INI_FILE_NAME;
			m_profileDBPath = profileDBPath;
			ReleaseInstalledWrapHookInfos();
		}


		public void Release()
		{
			ReleaseInstalledWrapHookInfos();
		}


		public void ReleaseInstalledWrapHookInfos()
		{
			m_installedWrapHooks.Clear();
		}


		public void RemoveWrapHook( WrapHookInfo whi, bool silent )
		{
			try
			{
				// Example: ExeName "game.exe" with silent set gives: -delwrpini "game.exe" silent.
				string args = "-delwrpini \"" + whi.ExeName + "\" " + ( silent ? "silent" : "" );
				startVorpControlAndWait( args );
			}
			catch
			{
				Logger.Error( "vorpConfig: RemoveWrapHook exception." );
			}
		}


		public void RemoveAllWrapHooks( bool silent )
		{
			try
			{
				// Passes "all" where a single executable name would go.
				string args = "-delwrpini all " + ( silent ? "silent" : "" );
				startVorpControlAndWait( args );
			}
			catch
			{
				Logger.Error( "vorpConfig: RemoveAllWrapHooks exception." );
			}
		}


		public List<WrapHookInfo> GetWrapHookInfos()
		{
			if ( m_installedWrapHooks.Count == 0 )
			{
				m_installedWrapHooks = getGameNameListFromRestoreIni();
			}
			return m_installedWrapHooks;
		}


		public int GetWrapHookInfoIndex( string friendlyName )
		{
			List<WrapHookInfo> infos = GetWrapHookInfos();
			int i = -1;
			foreach ( WrapHookInfo whi in infos )
			{
				i++;
				if ( whi.FriendlyName == friendlyName )
					return i;
			}
			return -1;	// not found
		}


		/// <summary>
		/// The relative exe name is resolved against the current working directory. If the file is
		/// missing, the method logs and returns without error. The exit code is not read, and the
		/// process handle is disposed after at most 30 seconds whether or not the process has
		/// finished.
		/// </summary>
		private void startVorpControlAndWait( string arguments )
		{
			if ( !File.Exists( c_vorpControlExe ) )
			{
				Logger.Error( "vorpConfig: WrapHookManager: startVorpControlAndWait: vorpControl not found, aborting." );
				return;
			}

			Process process = new Process();
			process.StartInfo = new ProcessStartInfo();
			process.StartInfo.FileName = c_vorpControlExe;
			process.StartInfo.Arguments = arguments;
			process.Start();
			process.WaitForExit( 30000 );    // Wait but timeout after 30 seconds
			process.Dispose();
		}


		private List<WrapHookInfo> getGameNameListFromRestoreIni()
		{
			string[] lines;
			string[] words;
			List<WrapHookInfo> gameNames = new List<WrapHookInfo>();
			WrapHookInfo whi;

			if ( File.Exists( m_iniPath ) )
			{
				lines = File.ReadAllLines( m_iniPath );
				bool sectionFound = false;
				string sectionHead = "[" + INI_SECTION + "]";

				foreach ( string rawLine in lines )
				{
					try
					{
						string l = rawLine.Trim();
						// Lines are skipped until one starts with the section header, and the next
						// line starting with '[' ends the section.
						if ( !sectionFound && !l.StartsWith( sectionHead ) )
							continue;   // skip lines before the section head
						if ( !sectionFound )
						{
							sectionFound = true;
							continue;   // skip the section head
						}
						if ( l.StartsWith( "[" ) )	// assume end of section if open bracked found
							break;

						if ( l.StartsWith( ";" ) || l.StartsWith( "//" ) )
							continue;   // skip comment lines

						if ( l.Contains( "=" ) )
						{
							words = l.Split( new char[]{ '=' } );
							if ( words.Length > 1 && words[1].Trim().Length > 0 )
							{
								whi = new WrapHookInfo();
								whi.ExeName = words[0];
								whi.RestoreFilePaths = words[1].Split( new char[] { '|' } );
								// ExeName also serves as FriendlyName, since no database lookup is
								// made.
								whi.FriendlyName = words[0];

								bool foundSettingsFile = false;
								foreach ( string s in whi.RestoreFilePaths )
								{
									if ( File.Exists( s ) )                            
									{
										foundSettingsFile = true;
										break;
									}
								}
							
								// An entry whose listed files are all missing is dropped from the
								// list.
								if ( foundSettingsFile )
									gameNames.Add( whi );
							}
						}
					}
					catch
					{
						Logger.Error( "WrapHookManager: getGameNameListFromRestoreIni: Exception: " + rawLine );
						continue;
					}
				}
				
				gameNames.Sort( delegate( WrapHookInfo a, WrapHookInfo b )
				{
					return a.FriendlyName.CompareTo( b.FriendlyName );
				});
			}

			return gameNames;
		}


		private const string INI_FILE_NAME = "vorpControlPerProgram.ini";
		private const string INI_SECTION = "WrapHookPaths";
		private const string c_vorpControlExe = "vorpControl.exe";
	}
}
