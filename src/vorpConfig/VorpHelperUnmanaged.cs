/*
 * Declares native entry points of vorpHelper.dll as P/Invoke methods, with no managed logic of
 * their own. Each uses the cdecl calling convention and CharSet.Unicode, so plain string and
 * StringBuilder parameters travel as UTF-16 wide strings. Parameters marked UnmanagedType.LPStr
 * are converted to single-byte ANSI strings instead, and most GUID and version values go that way.
 * Text outputs come back through StringBuilder buffers that the caller creates, with a size passed
 * alongside, and most functions report success through a bool return.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace vorpConfig
{
	class VorpHelperUnmanaged
	{
		/// <summary>
		/// The marshaler sizes the native buffer from the StringBuilder's capacity and copies the
		/// text back after the call, so maxStrLen should not exceed that capacity. The bool return
		/// is marshaled as a 4-byte Win32 BOOL by default.
		/// </summary>
		[DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetMaxProfileVersion(StringBuilder dstVersion,
                                                       int maxStrLen);

        /// <summary>
        /// Fills many outputs in one call, and the GUID and version buffers are ANSI while the
        /// others are wide, so one call mixes both encodings. dstFlags is passed by reference, so
        /// the native side receives a pointer to the uint and its write is visible to the caller.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetProfileDataFromProfileFile(string profileFilePath,
                                                                uint maxStrLen,
                                                                [MarshalAs( UnmanagedType.LPStr )]StringBuilder dstProfileGUID,
                                                                StringBuilder dstName,
                                                                [MarshalAs( UnmanagedType.LPStr )]StringBuilder dstVersion,
                                                                StringBuilder dstExeNames,
                                                                StringBuilder dstAuthor,
                                                                StringBuilder dstComment,
                                                                ref uint dstFlags,
                                                                StringBuilder dstCreateTime,
                                                                StringBuilder dstLastModTimeSystem,
                                                                StringBuilder dstLastModTimeUser,
                                                                bool showMessages);

        /// <summary>
        /// Reads only the version, into an ANSI buffer, as a lighter form of the full profile file
        /// query.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetProfileVersionFromProfileFile(string profileFilePath,
                                                                   uint maxStrLen,
                                                                   [MarshalAs( UnmanagedType.LPStr )]StringBuilder dstVersion);

        /// <summary>
        /// Has the same outputs as the profile file query but is keyed by an ANSI profile GUID and
        /// a wide database path. A null StringBuilder reference is marshaled as a null pointer.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetProfileDataFromDB(string dbPath,
                                                       [MarshalAs( UnmanagedType.LPStr )]string profileGUID,
                                                       uint maxStrLen,
                                                       StringBuilder dstName,
                                                       [MarshalAs( UnmanagedType.LPStr )]StringBuilder dstVersion,
                                                       StringBuilder dstExeNames,
                                                       StringBuilder dstAuthor,
                                                       StringBuilder dstComment,
                                                       ref uint dstFlags,
                                                       StringBuilder dstCreateTime,
                                                       StringBuilder dstLastModTimeSystem,
                                                       StringBuilder dstLastModTimeUser,
                                                       bool showMessages);

        /// <summary>
        /// The build number comes back through a ref int and the version string through an ANSI
        /// buffer of maxStrLen.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetDataBaseVersionInfo(string dbPath,
                                                         uint maxStrLen,
                                                         [MarshalAs( UnmanagedType.LPStr )]StringBuilder dbVersionOut,
                                                         ref int buildNumberOut,
                                                         bool showMessages);

        /// <summary>
        /// The buffer size is an int here and a uint in other declarations, and both are 32 bits
        /// wide on the native side.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetScanCacheFilename(StringBuilder scanCacheFileName,
                                                       int maxStrLen,
                                                       [MarshalAs( UnmanagedType.LPStr )]string profileGUID);

        /// <summary>
        /// The three flags are marshaled as 4-byte BOOL values under the default bool marshaling,
        /// not as 1-byte values.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool ExportProfileFromDB(string filePath,
                                                      string dbPath,
                                                      [MarshalAs( UnmanagedType.LPStr )]string profileGUID,
                                                      bool userSettingsOnly,
                                                      bool keepOfficialFlag,
                                                      bool showMessages);


        /// <summary>
        /// The new profile GUID is written into an ANSI StringBuilder, and no size parameter
        /// accompanies it, so its capacity must be set before the call.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool ImportProfileToDB([MarshalAs( UnmanagedType.LPStr )]StringBuilder newProfileGUID,
                                                    string filePath,
                                                    string dbPath,
                                                    bool userSettingsOnly,
                                                    bool overwriteExisting,
                                                    bool showMessages);

        /// <summary>
        /// Returns the new GUID the same way as the import. keepGameSpecificFlags is a uint passed
        /// by value, unlike the boolean keepOfficialFlag.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool CopyProfileDB([MarshalAs( UnmanagedType.LPStr )]StringBuilder newProfileGUID,
                                                string dbPath,
                                                [MarshalAs( UnmanagedType.LPStr )]string origProfileGUID,
                                                string newName,
                                                string author,
                                                string comment,
                                                string exeNames,
                                                bool keepOfficialFlag,
                                                uint keepGameSpecificFlags,
                                                bool showMessages);

        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool UpdateIdTableDB(string dbPath, bool showMessages);

        /// <summary>
        /// inifile is a plain uint selector. The database path, section, key and default are wide
        /// strings, while the profile GUID is ANSI.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetIniSettingDB(StringBuilder outValue,
                                                  int maxStrLen,
                                                  string dbPath,
                                                  [MarshalAs( UnmanagedType.LPStr )]string profileGUID,
                                                  uint inifile,
                                                  string section,
                                                  string key,
                                                  string defaultValue,
                                                  bool showMessages);

        /// <summary>
        /// Takes the same addressing parameters as the getter but a value string in place of the
        /// output buffer.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool SetIniSettingDB(string dbPath,
                                                  [MarshalAs( UnmanagedType.LPStr )]string profileGUID,
                                                  uint inifile,
                                                  string section,
                                                  string key,
                                                  string value,
                                                  bool showMessages);

        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool RestoreProfileDefaultDB(string dbPath,
                                                          [MarshalAs( UnmanagedType.LPStr )]string profileGUID,
                                                          bool showMessages);


        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool RestoreAllProfilesDefaultDB(string dbPath,
                                                              bool showMessages);


        /// <summary>
        /// Takes no arguments and reports only success.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool WriteProfileDBUpdateTime();

        /// <summary>
        /// The result is a 64-bit long returned by value.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern long GetProfileDBUpdateTime();

        /// <summary>
        /// Returns nothing, so the dest buffer of destSize characters is the only output.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void GetMonitorNames(StringBuilder dest, int destSize);

        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint GetAuthoringHash();

        /// <summary>
        /// Two parallel output buffers share one maximum length. With CharSet.Unicode, the char
        /// delimiter is marshaled as a 2-byte UTF-16 unit.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetAudioPlaybackDevicesInfo(StringBuilder dstFriendlyNames,
                                                              StringBuilder dstDeviceIds,
                                                              uint maxOutLength,
                                                              char delim);

        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool SetDefaultAudioPlaybackDevice(string deviceId);

        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool UpdateConfigDataIfOldExists(string dataFileDir);

        /// <summary>
        /// The byte array is passed as a pointer to its first element, and its length is not sent
        /// on its own, so the caller supplies sizeBytes, for example new
        /// UIntPtr((uint)data.Length). UIntPtr is pointer-sized: 4 bytes in a 32-bit process and 8
        /// in a 64-bit one.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint HashXXH32(byte[] pData, UIntPtr sizeBytes, uint seed);

        /// <summary>
        /// The digest comes back as text in an ANSI StringBuilder whose size is passed in len,
        /// while the input is a raw byte array with a pointer-sized length.
        /// </summary>
        [DllImport("vorpHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool HashSHA256([MarshalAs( UnmanagedType.LPStr )]StringBuilder outHash,
                                             int len,
                                             byte[] pData,
                                             UIntPtr sizeBytes);
    }
}
