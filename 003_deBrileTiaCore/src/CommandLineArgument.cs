using System;

namespace de.BrileTia.Core
{
    /// <summary>
    /// One command-line argument: a bare key such as <c>hidden</c>, or <c>key=value</c> such as
    /// <c>install=IM32UPD</c>. Leading dashes or a slash are dropped, keys compare ignoring case.
    /// </summary>
    public class CommandLineArgument
    {
        public CommandLineArgument(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        /// <summary>
        /// Null for a bare key.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Whether this process was started with the argument <paramref name="key"/>.
        /// </summary>
        public static bool ContainsKey(string key)
        {
            return Find(Environment.GetCommandLineArgs(), key) != null;
        }

        /// <summary>
        /// The value of <paramref name="key"/> in <paramref name="args"/> converted to
        /// <typeparamref name="T"/>, or <paramref name="defaultValue"/> when the key or its value is
        /// missing.
        /// </summary>
        public static T GetValue<T>(string[] args, string key, T defaultValue)
        {
            var value = Find(args, key)?.Value;
            if (value == null)
            {
                return defaultValue;
            }
            return value.ChangeType<T>();
        }

        private static CommandLineArgument Parse(string arg)
        {
            var text = arg.TrimStart('-', '/');
            var separator = text.IndexOf('=');
            return separator < 0
                ? new CommandLineArgument(text, null)
                : new CommandLineArgument(text.Substring(0, separator), text.Substring(separator + 1));
        }

        private static CommandLineArgument Find(string[] args, string key)
        {
            if (args == null)
            {
                return null;
            }
            foreach (var arg in args)
            {
                if (string.IsNullOrEmpty(arg))
                {
                    continue;
                }
                var parsed = Parse(arg);
                if (string.Equals(parsed.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return parsed;
                }
            }
            return null;
        }
    }
}
