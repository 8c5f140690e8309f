/*
 * Writes messages at five levels; error and fatal messages may also be given as exceptions.
 */
using System;

namespace PSAdmin.Core.Interfaces
{
    public interface ILoggerService
    {
        void Info(string message);
        void Warn(string message);
        void Debug(string message);
        void Error(string message);
        void Error(Exception ex);
        void Fatal(string message);
        void Fatal(Exception ex);
    }
}
