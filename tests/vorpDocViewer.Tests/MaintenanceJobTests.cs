/*
 * Tests two maintenance jobs, silent restore of game settings backups and silent removal of wrap
 * hooks, plus the naming and sorting of restore entries. Each test gets a fresh temporary folder
 * from the constructor, which also derives the data folder, the backup ini and the profile
 * database paths, and Dispose deletes that folder. The jobs write some output, registry.reg and
 * vorpControl.log, to the working folder and not to the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using vorpConfig;
using vorpConfig.GameSettings;
using Xunit;

namespace vorpDocViewer.Tests
{
	/// <summary>
	/// The jobs behind -restoreAllGameSettingsSilent and -uninstallCleanup, run against the
	/// stand-ins of stubs/ in the output folder, which is the test host's working folder. The
	/// tests of one class never run in parallel, so one of them may change the working folder.
	/// </summary>
	public class MaintenanceJobTests : IDisposable
	{
		private const string GUID_A = "11111111-2222-3333-4444-555555555555";
		private const string GUID_B = "aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee";
		private const string GUID_C = "99999999-8888-7777-6666-555555555555";

		private string m_dir;
		private string m_dataDir;
		private string m_iniPath;
		private string m_dbPath;

		public MaintenanceJobTests()
		{
			// The paths are built as the code builds them; on Linux the backslashes stay in the
			// file names, so every file lands in m_dir.
			m_dir = Directory.CreateTempSubdirectory().FullName;
			m_dataDir = Path.Combine(m_dir, "data");
			m_iniPath = m_dataDir + "\\Backup\\settingsbackups.ini";
			m_dbPath = m_dataDir + "\\Profiles.vpd";
		}

		public void Dispose()
		{
			Directory.Delete(m_dir, true);
		}

		[Fact]
		public void RestoreAllSettingsSilent_RestoresBackupsAndKeepsOnlyFailedPaths()
		{
			string live = Path.Combine(m_dir, "game.cfg");
			File.WriteAllText(live, "changed");
			File.WriteAllText(live + ".vorpxbak", "original");
			string regFile = Path.Combine(m_dir, "game.reg");
			string regText = "Windows Registry Editor Version 5.00\r\n[HKEY_CURRENT_USER\\Software\\" + Guid.NewGuid() + "]";
			File.WriteAllText(regFile, regText);
			string removedBackup = Path.Combine(m_dir, "removed.cfg.vorpxbak");
			string backupWithoutLive = Path.Combine(m_dir, "other.cfg.vorpxbak");
			File.WriteAllText(backupWithoutLive, "kept");
			string otherExtension = Path.Combine(m_dir, "other.cfg.bak");
			string malformedReg = Path.Combine(m_dir, "malformed.reg");
			File.WriteAllText(malformedReg, "[HKEY_CURRENT_USER\\Software\\NoHeader]");
			// Each ini value lists paths joined by '|'. GUID_A has a restorable backup, a registry
			// file and a backup that was never created; GUID_B has a backup without a live file, a
			// path with another extension and a registry file without a header.
			File.WriteAllLines(m_iniPath, new[] { "; game settings backups", "[Backups]",
				GUID_A + "=" + live + ".vorpxbak|" + regFile + "|" + removedBackup,
				GUID_B + "=" + backupWithoutLive + "|" + otherExtension + "|" + malformedReg });

			GameSettingsBackupManager.RestoreAllSettingsSilent(m_dataDir, m_dbPath);

			// The backup text replaces the live file, and neither the backup nor a temporary copy
			// is left behind.
			Assert.Equal("original", File.ReadAllText(live));
			Assert.False(File.Exists(live + ".vorpxbak"));
			Assert.False(File.Exists(live + ".vorpxtmp"));
			Assert.False(File.Exists(regFile));
			// The imported registry file is deleted, and its text is found in registry.reg in the
			// working folder.
			Assert.Contains(regText, File.ReadAllText("registry.reg"));
			IniHandler ini = new IniHandler(m_iniPath);
			// An empty value rather than "missing" shows that the key stays and every path of
			// GUID_A counts as done, including the missing backup.
			Assert.Equal("", ini.ReadString("Backups", GUID_A, "missing"));
			// All three of GUID_B's paths count as failed, so its value is unchanged and its files
			// stay.
			Assert.Equal(backupWithoutLive + "|" + otherExtension + "|" + malformedReg, ini.ReadString("Backups", GUID_B, "missing"));
			Assert.True(File.Exists(backupWithoutLive));
			Assert.True(File.Exists(malformedReg));
		}

		[Fact]
		public void GetRestoreInfos_NamesGamesFromProfileDatabaseAndSortsByName()
		{
			File.WriteAllLines(m_dbPath, new[] { GUID_A + "=Zeta", GUID_B + "=Alpha" });
			File.WriteAllLines(m_iniPath, new[] { "[Backups]", GUID_A + "=a.cfg.vorpxbak", GUID_B + "=b.reg", GUID_C + "=Mid.reg" });
			GameSettingsBackupManager manager = new GameSettingsBackupManager(m_dataDir, m_dbPath);

			// GUID_C has no database entry, so the file name "Mid.reg" serves as its name and is
			// sorted with the others.
			Assert.Equal(new[] { "Alpha", "Mid.reg", "Zeta" }, manager.GetRestoreInfos().Select(info => info.FriendlyName));
			Assert.Equal(2, manager.GetRestoreInfoIndex("Zeta"));
			Assert.Equal(-1, manager.GetRestoreInfoIndex("Unknown"));
		}

		[Fact]
		public void RemoveAllWrapHooksSilent_RunsVorpControlOnlyFromTheWorkingFolder()
		{
			// Deleting the log first lets the check below see only this call's line.
			File.Delete("vorpControl.log");
			WrapHookManager.RemoveAllWrapHooksSilent(m_dataDir, m_dbPath);
			Assert.Equal(new[] { "-delwrpini all silent" }, File.ReadAllLines("vorpControl.log"));

			string outputDir = Directory.GetCurrentDirectory();
			// m_dir holds no vorpControl, so this call writes no log there, and the log in the
			// output folder keeps its single line.
			Directory.SetCurrentDirectory(m_dir);
			try
			{
				WrapHookManager.RemoveAllWrapHooksSilent(m_dataDir, m_dbPath);
			}
			finally
			{
				Directory.SetCurrentDirectory(outputDir);
			}
			Assert.False(File.Exists(Path.Combine(m_dir, "vorpControl.log")));
			Assert.Single(File.ReadAllLines("vorpControl.log"));
		}
	}
}
