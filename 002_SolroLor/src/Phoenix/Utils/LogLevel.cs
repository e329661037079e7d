namespace Phoenix.Utils
{
	/// <summary>
	/// Severity of a log entry, in rising order. LogEnabled in the registry holds the lowest level
	/// that Log writes to its file; None turns the file off.
	/// </summary>
	public enum LogLevel
	{
		None = 0,
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}
}
