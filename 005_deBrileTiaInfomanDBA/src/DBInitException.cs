/*
 * Exception for a failed database initialization that keeps the config it was raised with.
 * ToString puts the file name, and for size-setting configs the expected size, in front of the
 * usual exception text.
 */
using System;

namespace de.BrileTia.Infoman.DBA
{
    [System.Serializable()]
    public class DBInitException : Exception
    {
        public DBInitException(string message, Exception innerException, DBAConfig conf) : base(message, innerException)
        {
            DBAConfig = conf;
        }

        public DBAConfig DBAConfig { get; private set; }

        public override string ToString()
        {
            string fd = "File: " + DBAConfig.FileName + ";";

            DBAConfigSetSize cfg = (object)DBAConfig as DBAConfigSetSize;
            if (cfg != null)
            {
                fd += string.Format(" Expected size: {0};", cfg.Size);
            }

            return " " + fd + Environment.NewLine + base.ToString();
        }
    }
}
