using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using de.BrileTia.Updater;
using de.BrileTia.Updater.Net45.Dialogs;
using Stubs.UpdateServer;
using Xunit;

namespace QuariRia.Tests.Updater
{
    public sealed class UpdaterTests : IDisposable
    {
        /// <summary>
        /// DownloadURL is expected to start with this prefix, so it must match the address the
        /// checker queries.
        /// </summary>
        private const string ServerPrefix = "http://127.0.0.1:48152/";
        private readonly string root = Path.Combine(Path.GetTempPath(), "QuariRiaTest" + Guid.NewGuid().ToString("N"));

        public UpdaterTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string AddFile(string relativePath, byte[] content)
        {
            var file = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
            return file;
        }

        [Fact]
        public void GetNewestVersions_ListsTheAppsAndTheirVersions()
        {
            // 2.10.0 must beat 2.1.0, so versions compare as numbers, not text; readme.txt is not
            // counted, so this app has 3 versions.
            AddFile("IM32UPD/infoman_2.1.0.zip", new byte[] { 1 });
            AddFile("IM32UPD/infoman_2.10.0.zip", new byte[] { 2 });
            AddFile("IM32UPD/infoman_3.0.0_beta.zip", new byte[] { 3 });
            AddFile("IM32UPD/readme.txt", new byte[] { 4 });
            AddFile("lspim/pim_1.0.exe", new byte[] { 5 });
            AddFile("lspim/pim_1.1_beta.exe", new byte[] { 6 });

            using (new UpdateServerStandIn(ServerPrefix, root))
            {
                var apps = UpdateChecker.GetNewestVersions(false);

                Assert.Equal(2, apps.Count);
                // The folder is IM32UPD but the lookup uses lower case, so names are matched
                // without regard to case.
                var infoman = apps.FindAppInfo("im32upd");
                Assert.Equal(3, infoman.Count);
                Assert.Equal(new Version(2, 10, 0), infoman.GetNewest(false).Version);
                var beta = infoman.GetNewest(true);
                Assert.True(beta.IsBeta);
                Assert.Equal("infoman_3.0.0_beta.zip", beta.DownloadFileName);
                Assert.Equal(ServerPrefix + "files/IM32UPD/infoman_3.0.0_beta.zip", beta.DownloadURL);
                // The files were written just now, so the date is expected to be recent.
                Assert.True(beta.Date > DateTime.Now.AddDays(-1));

                var pim = apps.FindAppInfo("LSPIM");
                Assert.Equal(new Version(1, 0), pim.GetNewest(false).Version);
                // An app that has only betas has no newest release version when betas are
                // excluded.
                var onlyBetas = new ApplicationInfo("x");
                onlyBetas.AddRange(pim.Where(v => v.IsBeta));
                Assert.Null(onlyBetas.GetNewest(false));
                Assert.Null(apps.FindAppInfo("ic32upd"));
            }
        }

        [Fact]
        public void GetNewestVersions_ThrowsWhenTheServerIsUnreachable()
        {
            Assert.ThrowsAny<WebException>(() => UpdateChecker.GetNewestVersions(false));
        }

        [Fact]
        public async Task ChangeLogDirectorySource_FindsNamesAndReadsTheChangeLogs()
        {
            // Names come from the file name: changes.txt gives "changes", and "Tool Changelog.txt"
            // in a subfolder gives "Tool"; notes.txt is not a changelog.
            AddFile("app/changes.txt", System.Text.Encoding.UTF8.GetBytes("1.1: faster"));
            AddFile("app/sub/Tool Changelog.txt", System.Text.Encoding.UTF8.GetBytes("2.0: new"));
            AddFile("app/notes.txt", new byte[] { 65 });

            using (var source = new ChangeLogDirectorySource(Path.Combine(root, "app")))
            {
                Assert.True(source.HasFiles);
                var logs = source.GetChangeLogs().OrderBy(l => l.Name).ToList();
                Assert.Equal(new[] { "changes", "Tool" }, logs.Select(l => l.Name));

                // Content loads lazily: Item is still null at first, and the loop waits up to
                // about 5 seconds for it.
                var content = ((ChangeLogStream)logs[1]).Content;
                Assert.Null(content.Item);
                for (var i = 0; i < 200 && !content.ItemIsLoaded; i++)
                {
                    await Task.Delay(25);
                }
                Assert.Equal("2.0: new", content.Value);
            }
            // A folder holding only a non-changelog file reports no files.
            AddFile("other/notes.txt", new byte[] { 65 });
            using (var none = new ChangeLogDirectorySource(Path.Combine(root, "other")))
            {
                Assert.False(none.HasFiles);
            }
        }
    }
}
