/*
 * Tests which quick-view columns a type gives, their order, their captions and whether they can be
 * edited.
 */
using System.Linq;
using de.BrileTia.Core;
using de.BrileTia.Metro.Dialogs;
using Xunit;

namespace QuariRia.Tests.Dialogs
{
    public class TableResultColumnsTests
    {
        private class Script
        {
            [QUickViewHide]
            public string ConnectionString { get; set; }

            [QuickViewOrder(2)]
            [LSDescription("Description")]
            public string Text { get; set; }

            public string Unordered { get; set; }

            [QuickViewOrder(0)]
            [LSDescription("Execute")]
            public bool Execute { get; set; }

            [QuickViewOrder(1)]
            public string FileName { get; }
        }

        [Fact]
        public void Columns_AreOrderedHiddenCaptionedAndEditableOnlyWhenAsked()
        {
            // What TableResultDialog<Script>.GetColumns gives; the dialog itself needs WPF.
            var columns = QuickViewColumn.For(typeof(Script), new[] { nameof(Script.Execute), nameof(Script.FileName) });

            // Ordered properties come first by order number, then the unordered one. The hidden
            // ConnectionString is left out, and the caption is the description if one is given,
            // else the property name.
            Assert.Equal(new[] { "Execute", "FileName", "Description", "Unordered" }, columns.Select(c => c.Caption));
            // Execute alone is editable: it is named and has a setter. FileName is named but has
            // no setter, and the other two are not named.
            Assert.Equal(new[] { false, true, true, true }, columns.Select(c => c.IsReadOnly));
        }
    }
}
