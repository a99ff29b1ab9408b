using System;
using System.Collections.Generic;
using System.IO;
using de.BrileTia;
using de.BrileTia.Core;
using de.BrileTia.Core.Data;
using de.BrileTia.Core.IO;
using de.BrileTia.Core.Security;
using de.BrileTia.Core.UI;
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
            var exe = Path.Combine(Path.GetTempPath(), "QuariRiaTest" + Guid.NewGuid().ToString("N") + ".exe");
            var autoRun = new AutoRunRegistry(exe, "hidden", AutoRunUserScope.CurrentUser);
            Assert.False(autoRun.IsEnabled);

            autoRun.IsEnabled = true;
            Assert.True(new AutoRunRegistry(exe, "hidden", AutoRunUserScope.CurrentUser).IsEnabled);
            Assert.False(new AutoRunRegistry(exe, "other", AutoRunUserScope.CurrentUser).IsEnabled);
            using (var key = Registry.CurrentUser.OpenSubKey(AutoRunRegistry.RunKeyPath))
            {
                Assert.Equal("\"" + exe + "\" hidden", key.GetValue(Path.GetFileNameWithoutExtension(exe)));
            }

            autoRun.IsEnabled = false;
            autoRun.IsEnabled = false;
            Assert.False(autoRun.IsEnabled);
        }

        [Fact]
        public void LSPath_CreatesTheAppSettingsDirectory()
        {
            var app = "QuariRiaTest" + Guid.NewGuid().ToString("N");
            var dir = LSPath.GetAppSettingsDirectory(app);
            try
            {
                Assert.True(Directory.Exists(dir));
                Assert.Equal(Path.Combine(LSPath.SettingsDirectory, app), dir);
                Assert.EndsWith(LSPath.MakerFolderName, LSPath.SettingsDirectory);
                Assert.Throws<ArgumentException>(() => LSPath.GetAppSettingsDirectory(" "));
            }
            finally
            {
                Directory.Delete(dir);
            }
        }

        [Fact]
        public void ToDetailedString_NamesTheInnerException()
        {
            var text = new InvalidOperationException("outer", new IOException("disk full")).ToDetailedString();
            Assert.Contains("System.InvalidOperationException: outer", text);
            Assert.Contains("System.IO.IOException: disk full", text);
        }

        [Fact]
        public void EnumerableExtensions_DoWhatAppReliesOn()
        {
            var names = new List<string> { "A", "B", "C" };
            Assert.Equal(new[] { "A", "B" }, names.SubList(0, names.Count - 1));
            Assert.Equal("B", names.FindItem(n => n == "B"));
            Assert.Null(names.FindItem(n => n == "X"));
            Assert.Equal(new[] { "A", "C" }, names.FindItems(n => n != "B"));
            Assert.True(new[] { "a.EXE" }.Contains(s => s.ToUpper() == "A.EXE"));
            Assert.True(((List<string>)null).IsEmpty());
            Assert.True(new List<string>().IsEmpty());
            Assert.False(names.IsEmpty());
            Assert.Equal(new object[] { "k", 1, 2 }, "k".ToOneElementArray<object>().Add(1, 2));
            Assert.Equal(new object[] { 1 }, ((object[])null).Add(1));
        }

        [Fact]
        public void ValueConversions_ClampAndUseTheInvariantCulture()
        {
            Assert.Equal(0.5, "0.5".ChangeType<double>());
            Assert.Equal(255, 300.0.ToClampedByte());
            Assert.Equal(0, (-4.0).ToClampedByte());
            Assert.Equal("a  b c d", "a\r\nb\tc\fd".ReplaceWhiteSpaceCharsWithSpace());
            Assert.True(new List<int>().IsCompatibleTo(typeof(System.Collections.IList)));
            Assert.False(((object)null).IsCompatibleTo(typeof(object)));
        }

        [Fact]
        public void Excel_ColumnIndexRoundTrip()
        {
            Assert.Equal("A", Excel.ExcelColumnFromArrayIndex(0));
            Assert.Equal("Z", Excel.ExcelColumnFromArrayIndex(25));
            Assert.Equal("AA", Excel.ExcelColumnFromArrayIndex(26));
            Assert.Equal("ZZ", Excel.ExcelColumnFromArrayIndex(701));
            for (var i = 0; i < 800; i++)
            {
                Assert.Equal(i, Excel.ExcelColumnToArrayIndex(Excel.ExcelColumnFromArrayIndex(i)));
            }
            Assert.Equal(26, Excel.ExcelColumnToArrayIndex("aa"));
            Assert.Throws<ArgumentException>(() => Excel.ExcelColumnToArrayIndex("A1"));
        }

        [Fact]
        public void RelayICommand_AsksItsPredicateWithTheTypedParameter()
        {
            var executed = new List<string>();
            var command = new RelayICommand<string>(p => p != null && p.StartsWith("ok"), executed.Add);
            Assert.True(command.CanExecute("ok go"));
            Assert.False(command.CanExecute("no"));
            Assert.False(command.CanExecute(42));
            command.Execute("ok go");
            Assert.Equal(new[] { "ok go" }, executed);
            Assert.True(new RelayICommand(p => { }).CanExecute(null));
        }

        [Fact]
        public void LSPassword_RefusesEveryPassword()
        {
            Assert.False(LSPassword.IsLSPassword("password"));
            Assert.False(LSPassword.IsLSPassword(string.Empty));
            Assert.False(LSPassword.IsLSPassword(null));
        }

        [Fact]
        public void EnumDescription_FallsBackToTheName()
        {
            Assert.Equal("Build Date", BuildInfoType.BuildDate.GetDescription());
            Assert.Equal("Custom", BuildInfoType.Custom.GetDescription());
            Assert.Null(BuildInfoType.Custom.GetDescription(false));
        }
    }
}
