/*
 * Appends timestamped message and exception entries to a text file in the temp directory. Entries
 * collect in a string buffer. Flush writes them, first opening a StreamWriter in append mode if
 * one is not already open. When the file does not exist yet, a version header is put in front of
 * the pending text as the writer opens. Open failures are swallowed and surface only as a false
 * return, so the buffer is kept for a later attempt.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.IO;

sealed class FileLogger
{
    /// <summary>
    /// Defaults to true, which writes each entry as soon as it is logged. When false, entries wait
    /// in the buffer until Flush is called.
    /// </summary>
    public bool AutoFlush;
    /// <summary>
    /// Holds the message of the most recent exception passed to LogException.
    /// </summary>
    public string LastErrorMessage;
    private string logFilePath;
    /// <summary>
    /// Text not yet written to the file. It is cleared only after a successful write.
    /// </summary>
    private string buffer;
    private TextWriter writer;
    private bool isOpen;
    private DataRow dataRow;

    public FileLogger()
    {
        this.AutoFlush = true;
        this.isOpen = false;
        this.buffer = string.Empty;
        // This constructor leaves the writer closed, so the first Flush opens it.
        this.logFilePath = Path.GetTempPath() + StringDecoder.Decode(1483180735);
        this.isOpen = false;
    }

    public FileLogger(string fileName)
    {
        this.AutoFlush = true;
        this.isOpen = false;
        this.buffer = string.Empty;
        this.logFilePath = Path.GetTempPath() + StringDecoder.Decode(1483168893) + fileName;
        // Opening right away means the header is queued now if the file is missing.
        this.isOpen = this.OpenWriter();
    }

    private bool OpenWriter()
    {
        // Closes the current writer before a new one replaces it.
        if (this.isOpen)
        {
            this.writer.Close();
        }
        var success = true;
        try
        {
            if (!File.Exists(this.logFilePath))
            {
                // The header goes in front of any pending text, so it is the first thing written
                // to a new file.
                this.buffer = this.BuildVersionHeader() + this.buffer;
            }
            // Append mode keeps the entries already in the file.
            this.writer = new StreamWriter(this.logFilePath, true);
        }
        catch (Exception ex)
        {
            // The error is recorded in and then cleared from the VB Err state. It is not rethrown;
            // the method just returns false.
            ProjectData.SetProjectError(ex);
            success = false;
            ProjectData.ClearProjectError();
        }

        return success;
    }

    public void LogException(Exception exception, string source)
    {
        this.LastErrorMessage = exception.Message;
        if (Operators.CompareString(source, string.Empty, false) == 0)
        {
            // An empty source becomes the declaring type name and method name from TargetSite,
            // joined by a decoded separator. This assumes the exception carries a TargetSite.
            source = exception.TargetSite.DeclaringType.Name + StringDecoder.Decode(1483168576) + exception.TargetSite.Name;
        }

        // The error number comes from the VB Err object, not from the exception argument. One
        // decoded substring in the message is replaced by another before the message is appended.
        this.buffer = this.buffer + StringDecoder.Decode(1483180707) + Conversions.ToString(DateTime.Now) + StringDecoder.Decode(1483180624) + Conversions.ToString(Information.Err().Number) + StringDecoder.Decode(1483180616) + Microsoft.VisualBasic.Strings.Replace(exception.Message, StringDecoder.Decode(1483195188), StringDecoder.Decode(1483207635)) + StringDecoder.Decode(1483180624) + source;
        if (this.AutoFlush)
        {
            this.Flush();
        }
    }

    public void LogMessage(string message, string source)
    {
        this.buffer = this.buffer + StringDecoder.Decode(1483180610) + Conversions.ToString(DateTime.Now) + StringDecoder.Decode(1483180624) + Microsoft.VisualBasic.Strings.Replace(message, StringDecoder.Decode(1483194483), StringDecoder.Decode(1483207635)) + StringDecoder.Decode(1483180624) + source;
        if (this.AutoFlush)
        {
            this.Flush();
        }
    }

    public bool Flush()
    {
        bool result;
        // Each flush retries opening the writer if earlier attempts failed.
        if (!this.isOpen)
        {
            this.isOpen = this.OpenWriter();
        }

        if (this.isOpen)
        {
            // The whole buffer goes out in one WriteLine, followed by a line terminator. The
            // buffer is then emptied and the writer flushed so the text reaches disk.
            this.writer.WriteLine(this.buffer);
            this.buffer = string.Empty;
            this.writer.Flush();
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Builds the header from decoded text and the application version: the major number, a decoded
    /// separator, and the minor number formatted with a decoded pattern. If anything throws,
    /// whatever was built so far is returned.
    /// </summary>
    public string BuildVersionHeader()
    {
        string result;
        var header = string.Empty;
        try
        {
            header = StringDecoder.Decode(1483180657);
            header += StringDecoder.Decode(1483180574);
            header = header + StringDecoder.Decode(1483180607) + Conversions.ToString(MyServices2.CurrentApplication.Info.Version.Major) + StringDecoder.Decode(1483168576) + Microsoft.VisualBasic.Strings.Format(MyServices2.CurrentApplication.Info.Version.Minor, StringDecoder.Decode(1483180581)) + StringDecoder.Decode(1483194483);
            result = header + StringDecoder.Decode(1483181022);
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            result = header;
            ProjectData.ClearProjectError();
        }

        return result;
    }
}
