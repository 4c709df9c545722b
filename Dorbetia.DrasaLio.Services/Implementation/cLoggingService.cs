/*
 * Sends the program's log messages to a Serilog logger that writes one text file in the folder the
 * operating-system service names as local, from the Information level up. Each public method picks
 * a Serilog level and passes the message template, any exception and any arguments to the private
 * Write, which forwards them to the logger.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Events;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    /// <summary>
    /// Writes the program's log to log.txt in the local DrasaLioSaveData folder.
    /// </summary>
    public class cLoggingService : ILoggingService
    {
        private const string LOG_FILE_NAME = "log.txt";

        private ILogger moLogger;

        /// <summary>
        /// The path is read once, here, so a later change of the local folder does not move the
        /// log.
        /// </summary>
        public cLoggingService(IOperatingSystemService poOperatingSystemService)
        {
            // The file sink creates the folder, where the settings file is saved as well.
            moLogger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.File(Path.Combine(poOperatingSystemService.GetLocalFolderPath(), LOG_FILE_NAME))
                .CreateLogger();
        }

        /// <summary>
        /// Verbose and Debug are below the Information minimum set in the constructor, so LogTrace
        /// and every LogDebug overload are dropped by the logger.
        /// </summary>
        public bool LogTrace(String ptTrace, params Object[] poArgs) => Write(LogEventLevel.Verbose, null, ptTrace, poArgs);

        public bool LogDebug(String ptMessage) => Write(LogEventLevel.Debug, null, ptMessage);

        public bool LogDebug(String ptMessage, params Object[] poArgs) => Write(LogEventLevel.Debug, null, ptMessage, poArgs);

        public bool LogDebug(String ptMessage, Exception poException) => Write(LogEventLevel.Debug, poException, ptMessage);

        public bool LogDebug(String ptMessage, Exception poException, params Object[] poArgs) => Write(LogEventLevel.Debug, poException, ptMessage, poArgs);

        public bool LogInfo(String ptInfo, params Object[] poArgs) => Write(LogEventLevel.Information, null, ptInfo, poArgs);

        public bool LogWarning(String ptWarning) => Write(LogEventLevel.Warning, null, ptWarning);

        public bool LogError(String ptError) => Write(LogEventLevel.Error, null, ptError);

        /// <summary>
        /// Logged at Error level with the exception attached, so the entry carries the exception's
        /// details as well as the formatted message.
        /// </summary>
        public bool LogException(String ptException, Exception poException, params object[] poArgs) => Write(LogEventLevel.Error, poException, ptException, poArgs);

        private bool Write(LogEventLevel peLevel, Exception poException, String ptMessage, params Object[] poArgs)
        {
            moLogger.Write(peLevel, poException, ptMessage, poArgs);
            // True in every case, even when the level is below the minimum and nothing is written,
            // so a caller cannot tell whether an entry was written or dropped.
            return true;
        }
    }
}
