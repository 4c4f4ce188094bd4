/*
 * Writes timestamped lines to files in a folder under persistentDataPath. LogConstant creates the
 * folder on first use. Each FileLogger opens its file in append mode on its first Write and keeps
 * it open until Close; the next Write after that reopens it. Temp and Error are shared instances
 * that CloseAll closes together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The log folder under persistentDataPath.
/// </summary>
public static class LogConstant
{
    static string logFolder;

    public static string LogFolder
    {
        get
        {
            // The path is computed once on first read. Calling Initialize again is harmless, since
            // CreateDirectory does nothing when the folder already exists.
            if (logFolder == null)
            {
                Initialize();
            }
            return logFolder;
        }
    }

    public static void Initialize()
    {
        logFolder = Path.Combine(Application.persistentDataPath, "Logs");
        Directory.CreateDirectory(logFolder);
    }
}

/// <summary>
/// File loggers that append timestamped lines to files in the log folder.
/// </summary>
public static class LoggerProvider
{
    public class FileLogger
    {
        readonly string fileName;
        StreamWriter writer;

        public FileLogger(string fileName)
        {
            this.fileName = fileName;
        }

        public void Write(string message)
        {
            // Locking on the instance stops Write and Close from interleaving on the same writer
            // across threads.
            lock (this)
            {
                if (writer == null)
                {
                    writer = new StreamWriter(Path.Combine(LogConstant.LogFolder, fileName), true);
                    writer.AutoFlush = true;
                }
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
            }
        }

        public void Close()
        {
            lock (this)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }
    }

    public static readonly FileLogger Temp = new FileLogger("Temp.log");
    public static readonly FileLogger Error = new FileLogger("Error.log");

    public static void CloseAll()
    {
        Temp.Close();
        Error.Close();
    }
}
