/*
 * Tests the about-box data read from this test assembly's attributes and the two CSV writers,
 * which write to a StringWriter. The metadata and trademark attributes in this file set the values
 * the first test expects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using de.BrileTia.Core.Mapper;
using de.BrileTia.Core.UI.Dialogs;
using de.BrileTia.Metro.Dialogs;
using Xunit;

[assembly: AssemblyMetadata("Repository", "QuariRia")]
[assembly: AssemblyTrademark("   ")]

namespace QuariRia.Tests.Dialogs
{
    public class AboutAndExportTests
    {
        [Fact]
        public void AboutAssembly_ListsCompanyVersionAndMetadata()
        {
            var about = new AboutAssembly(typeof(AboutAndExportTests).Assembly);
            var infos = about.Infos.ToList();

            // Expects the company and file version that the test assembly is built with.
            var company = Assert.Single(infos.OfType<AboutAssemblyInfoFromAttribute<AssemblyCompanyAttribute>>());
            Assert.Equal("Test Company", company.Value);
            var version = Assert.Single(infos.OfType<AboutAssemblyInfoFromAttribute<AssemblyFileVersionAttribute>>());
            Assert.Equal("1.0.0.0", version.Value);
            var metadata = Assert.Single(infos.OfType<AboutAssemblyInfoFromAssemblyMetadataAttribute>(), i => i.Name == "Repository");
            Assert.Equal("QuariRia", metadata.Value);
            // The trademark attribute in this file holds only blanks, so it is left out of the
            // list.
            Assert.Empty(infos.OfType<AboutAssemblyInfoFromAttribute<AssemblyTrademarkAttribute>>());

            Assert.Equal("QuariRia.Tests", about.Product);
            Assert.Null(about.License);
            // Compared with the xUnit assembly, this assembly sorts first.
            Assert.True(about.CompareTo(new AboutAssembly(typeof(FactAttribute).Assembly)) < 0);
        }

        private class Article
        {
            public string Name { get; set; }
            public int Stock { get; set; }
        }

        /// <summary>
        /// Returns the same Values dictionary for every GetValues call. The other members return
        /// nothing.
        /// </summary>
        private class Row : IMappable
        {
            public Dictionary<string, object> Values = new Dictionary<string, object>();
            public string GetTableName() => "rows";
            public void Map(ColumnValueSource source) { }
            public void Map(ColumnValueSource source, MapConversionFlags flags) { }
            public Dictionary<string, object> GetValues(bool includePrimaryKeys = false) => Values;
            public Dictionary<string, object> GetValues(MapConversionFlags flags, bool includePrimaryKeys = false) => Values;
            public Dictionary<string, object> GetPrimaryValues() => null;
            public Dictionary<string, object> GetPrimaryValues(MapConversionFlags flags) => null;
        }

        [Fact]
        public void CSVExport_WritesAHeaderAndQuotesFieldsThatNeedIt()
        {
            var writer = new StringWriter();
            // With '\0' as the separator the header is written with ';'. The name contains ';' and
            // quotes, so the whole field is quoted and each inner quote doubled.
            CSVExportDialog.Write(writer, new[] { new Article { Name = "Nut; 6\" \"M6\"", Stock = 10 }, new Article { Name = "Bolt", Stock = 0 } }, '\0');
            // Every row ends with NewLine, so the split leaves an empty last element.
            Assert.Equal(new[] { "Name;Stock", "\"Nut; 6\"\" \"\"M6\"\"\";10", "Bolt;0", "" }, writer.ToString().Split(new[] { writer.NewLine }, System.StringSplitOptions.None));

            writer = new StringWriter();
            var first = new Row { Values = { ["id"] = 1, ["text"] = "a,b" } };
            var second = new Row { Values = { ["id"] = 2, ["extra"] = "line\nbreak" } };
            // Columns are the keys of all rows in the order first seen: id, text, extra. A missing
            // value is written empty, and values holding the separator or a line break are quoted.
            CSVExportDialog.WriteMappable(writer, new[] { first, second }, ',');
            Assert.Equal("id,text,extra" + writer.NewLine + "1,\"a,b\"," + writer.NewLine + "2,,\"line\nbreak\"" + writer.NewLine, writer.ToString());
        }
    }
}
