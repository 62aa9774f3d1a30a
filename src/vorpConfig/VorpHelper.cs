/*
 * Exposes the calls of VorpHelperUnmanaged to managed code, with one static wrapper per call
 * taking the same parameters. Each wrapper forwards its arguments unchanged inside a try block. If
 * the call throws, the wrapper logs an error through Logger and returns false, 0 or nothing.
 * Callers therefore see a caught exception the same way as a call that simply returned false or 0.
 * Text results come back through caller-owned StringBuilder buffers, and the caller passes their
 * size alongside as a maximum length. Some calls also report through ref parameters.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace vorpConfig
{
	class VorpHelper
	{
		/// <summary>
		/// The caller sizes dstVersion and passes that size as maxStrLen. If the call throws, false
		/// is returned and the buffer is not cleared here.
		/// </summary>
		static public bool GetMaxProfileVersion(StringBuilder dstVersion, int maxStrLen)
		{
			try
			{
				return VorpHelperUnmanaged.GetMaxProfileVersion(dstVersion, maxStrLen);
			}
			catch
			{
				Logger.Error("VorpHelper: Getting max profile version failed.");
			}

			return false;
		}

		/// <summary>
		/// Nine StringBuilder outputs share the single maxStrLen limit, so each must have at least
		/// that capacity. dstFlags is passed by ref so the callee can write it back.
		/// </summary>
		static public bool GetProfileDataFromProfileFile(string profileFilePath, uint maxStrLen,
			StringBuilder dstGUID, StringBuilder dstName, StringBuilder dstVersion, StringBuilder dstExeNames,
			StringBuilder dstAuthor, StringBuilder dstComment, ref uint dstFlags,
			StringBuilder dstCreateTime, StringBuilder dstLastModTimeSystem, StringBuilder dstLastModTimeUser, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.GetProfileDataFromProfileFile(profileFilePath, maxStrLen,
				dstGUID, dstName, dstVersion, dstExeNames,
				dstAuthor, dstComment, ref dstFlags,
				dstCreateTime, dstLastModTimeSystem, dstLastModTimeUser, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Getting profile data from profile file failed.");
			}

			return false;
		}

		/// <summary>
		/// Passes only a version buffer, limited by maxStrLen, along with the file path.
		/// </summary>
		static public bool GetProfileVersionFromProfileFile(string profileFilePath, uint maxStrLen, StringBuilder dstVersion)
		{
			try
			{
				return VorpHelperUnmanaged.GetProfileVersionFromProfileFile(profileFilePath, maxStrLen, dstVersion);
			}
			catch
			{
				Logger.Error("VorpHelper: Getting profile version from profile file failed.");
			}

			return false;
		}

		/// <summary>
		/// Takes the same outputs as GetProfileDataFromProfileFile except the GUID, which is passed
		/// in as profileGUID instead of being filled.
		/// </summary>
		static public bool GetProfileDataFromDB(string dbPath, string profileGUID, uint maxStrLen,
		StringBuilder dstName, StringBuilder dstVersion, StringBuilder dstExeNames,
		StringBuilder dstAuthor, StringBuilder dstComment, ref uint dstFlags,
		StringBuilder dstCreateTime, StringBuilder dstLastModTimeSystem, StringBuilder dstLastModTimeUser, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.GetProfileDataFromDB(dbPath, profileGUID, maxStrLen,
				dstName, dstVersion, dstExeNames,
				dstAuthor, dstComment, ref dstFlags,
				dstCreateTime, dstLastModTimeSystem, dstLastModTimeUser, showMessages);

			}
			catch
			{
				Logger.Error("Getting profile data from database failed.");
			}

			return false;
		}

		/// <summary>
		/// Has two outputs: dbVersionOut, limited by maxStrLen, and buildNumberOut through ref.
		/// Neither is reset here when the call throws.
		/// </summary>
		static public bool GetDataBaseVersionInfo(string dbPath, uint maxStrLen, StringBuilder dbVersionOut, ref int buildNumberOut, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.GetDataBaseVersionInfo(dbPath, maxStrLen, dbVersionOut, ref buildNumberOut, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Getting profile database version info failed.");
			}

			return false;
		}

		/// <summary>
		/// Unlike most wrappers here, the output buffer comes first and its size is an int.
		/// </summary>
		static public bool GetScanCacheFilename(StringBuilder scanCacheFileName, int maxStrLen, string profileGUID)
		{
			try
			{
				return VorpHelperUnmanaged.GetScanCacheFilename(scanCacheFileName, maxStrLen, profileGUID);
			}
			catch
			{
				Logger.Error("Getting profile data from database failed.");
			}

			return false;
		}

		/// <summary>
		/// Every argument is forwarded as is; the result is only the boolean, with false also
		/// covering a caught exception.
		/// </summary>
		static public bool ExportProfileFromDB(string filePath, string dbPath, string profileGUID,
		bool userSettingsOnly, bool keepOfficialFlag, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.ExportProfileFromDB(filePath, dbPath, profileGUID,
				userSettingsOnly, keepOfficialFlag, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Profile export failed.");
			}

			return false;
		}

		/// <summary>
		/// newProfileID is an output buffer that the caller allocates before the call.
		/// </summary>
		static public bool ImportProfileToDB(StringBuilder newProfileID, string filePath, string dbPath, bool userSettingsOnly, bool overwriteExisting, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.ImportProfileToDB(newProfileID, filePath, dbPath, userSettingsOnly, overwriteExisting, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Profile import failed.");
			}

			return false;
		}

		/// <summary>
		/// The text fields and keepGameSpecificFlags are forwarded unchanged; newProfileID receives
		/// output as in ImportProfileToDB.
		/// </summary>
		static public bool CopyProfileDB(StringBuilder newProfileID, string dbPath, string origProfileGUID,
		string newName, string author, string comment, string exeNames, bool keepOfficialFlag, uint keepGameSpecificFlags, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.CopyProfileDB(newProfileID, dbPath, origProfileGUID,
				newName, author, comment, exeNames, keepOfficialFlag, keepGameSpecificFlags, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Create new profile failed.");
			}

			return false;
		}

		static public bool UpdateIdTableDB(string dbPath, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.UpdateIdTableDB(dbPath, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Updating the ID table failed.");
			}

			return false;
		}

		/// <summary>
		/// outValue is written with maxStrLen as its size. inifile, section and key are forwarded
		/// unchanged.
		/// </summary>
		static public bool GetIniSettingDB(StringBuilder outValue, int maxStrLen, string dbPath, [MarshalAs(UnmanagedType.LPStr)]string profileGUID, uint inifile, string section, string key, string defaultValue, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.GetIniSettingDB(outValue, maxStrLen, dbPath, profileGUID, inifile, section, key, defaultValue, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: GetIniSettingDB failed.");
			}

			return false;
		}

		static public bool SetIniSettingDB(string dbPath, string profileGUID, uint inifile, string section, string key, string value, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.SetIniSettingDB(dbPath, profileGUID, inifile, section, key, value, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: SetIniSettingDB failed.");
			}

			return false;
		}

		/// <summary>
		/// Both restore wrappers return false either on a caught exception or when the call itself
		/// returns false.
		/// </summary>
		static public bool RestoreProfileDefaultDB(string dbPath, string profileGUID, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.RestoreProfileDefaultDB(dbPath, profileGUID, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Restoring profile to default failed.");
			}

			return false;
		}

		static public bool RestoreAllProfilesDefaultDB(string dbPath, bool showMessages)
		{
			try
			{
				return VorpHelperUnmanaged.RestoreAllProfilesDefaultDB(dbPath, showMessages);
			}
			catch
			{
				Logger.Error("VorpHelper: Restoring all profiles to default failed.");
			}

			return false;
		}

		static public bool WriteProfileDBUpdateTime()
		{
			try
			{
				return VorpHelperUnmanaged.WriteProfileDBUpdateTime();
			}
			catch
			{
				Logger.Error("VorpHelper: Writing profile update time failed.");
			}

			return false;
		}

		/// <summary>
		/// Returns 0 on a caught exception, which a caller cannot tell apart from a zero returned
		/// by the call.
		/// </summary>
		static public long GetProfileDBUpdateTime()
		{
			try
			{
				return VorpHelperUnmanaged.GetProfileDBUpdateTime();
			}
			catch
			{
				Logger.Error("VorpHelper: Getting profile update time failed.");
			}

			return 0;
		}

		/// <summary>
		/// Has no return value, so a failure shows only in the log. dest is not cleared here.
		/// </summary>
		static public void GetMonitorNames(StringBuilder dest, int destSize)
		{
			try
			{
				VorpHelperUnmanaged.GetMonitorNames(dest, destSize);
			}
			catch
			{
				Logger.Error("VorpHelper: Getting monitor names failed.");
			}
		}

		/// <summary>
		/// Returns 0 on failure, the same value as an ordinary zero result.
		/// </summary>
		static public uint GetAuthoringHash()
		{
			try
			{
				return VorpHelperUnmanaged.GetAuthoringHash();
			}
			catch
			{
				Logger.Error("VorpHelper: Getting the authoring hash failed.");
			}

			return 0;
		}

		/// <summary>
		/// Both output buffers share the single maxOutLength limit.
		/// </summary>
		static public bool GetAudioPlaybackDevicesInfo(StringBuilder dstFriendlyNames, StringBuilder dstDeviceIds, uint maxOutLength, char delim)
		{
			try
			{
				return VorpHelperUnmanaged.GetAudioPlaybackDevicesInfo(dstFriendlyNames, dstDeviceIds, maxOutLength, delim);
			}
			catch
			{
				Logger.Error("VorpHelper: Getting audio devices failed.");
			}

			return false;
		}

		static public bool SetDefaultAudioPlaybackDevice(string deviceId)
		{
			try
			{
				return VorpHelperUnmanaged.SetDefaultAudioPlaybackDevice(deviceId);
			}
			catch
			{
				Logger.Error("VorpHelper: Setting default audio device failed.");
			}

			return false;
		}

		static public bool UpdateConfigDataIfOldExists(string dataFileDir)
		{
			try
			{
				return VorpHelperUnmanaged.UpdateConfigDataIfOldExists(dataFileDir);
			}
			catch
			{
				Logger.Error("VorpHelper: Updating config data failed.");
			}

			return false;
		}

		/// <summary>
		/// 0 returned on failure is also an ordinary 32-bit result, so it cannot signal an error by
		/// itself. sizeBytes is passed separately from pData and need not equal pData.Length.
		/// </summary>
		static public uint HashXXH32(byte[] pData, nuint sizeBytes, uint seed)
		{
			try
			{
				return VorpHelperUnmanaged.HashXXH32(pData, sizeBytes, seed);
			}
			catch
			{
				Logger.Error("VorpHelper: HashXXH32 failed.");
			}

			return 0;
		}

		/// <summary>
		/// outHash is sized by len, and the input byte count travels separately as sizeBytes.
		/// </summary>
		static public bool HashSHA256(StringBuilder outHash, int len, byte[] pData, nuint sizeBytes)
		{
			try
			{
				return VorpHelperUnmanaged.HashSHA256(outHash, len, pData, sizeBytes);
			}
			catch
			{
				Logger.Error("VorpHelper: HashSHA256 failed.");
			}

			return false;
		}
	}
}
