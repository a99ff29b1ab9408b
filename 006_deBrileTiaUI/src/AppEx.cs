using System;
using System.Windows;

namespace de.BrileTia.UI
{
    /// <summary>
    /// Application base that finds the program's texts in its resources.
    /// </summary>
    public class AppEx : Application
    {
        /// <summary>
        /// The string resource <paramref name="key"/> of the running application, formatted with
        /// <paramref name="args"/>; null when the key is missing.
        /// </summary>
        public static string AppFindString(string key, params object[] args)
        {
            var application = Current;
            if (application == null)
            {
                return null;
            }
            if (!application.Dispatcher.CheckAccess())
            {
                return application.Dispatcher.Invoke(() => AppFindString(key, args));
            }
            if (!(application.TryFindResource(key) is string text))
            {
                return null;
            }
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
