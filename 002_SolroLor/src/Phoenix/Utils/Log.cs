/*
 * Log writes formatted messages to Trace and, when a per-assembly registry value turns file
 * logging on, appends them as UTF-16 text to a file under local application data. The static
 * constructor runs once, before any other member is used. It derives the registry key, file name
 * and mutex name from the executing assembly's name, reads the log level, and opens the mutex and
 * file. WriteLog builds each line with CreateMsg, adds a call stack from GetStackInfo for high
 * enough levels, and holds the named mutex while writing so processes sharing the file do not
 * interleave lines.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;

namespace Phoenix.Utils
{
	public class Log
	{
		private const string REGISTRY_LOG_VALUE = "LogEnabled";
		private const string REGISTRY_LFP_VALUE = "LogFileFullPath";
		private const string PHOENIX_KEY = @"SOFTWARE\Phoenix Technologies";
		private const string LOG_KEY = @"Log";

		/// <summary>
		/// The static constructor appends the assembly name to these four fields, so each assembly
		/// gets its own key, file, mutex and path; for an assembly named App the file becomes
		/// App_Log.txt.
		/// </summary>
		private static string _registryLogKey = @"SOFTWARE\Phoenix Technologies\Log\";
		private static string _logFileName = "Log.txt";
		private static string _logFilePath = @"\Phoenix Technologies\";
		private static string _mutexName = "Phoenix_AB822114-8830-43a7-BD3C-232803D82896";

		private static int _iLogLevel;
		private static string _sFileName;

		private static bool _bEnabled;
		private static FileStream _fs;
		private static Mutex _m;

		static Log()
		{
			string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
			_logFileName = assemblyName + "_" + _logFileName;
			_logFilePath = _logFilePath + assemblyName + @"\";
			_mutexName = _mutexName + "_" + assemblyName;
			_registryLogKey = _registryLogKey + assemblyName;

			Microsoft.Win32.RegistryKey rootRegistry = Microsoft.Win32.Registry.LocalMachine;

			try
			{
				// Creating keys under LocalMachine can fail without write rights; the error is
				// ignored and the open below decides whether logging works.
				RegistryKey phoenixKey = rootRegistry.CreateSubKey(PHOENIX_KEY);
				RegistryKey logKey = phoenixKey.CreateSubKey(LOG_KEY);
				logKey.CreateSubKey(assemblyName);
			}
			catch 
			{
			}

			RegistryKey logRegistry = null;
			try
			{
				logRegistry = rootRegistry.OpenSubKey(_registryLogKey, true);
				// A missing value yields the default 0; a value that is not an integer, or a
				// failed open leaving logRegistry null, throws into the catch that turns logging
				// off.
				_iLogLevel = (int)logRegistry.GetValue(REGISTRY_LOG_VALUE, 0);

				if (_iLogLevel > 0)
				{
					string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + _logFilePath;
					_sFileName = localPath + _logFileName;
					
					if (!Directory.Exists(localPath))
					{
						Directory.CreateDirectory(localPath);
					}
					_bEnabled = true;
					_m = new Mutex(false, _mutexName);
					// FileShare.ReadWrite lets other processes open the same file, so ordering
					// between writers comes from the mutex.
					_fs = new FileStream(_sFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				}
				else
				{
					_bEnabled = false;
					_iLogLevel = 0;
				}

				// Adds LogEnabled with 0 only when it is absent, so an existing level is never
				// reset.
				string[] valueNames = logRegistry.GetValueNames();
				bool keyExists = false;

				foreach (string valueName in valueNames)
				{
					if (valueName == REGISTRY_LOG_VALUE)
					{
						keyExists = true;
						break;
					}
				}
				if (!keyExists)
				{
					logRegistry.SetValue(REGISTRY_LOG_VALUE, 0);
				}

				logRegistry.SetValue(REGISTRY_LFP_VALUE, _sFileName);
			}
			catch
			{
				// Any failure leaves logging off, and _m and _fs may stay unset, which is why
				// WriteLog tests _bEnabled before touching them.
				_iLogLevel = 0;
				_bEnabled = false;
			}
			finally
			{
				if (logRegistry != null)
					logRegistry.Close();
			}
		}
		
		public static void WriteLog(LogLevel logLevel, string message, long errCode)
		{
			string formattedString = null;
			string callStack = null;

			if (!CreateMsg(logLevel, message, errCode, out formattedString))
				return;

			Trace.WriteLine(formattedString);

			// Trace has already received the line, so only the file write depends on enablement
			// and on the message level reaching the configured level.
			if (!_bEnabled || _iLogLevel == 0 || logLevel < (LogLevel)_iLogLevel)
				return;

			if (logLevel >= LogLevel.Debug)
				GetStackInfo(out callStack);

			// The mutex is named, so it serializes writers across processes as well as threads;
			// finally always releases it.
			_m.WaitOne();
				try
				{
					if (callStack != null)
						formattedString = formattedString + Environment.NewLine + callStack + Environment.NewLine;
					else
						formattedString += Environment.NewLine;
					
					byte[] buf = Encoding.Unicode.GetBytes(formattedString);
					_fs.Write(buf,0,buf.Length);
					_fs.Flush();
				}
                catch (Exception) 
				{
				}
				finally
				{
					_m.ReleaseMutex();
				}
		}

		public static void WriteLog(LogLevel logLevel, string message)
		{
			WriteLog(logLevel, message, 0);
		}

		public static void WriteLog(LogLevel logLevel, string message, Exception ex)
		{
			WriteLog(logLevel, message + " | Source: " + ex.Source +
				" | Message: " + ex.Message + " | StackTrace: " + ex.StackTrace);
		}

		public static bool Enabled
		{
			get
			{
				return _bEnabled;
			}
		}

		public static LogLevel Level
		{
			get
			{
				if (_bEnabled)
					return (LogLevel)_iLogLevel;
				else
					return LogLevel.None;
			}
		}

		public static string RegistryLogKey
		{
			get
			{
				return @"HKEY_LOCAL_MACHINE\" + _registryLogKey;
			}
		}

		public static string LogFileFullPath
		{
			get
			{
				return _sFileName;
			}
		}

		private static bool GetStackInfo(out string stackInfo)
		{
			stackInfo = null;

			StackTrace trace = new StackTrace(true);
			
			string indentation = "   ";
			StringBuilder sb = new StringBuilder();
			try
			{
				// Starting at frame 2 skips the frames of GetStackInfo and WriteLog; indentation
				// grows four spaces per frame so deeper callers appear further right.
				for (int i = 2; i < trace.FrameCount; i++)
				{
					StackFrame frame = trace.GetFrame(i);
					sb.Append(indentation + "Function: "  + frame.GetMethod() + Environment.NewLine);
					indentation += "    ";
				}
			}
			catch (Exception)
			{
				return false;
			}

			stackInfo = sb.ToString();
			return true;
		}

		private static bool CreateMsg(LogLevel level, string message, long errCode, out string formattedString)
		{
			formattedString = null;
			string logLevel;

			try
			{
				// Levels not listed, such as None, return false, and WriteLog then writes nothing,
				// not even to Trace.
				switch (level)
				{
					case LogLevel.Error:
						logLevel = LogLevel.Error.ToString();
						break;
					
					case LogLevel.Fatal:
						logLevel = LogLevel.Fatal.ToString();
						break;
					
					case LogLevel.Info:
						logLevel = LogLevel.Info.ToString();
						break;
					
					case LogLevel.Debug:
						logLevel = LogLevel.Debug.ToString();
						break;
					
					case LogLevel.Warn:
						logLevel = "Warn ";
						break;
					
					default:
						return false;
				}
				
				DateTime localTime = DateTime.Now;
				TimeZone timeZone = TimeZone.CurrentTimeZone;
				DateTime zoneTime = timeZone.ToLocalTime(localTime);
				
				StringBuilder sbTemp = new StringBuilder();
				// Produces lines shaped like Y-MM-DD hh:mm:ss.fff TZ+h [Level] <P:pid, T:tid>
				// Message: text, where %z gives the hour offset without a leading zero.
				sbTemp.AppendFormat("{0}-{1}-{2} {3}:{4}:{5}.{6} TZ{7}",
					localTime.Year,
					localTime.Month.ToString("00"),
					localTime.Day.ToString("00"),
					localTime.Hour.ToString("00"),
					localTime.Minute.ToString("00"),
					localTime.Second.ToString("00"),
					localTime.Millisecond.ToString("000"),
					zoneTime.ToString("%z"));
				sbTemp.AppendFormat(" [{0}] <P:{1}, T:{2}>  Message: {3}", 
					logLevel,
					Process.GetCurrentProcess().Id,
					Thread.CurrentThread.ManagedThreadId,
					message);
				// An error code of 0, as the two-argument WriteLog passes, adds no Code suffix.
				if (errCode != 0)
					sbTemp.AppendFormat("  Code: {0}", errCode.ToString());

				formattedString = sbTemp.ToString();
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
	}
}
