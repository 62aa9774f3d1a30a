/*
 * Reads and writes typed values in one INI file through the Win32 private profile functions
 * declared in IniHandlerUnmanaged. Each Write method first reads the key back, using a default
 * chosen to differ from the new value. It calls WritePrivateProfileString only when the stored
 * value or text differs, so keys that already hold the value are not rewritten. Floats are
 * converted with a fixed en-US culture in both directions.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace vorpConfig
{
	class IniHandler
	{
		/// <summary>
		/// These private wrappers catch any exception from the imported call and return 0. For
		/// GetPrivateProfileInt this means ReadInteger then yields 0, not the caller's default.
		/// </summary>
		static int WritePrivateProfileString(string szSection, string szKey, string szValue, string szFilePath)
		{
			try
			{
				return IniHandlerUnmanaged.WritePrivateProfileString(szSection, szKey, szValue, szFilePath);
			}
			catch { }

			return 0;
		}

		static UInt32 GetPrivateProfileString(string szSection, string szKey, string szDefaultVal, StringBuilder szRetVal, int iSize, string szFilePath)
		{
			try
			{
				return IniHandlerUnmanaged.GetPrivateProfileString(szSection, szKey, szDefaultVal, szRetVal, iSize, szFilePath);
			}
			catch { }

			return 0;
		}

		static UInt32 GetPrivateProfileInt(string section, string key, int iDefault, string lpFileName)
		{
			try
			{
				return IniHandlerUnmanaged.GetPrivateProfileInt(section, key, iDefault, lpFileName);
			}
			catch { }

			return 0;
		}

		string m_filePath;
		/// <summary>
		/// The en-US culture is used for every float conversion, so the decimal separator does not
		/// depend on the current thread culture.
		/// </summary>
		CultureInfo m_convertCultureInfo;

		//--- public
		public IniHandler(string filePath)
		{
			m_filePath = filePath;
			m_convertCultureInfo = CultureInfo.CreateSpecificCulture("en-US");
		}

		//--- public
		public void WriteInteger(string szSection, string szKey, int iValue)
		{
			// With iValue + 1 as the default, a missing key never reads back as iValue. For iValue
			// 5 the default is 6, so a missing key returns 6 and the value is written.
			// int.MaxValue + 1 wraps to int.MinValue when unchecked, which still differs.
			if (ReadInteger(szSection, szKey, iValue + 1) != iValue)
			{
				WritePrivateProfileString(szSection, szKey, iValue.ToString(), m_filePath);
			}
		}

		public void WriteFloat(string szSection, string szKey, float fValue)
		{
			// A missing key returns this fixed default, which does not equal the formatted number,
			// so the key gets written.
			string currentString = ReadString(szSection, szKey, "*#99hh~~##88gg~~9897");

			// The value always gets six decimals: 1.5f becomes "1.500000". The comparison is on
			// text, so a stored "1.5" is rewritten in this form.
			var newString = fValue.ToString("0.000000", m_convertCultureInfo);

			if (currentString != newString)
			{
				WritePrivateProfileString(szSection, szKey, newString, m_filePath);
			}
		}

		public void WriteBoolean(string szSection, string szKey, bool bValue)
		{
			// Using the opposite value as the default forces a write when the key is missing.
			// bool.ToString() stores "True" or "False".
			if (ReadBoolean(szSection, szKey, !bValue) != bValue)
			{
				WritePrivateProfileString(szSection, szKey, bValue.ToString(), m_filePath);
			}
		}

		public void WriteString(string szSection, string szKey, string szValue)
		{
			if (ReadString(szSection, szKey, "*#99hh~~##88gg~~9897") != szValue)
			{
				WritePrivateProfileString(szSection, szKey, szValue, m_filePath);
			}
		}

		public int ReadInteger(string szSection, string szKey, int iDefaultValue)
		{
			return (int)GetPrivateProfileInt(szSection, szKey, iDefaultValue, m_filePath);
		}

		public float ReadFloat(string szSection, string szKey, float fDefaultValue)
		{
			StringBuilder szResult = new StringBuilder(256);
			string szDefault = fDefaultValue.ToString("G", m_convertCultureInfo);
			GetPrivateProfileString(szSection, szKey, szDefault, szResult, 255, m_filePath);
			return (float)Convert.ToDouble(szResult.ToString(), m_convertCultureInfo);
		}

		public bool ReadBoolean(string szSection, string szKey, bool bDefaultValue)
		{
			StringBuilder szResult = new StringBuilder(256);
			string szDefault = bDefaultValue.ToString();
			GetPrivateProfileString(szSection, szKey, szDefault, szResult, 255, m_filePath);
			// Accepts "True" or "False" in any letter case. Any other stored text makes
			// Convert.ToBoolean throw FormatException.
			return Convert.ToBoolean(szResult.ToString());
		}

		public string ReadString(string szSection, string szKey, string szDefaultValue)
		{
			// The buffer holds 256 characters and 255 is passed as its size, so longer values come
			// back truncated.
			StringBuilder szResult = new StringBuilder(256);
			GetPrivateProfileString(szSection, szKey, szDefaultValue, szResult, 255, m_filePath);
			return szResult.ToString();
		}
	}

	class IniHandlerUnmanaged
	{
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
		public static extern int WritePrivateProfileString(
		string szSection, string szKey, string szValue, string szFilePath
		);

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		public static extern UInt32 GetPrivateProfileString(
		string szSection, string szKey, string szDefaultVal, StringBuilder szRetVal, int iSize, string szFilePath
		);

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
		public static extern UInt32 GetPrivateProfileInt(
		string section, string key, int iDefault, string lpFileName
		);
	}
}
