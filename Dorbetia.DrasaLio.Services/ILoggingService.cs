/*
 * Declares one logging call per level, each returning a bool; several overloads take a params
 * argument array after the message text.
 */
using Dorbetia.DrasaLio.Models;
using System;

namespace Dorbetia.DrasaLio.Services
{
    public interface ILoggingService
    {
        bool LogTrace(String ptTrace, params Object[] poArgs);
        bool LogDebug(String ptMessage);
        bool LogDebug(String ptMessage, params Object[] poArgs);
        bool LogDebug(String ptMessage, Exception poException);
        bool LogDebug(String ptMessage, Exception poException, params Object[] poArgs);
        bool LogInfo(String ptInfo, params Object[] poArgs);
        bool LogWarning(String ptWarning);
        bool LogError(String ptError);
        /// <summary>
        /// The storage and update services call this with only a message and the caught exception.
        /// </summary>
        bool LogException(String ptException, Exception poException, params object[] poArgs);
    }
}
