/*
 * Log levels ordered Off lowest, then Trace up to Error highest.
 */
namespace com.milato.cs4outlook.controllers
{
	public enum CryptshareLogLevel
	{
		Off,
		Trace,
		Debug,
		Info,
		Warn,
		Error
	}
}
