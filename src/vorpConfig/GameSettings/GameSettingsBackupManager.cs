/*
 * Restores game settings from backups listed in a restore ini, where each key is a profile GUID
 * and each value is a '|'-separated list of backup files. GetRestoreInfos parses that ini once
 * into a cached list, names each entry from the profile database and sorts the list by name.
 * RestoreAllSettings then runs RestoreSetting on each entry. A ".vorpxbak" backup is swapped back
 * over its live file through a temporary file, and a ".reg" file is imported with reg.exe. Fully
 * restored entries are blanked in the ini, and partly failed entries are rewritten to list only
 * the paths still pending.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace vorpConfig.GameSettings
{
	class GameSettingsBackupManager
	{
		/// <summary>
		/// One parsed ini entry, with the raw '|'-split path pieces of its value in
		/// RestoreFilePaths.
		/// </summary>
		public struct GameRestoreInfo
		{
			public string GuidString;
			public string FriendlyName;
			public string[] RestoreFilePaths;
		}

		/// <summary>
		/// Filled lazily by GetRestoreInfos, and an empty list counts as not yet loaded, so a
		/// missing or empty ini is read again on every call.
		/// </summary>
		private List<GameRestoreInfo> m_restoreInfos = new List<GameRestoreInfo>();
		private string m_iniPath;
		private string m_profileDBPath;


		/// <summary>
		/// Builds a short-lived manager and restores every listed entry in one call.
		/// </summary>
		public static void RestoreAllSettingsSilent( string mainDataDir, string profileDBPath )
		{
			GameSettingsBackupManager backupManager = new GameSettingsBackupManager( mainDataDir, profileDBPath );
			backupManager.RestoreAllSettings( true );
		}


		public GameSettingsBackupManager( string mainDataDir, string profileDBPath )
		{
			Init( mainDataDir, profileDBPath );
		}


        /// <summary>
        /// The finalizer only clears the managed cache list, since no file or process handle is
        /// kept between calls.
        /// </summary>
        ~GameSettingsBackupManager()
        {
            Release();
        }


        public void Init( string mainDataDir, string profileDBPath )
		{
			// For example, mainDataDir "D:\data" gives "D:\data\Backup\settingsbackups.ini".
			// Clearing the cache here means that calling Init again with another directory reloads
			// from the new ini on the next access.
			m_iniPath = mainDataDir + "\\" + INI_FILE_NAME;
			m_profileDBPath = profileDBPath;
			ReleaseRestoreInfos();
		}


		public void Release()
		{
			ReleaseRestoreInfos();
		}


        public void ReleaseRestoreInfos()
		{
			m_restoreInfos.Clear();
		}


		public List<GameRestoreInfo> GetRestoreInfos()
		{
			if ( m_restoreInfos.Count == 0 )
			{
				m_restoreInfos = getGameNameListFromRestoreIni();
			}
			return m_restoreInfos;
		}


		/// <summary>
		/// Returns the position within the sorted list from GetRestoreInfos, or -1. The match is
		/// exact and case-sensitive, and with duplicate friendly names the first one wins.
		/// </summary>
		public int GetRestoreInfoIndex( string friendlyName )
		{
			List<GameRestoreInfo> infos = GetRestoreInfos();
			int i = -1;
			foreach ( GameRestoreInfo gri in infos )
			{
				i++;
				if ( gri.FriendlyName == friendlyName )
					return i;
			}
			return -1;	// not found
		}


		/// <summary>
		/// Each entry has its own try, so one failing game does not stop the rest. The cached list
		/// is not refreshed after the ini writes; call ReleaseRestoreInfos first to read the new
		/// ini state.
		/// </summary>
		public void RestoreAllSettings( bool silent )
		{
			List<GameRestoreInfo> restoreInfos = GetRestoreInfos();

			foreach ( GameRestoreInfo gri in restoreInfos )
			{
				try
				{
					List<string> errorFiles = new List<string>();
					// Success blanks the ini value, which the parser then skips. Failure rewrites
					// the value with only the failed paths, so the next run retries just those.
					if ( RestoreSetting( gri, errorFiles ) )
						RemoveGameFromRestoreIni( gri.GuidString );
					else
						UpdateGameInRestoreIni( gri.GuidString, errorFiles.ToArray() );
				}
				catch
				{
					Logger.Error( "GameSettingsBackupManager: RestoreAllSettings exception: " + gri.FriendlyName );
				}
			}
		}


        /// <summary>
        /// Tries every path even after a failure and gathers the failed ones in errorFiles, which
        /// is cleared first. It returns true only when none failed. A path ending in neither
        /// ".vorpxbak" nor ".reg" is never marked successful, so it always lands in errorFiles.
        /// </summary>
        public bool RestoreSetting( GameRestoreInfo gri, List<string> errorFiles )
        {
            errorFiles.Clear();

            foreach ( string path in gri.RestoreFilePaths )
            {
                try
                {
                    bool restoreSuccessful = false;

					// The suffix check is case-insensitive because the path is lowercased and the
					// constant is already lowercase.
					if ( path.ToLowerInvariant().EndsWith( BACKUP_SUFFIX ) )
					{
						if ( File.Exists( path ) )
						{
							// Example: "C:\g\cfg.ini.vorpxbak" gives realDest "C:\g\cfg.ini" and
							// realDestTmp "C:\g\cfg.ini.vorpxtmp".
							string realDest = path.Substring( 0, path.Length - BACKUP_SUFFIX.Length );
							string realDestTmp = realDest + ".vorpxtmp";
							try
							{
								// A leftover temp file from an earlier run is removed first,
								// because File.Move throws when its target already exists.
								if ( File.Exists( realDestTmp ) )
								{
									// Attributes are reset to Normal before deleting, so read-only
									// files can be removed.
									if ( File.GetAttributes( realDestTmp ) != FileAttributes.Normal )
										File.SetAttributes( realDestTmp, FileAttributes.Normal );
									File.Delete( realDestTmp );
								}
								// The live file is moved aside rather than overwritten, so it can
								// be moved back if the backup cannot take its place. When no live
								// file exists, nothing is moved and the path counts as failed.
								if ( File.Exists( realDest ) )
								{
									File.Move( realDest, realDestTmp );
									if ( !File.Exists( realDest ) )
									{
										File.Move( path, realDest );
										if ( File.Exists( realDest ) )
										{
											restoreSuccessful = true;
										}
										else if ( !File.Exists( realDest ) && File.Exists( realDestTmp ) ) 
										{
											File.Move( realDestTmp, realDest );
										}
									}
								}
								// On success the old live file is discarded here. After a rollback
								// the temp file no longer exists, so this step does nothing.
								if ( File.Exists( realDestTmp ) )
								{
									if ( File.GetAttributes( realDestTmp ) != FileAttributes.Normal )
										File.SetAttributes( realDestTmp, FileAttributes.Normal );
									File.Delete( realDestTmp );
								}
							}
							catch ( Exception ex )
							{
								Logger.Error( "GameSettingsBackupManager: RestoreSetting exception: " + ex.Message );
								// If the backup could not take its place, the live file is put back.
								if ( !File.Exists( realDest ) && File.Exists( realDestTmp ) )
									File.Move( realDestTmp, realDest );
							}
						}
						else
						{
							// if backup doesn't exist we assume it was removed manually, so no need for further processing.
							Logger.Warn( "GameSettingsBackupManager: RestoreSetting: backup not found, treat as success: " + path );
							restoreSuccessful = true;
						}
					}
					else if ( path.ToLowerInvariant().EndsWith( ".reg" ) )
					{
						if ( File.Exists( path ) )
						{
							Process process = new Process();
							try
							{
								process.StartInfo.FileName = "reg.exe";
								process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
								process.StartInfo.CreateNoWindow = true;
								process.StartInfo.UseShellExecute = false;
								// Quotes are stripped from the path before it is wrapped in
								// quotes, so reg.exe sees it as one argument even with spaces.
								process.StartInfo.Arguments = "import \"" + path.Replace( "\"", "" ) + "\"";
								process.Start();
								// Only an exit with code 0 within the wait deletes the .reg file and
								// counts as success; on timeout or failure the file stays and the
								// path remains listed.
								if ( process.WaitForExit( 1000000 /* 1000 sec */ ) && process.ExitCode == 0 )    // wait until regedit has finished
								{
									if ( File.GetAttributes( path ) != FileAttributes.Normal )
										File.SetAttributes( path, FileAttributes.Normal );
									File.Delete( path );
									restoreSuccessful = true;
								}
								process.Dispose();
							}
							catch ( Exception )
							{
								process.Dispose();
								// no further processing
							}
						}
						else
						{
							// if backup doesn't exist we assume it was removed manually, so no need for further processing.
							Logger.Warn( "GameSettingsBackupManager: RestoreSetting: backup not found, treat as success: " + path );
							restoreSuccessful = true;
						}
					}

					if ( restoreSuccessful )
					{
						Logger.Debug( "GameSettingsBackupManager: restoreSetting success: " + path );
					}
					else
					{
						errorFiles.Add( path );
						Logger.Warn( "GameSettingsBackupManager: restoreSetting fail: " + path );
					}
				}
				catch
				{
					errorFiles.Add( path );
					Logger.Warn( "GameSettingsBackupManager: restoreSetting exception: " + path );
				}
            }

            return ( errorFiles.Count == 0 );
        }


		/// <summary>
		/// Checks only the 36-character length and the dash positions of the 8-4-4-4-12 layout. The
		/// other characters are not checked to be hex digits.
		/// </summary>
		private bool isGuid( string test )
		{
			if ( test.Length != 36 )
				return false;
			else if ( test[8] != '-' || test[13] != '-' || test[18] != '-' || test[23] != '-' )
				return false;
			return true;
		}


		/// <summary>
		/// Reads every key=value line in the file without regard to section headers. It skips lines
		/// starting with ";" or "//", keys that fail isGuid, and blank values, which includes
		/// entries cleared by RemoveGameFromRestoreIni. A line that throws is logged and skipped.
		/// </summary>
		private List<GameRestoreInfo> getGameNameListFromRestoreIni()
        {
			List<GameRestoreInfo> gameNames = new List<GameRestoreInfo>();
			
			if ( File.Exists( m_iniPath ) )
			{
				string[] lines = File.ReadAllLines( m_iniPath );

				foreach ( string rawLine in lines )
				{
					try
					{
                        string l = rawLine.Trim();
						if ( l.StartsWith( ";" ) || l.StartsWith( "//" ) )
							continue;   // skip comment lines

						if ( l.Contains( "=" ) )
						{
							string[] words = l.Split( new char[] { '=' } );
							if ( words.Length > 1 && isGuid( words[0] ) && words[1].Trim().Length > 0 )
							{
								GameRestoreInfo gri = new GameRestoreInfo();
								gri.GuidString = words[0];
								// Example: a value "a.ini.vorpxbak|b.reg" yields two restore
								// paths.
								gri.RestoreFilePaths = words[1].Split( new char[] { '|' } );

								// Get friendly name from profile DB
								StringBuilder sb = new StringBuilder( 512 );
								uint profFlags = 0;
								// The 512-character StringBuilder capacity matches the maxStrLen
								// passed, and only the name output is requested, with null for the
								// other outputs.
								if ( VorpHelper.GetProfileDataFromDB( m_profileDBPath, gri.GuidString, 512, sb, null, null, null, null, ref profFlags, null, null, null, false ) )
									gri.FriendlyName = sb.ToString();
								
								if ( string.IsNullOrEmpty( gri.FriendlyName ) || gri.FriendlyName.Trim().Length == 0 ) 
								{
									Logger.Warn( "GameSettingsBackupManager: getGameNameListFromRestoreIni: no friendly name (" + words[0] + ")" );
									// Falls back to the raw path list as the display name, so the
									// entry still has a name to sort and show.
									gri.FriendlyName = words[1];	// (couldn't find name in DB)
								}

								gameNames.Add( gri );
							}
						}
					}
					catch ( Exception )
					{
						Logger.Error( "GameSettingsBackupManager: getGameNameListFromRestoreIni: Exception: " + rawLine );
						continue;
					}
				}

				// Uses a culture-sensitive string comparison. FriendlyName is never null here
				// because of the fallback above.
				gameNames.Sort( delegate( GameRestoreInfo a, GameRestoreInfo b )
				{
					return a.FriendlyName.CompareTo( b.FriendlyName );
				});
			}
			
			return gameNames;
        }


        /// <summary>
        /// Joins the paths with '|' into the same format the parser splits. An empty array blanks
        /// the entry instead.
        /// </summary>
        public void UpdateGameInRestoreIni( string guid, string[] restoreFiles )
        {
            if ( restoreFiles.Length > 0 )
            {
                string restoreFilesString = "";
                foreach ( string s in restoreFiles )
                {
                    if ( restoreFilesString.Length > 0 )
                        restoreFilesString += "|";
                    restoreFilesString += s;
                }

                IniHandler iniHandler = new IniHandler( m_iniPath );

                iniHandler.WriteString( INI_SECTION, guid, restoreFilesString );
            }
            else
                RemoveGameFromRestoreIni( guid );
        }


        /// <summary>
        /// Writes an empty value under the Backups section rather than deleting the key, and the
        /// parser treats a blank value as no entry.
        /// </summary>
        public void RemoveGameFromRestoreIni( string guid )
        {
            IniHandler iniHandler = new IniHandler( m_iniPath );

            iniHandler.WriteString( INI_SECTION, guid, "" );
        }


		/// <summary>
		/// Compared against lowercased paths, so it must stay lowercase.
		/// </summary>
		private const string BACKUP_SUFFIX = ".vorpxbak";
		/// <summary>
		/// Relative to mainDataDir and joined to it with a backslash in Init.
		/// </summary>
		private const string INI_FILE_NAME = "Backup\\settingsbackups.ini";
		private const string INI_SECTION = "Backups";
	}
}
