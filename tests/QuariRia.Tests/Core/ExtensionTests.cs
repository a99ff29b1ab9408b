/*
 * Tests switching the current user's autorun registry entry on and off for a made-up program path.
 */
using System;
using System.IO;
using de.BrileTia.Core.Windows;
using Microsoft.Win32;
using Xunit;

namespace QuariRia.Tests.Core
{
    public class ExtensionTests
    {
        [Fact]
        public void AutoRunRegistry_SwitchesTheRunEntryOnAndOff()
        {
            // A new GUID in the file name gives each run its own registry value name. The file
            // itself is never created.
            var exe = Path.Combine(Path.GetTempPath(), "QuariRiaTest" + Guid.NewGuid().ToString("N") + ".exe");
            var autoRun = new AutoRunRegistry(exe, "hidden", AutoRunUserScope.CurrentUser);
            Assert.False(autoRun.IsEnabled);

            autoRun.IsEnabled = true;
            Assert.True(new AutoRunRegistry(exe, "hidden", AutoRunUserScope.CurrentUser).IsEnabled);
            Assert.False(new AutoRunRegistry(exe, "other", AutoRunUserScope.CurrentUser).IsEnabled);
            using (var key = Registry.CurrentUser.OpenSubKey(AutoRunRegistry.RunKeyPath))
            {
                // The value name is the file name without extension, and the data is the quoted
                // path followed by the arguments.
                Assert.Equal("\"" + exe + "\" hidden", key.GetValue(Path.GetFileNameWithoutExtension(exe)));
            }

            autoRun.IsEnabled = false;
            // Switching off an entry that is already off must not throw.
            autoRun.IsEnabled = false;
            Assert.False(autoRun.IsEnabled);
        }
    }
}
