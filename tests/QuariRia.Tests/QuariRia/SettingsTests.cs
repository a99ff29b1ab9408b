/*
 * Round-trips the settings through XmlSerializer and checks that values survive, passwords are not
 * written in plain text, a malformed version fails to load, and root folders fall back to the
 * default download directory. Save and Load wrap the serializer so each test can edit the XML text
 * in between.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using QuariRia;
using Xunit;

namespace QuariRia.Tests.QuariRia
{
    /// <summary>
    /// Settings as App.SaveSettings and App.LoadSettings write and read them. Software and its
    /// catalogue entry hold WPF images, which Mono cannot load, so their rules are not run here.
    /// </summary>
    public class SettingsTests
    {
        private static string Save(Settings settings)
        {
            var stream = new MemoryStream();
            new XmlSerializer(typeof(Settings)).Serialize(stream, settings);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static Settings Load(string xml)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
            }
        }

        [Fact]
        public void Settings_RoundTripAsTheAppStoresThem()
        {
            // A null update interval must survive the round trip as null rather than as a default.
            var settings = new Settings
            {
                CheckForUpdatesEveryMinutes = null,
                UseDownloadProxy = true,
                DownloadDirectory = @"D:\Downloads\%APPNAME%",
                MainWindowPassword = "geheim"
            };
            settings.AppInfos.Add(new InstalledApplicationInfo { AppKey = "IM32UPD", InstalledVersion = new Version(2, 1, 0), AutoInstallEnabled = true, Path = @"C:\INFOMAN32" });
            settings.AppInfos.Add(new InstalledApplicationInfo { AppKey = "LSPIM" });
            settings.AppPasswords.Add(new AppPasswordSetting { AppID = "IM32UPD", Password = "install" });

            var xml = Save(settings);
            // Neither password appears in plain text. For the app password, the check is for the
            // quoted attribute value.
            Assert.DoesNotContain("geheim", xml);
            Assert.DoesNotContain("\"install\"", xml);
            var read = Load(xml);

            Assert.Null(read.CheckForUpdatesEveryMinutes);
            Assert.True(read.UseDownloadProxy);
            // AutoDownload is not set above, so true is its default.
            Assert.True(read.AutoDownload);
            Assert.Equal(@"D:\Downloads\%APPNAME%", read.DownloadDirectory);
            Assert.Equal("geheim", read.MainWindowPassword);
            Assert.Equal(new Version(2, 1, 0), read.AppInfos[0].InstalledVersion);
            Assert.True(read.AppInfos[0].AutoInstallEnabled);
            Assert.Equal(@"C:\INFOMAN32", read.AppInfos[0].Path);
            // An app info without a version reads back as null.
            Assert.Null(read.AppInfos[1].InstalledVersion);
            Assert.Equal("install", read.AppPasswords[0].Password);
        }

        [Fact]
        public void Settings_WithoutPasswordsOrWithAMalformedVersion()
        {
            // An empty password gives no secure form and reads back as null.
            var settings = new Settings { MainWindowPassword = "" };
            Assert.Null(settings.SecureMainWindowPassword);
            Assert.Null(Load(Save(settings)).MainWindowPassword);

            // Swaps the empty AppInfos element for one whose version string cannot be parsed.
            // XmlSerializer reports the failure as an InvalidOperationException.
            var xml = Save(settings).Replace("<AppInfos />", "<AppInfos><InstalledApplicationInfo AppKey=\"X\" InstalledVersionString=\"1.x\" /></AppInfos>");
            Assert.Contains("1.x", xml);
            Assert.Throws<InvalidOperationException>(() => Load(xml));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("\\", true)]
        [InlineData("C:\\", true)]
        [InlineData("jalvotordownloads", true)]
        [InlineData("D:\\Downloads", false)]
        public void DownloadDirectory_FallsBackToTheDefaultForRoots(string value, bool isDefault)
        {
            // null, "\", "C:\" and the default name count as the default; an ordinary folder does
            // not.
            var settings = new Settings { DownloadDirectory = value };
            Assert.Equal(isDefault, settings.DownloadDirectoryIsDefault);
            // A value that equals the default name ignoring case is not compared exactly, since
            // its case may differ.
            if (isDefault && value?.ToUpper() != Settings.DefaultDownloadDirectoryName.ToUpper())
            {
                Assert.Equal(Settings.DefaultDownloadDirectoryName, settings.DownloadDirectory);
            }
        }

    }
}
