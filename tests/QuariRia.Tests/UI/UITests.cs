/*
 * Tests three UI helpers: reading a saved window-state XML file, the background loader AsyncLazy,
 * and a search list that reloads when its search text changes. The assembly attribute registers
 * TabsHandler so that the two state element types named in its members can be resolved while the
 * XML is deserialized. The async tests share Until, which polls from the test thread while the
 * loads run elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using de.BrileTia.Core.UI;
using de.BrileTia.UI;
using de.BrileTia.UI.SaveWindowState;
using de.BrileTia.UI.SaveWindowState.PredefinedElements;
using Xunit;

[assembly: StateElementHandler(typeof(QuariRia.Tests.UI.UITests.TabsHandler))]

namespace QuariRia.Tests.UI
{
    public class UITests
    {
        /// <summary>
        /// Polls every 25 ms for at most 200 rounds (about 5 seconds), then asserts once more, so a
        /// condition that never holds fails the test instead of hanging it.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Registered as the program registers its handlers; the library's own target
        /// PresentationFramework types, which Mono cannot load.
        /// </summary>
        internal sealed class TabsHandler : IStateElementHandler
        {
            /// <summary>
            /// Only the element types matter here: they match the xsi:type names in the XML below;
            /// the other members do nothing because the test only reads a file.
            /// </summary>
            public Type StateElementType => typeof(TabControlStateElement);
            public Type TargetType => typeof(DependencyObject);
            public IEnumerable<Type> GetAllChildStateElementTypes() => new[] { typeof(ToggleButtonStateElement) };
            public StateElement Get(DependencyObject obj) => null;
            public string GetID(DependencyObject item) => null;
            public void Restore(DependencyObject obj, StateElement data) { }
        }

        [Fact]
        public void SaveWindowStates_ReadsASavedFileWithTheRegisteredElementTypes()
        {
            // The program's SQL script dialog registers its additional data type the same way.
            XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(List<string>));
            // The file is deleted before the asserts run, so a failed assert leaves no file
            // behind.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, @"<WindowStates xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <Elements>
    <StateElement xsi:type=""TabControlStateElement"" Key=""TabControlStateElement/tabs"" SelectedTabIndex=""2"" />
    <StateElement xsi:type=""ToggleButtonStateElement"" Key=""ToggleButtonStateElement/expand""><IsChecked xsi:nil=""true"" /></StateElement>
  </Elements>
  <Additional xsi:type=""ArrayOfString""><string>a.sql</string><string>b.sql</string></Additional>
</WindowStates>");

            StateObject read;
            using (var stream = File.OpenRead(file))
            {
                read = SaveWindowStates.Serializer.Deserialize(stream);
            }
            File.Delete(file);

            // The asserts also check that the elements keep the order they have in the file.
            Assert.Equal(new[] { "a.sql", "b.sql" }, (List<string>)read.Additional);
            Assert.Equal(2, Assert.IsType<TabControlStateElement>(read.Elements[0]).SelectedTabIndex);
            Assert.Equal("TabControlStateElement/tabs", read.Elements[0].Key);
            // An xsi:nil IsChecked element is expected to be read as null.
            Assert.Null(Assert.IsType<ToggleButtonStateElement>(read.Elements[1]).IsChecked);
        }

        /// <summary>
        /// The loader blocks until the test releases it, so a load on the reading thread would hang.
        /// </summary>
        [Fact]
        public async Task AsyncLazy_LoadsOnceInTheBackground()
        {
            var calls = 0;
            var release = new ManualResetEventSlim();
            var loadingChanges = new List<bool>();
            var lazy = new AsyncLazy<int?>(() => { Interlocked.Increment(ref calls); release.Wait(); return 42; });
            // The event may fire on the loading thread, so the list is locked on both write and
            // read.
            lazy.IsLoadingChanged += (s, e) => { lock (loadingChanges) loadingChanges.Add(e.Value); };

            Assert.Null(lazy.Item);
            Assert.True(lazy.IsLoading);
            Assert.Null(lazy.Value);
            Assert.False(lazy.CanClear);
            release.Set();
            await Until(() => lazy.ItemIsLoaded);

            Assert.False(lazy.IsLoading);
            Assert.Equal(42, lazy.Item);
            Assert.Equal(1, calls);
            // Exactly one change to true and one back to false is expected for the single load.
            lock (loadingChanges) Assert.Equal(new[] { true, false }, loadingChanges.ToArray());

            // Clear drops the value; reading Item through the interface starts a new load, which
            // ends at once because release is already set, making calls 2.
            lazy.Clear();
            Assert.Null(((IAsyncLazy)lazy).Item);
            await Until(() => lazy.ItemIsLoaded);
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task AsyncLazy_AFailedLoadEndsWithTheDefaultValue()
        {
            // The test expects the exception to be swallowed: the load counts as finished and Item
            // stays at the default null.
            var lazy = new AsyncLazy<string>(() => throw new IOException("gone"));
            Assert.Null(lazy.Item);
            await Until(() => lazy.ItemIsLoaded);
            Assert.Null(lazy.Item);
            Assert.False(lazy.IsLoading);
        }

        private sealed class Names : SearchableItemsList<string, string>
        {
            /// <summary>
            /// Interlocked because LoadItems may run off the test thread.
            /// </summary>
            public int Loads;
            public Exception Error;
            public string[] Source = { "Anna", "Bert", "Bea" };
            public readonly List<Exception> Errors = new List<Exception>();

            protected override ObservableCollection<string> LoadItems(CancellationToken token, out long totalItemsCount)
            {
                Interlocked.Increment(ref Loads);
                // Once Error is set, every later load throws it.
                if (Error != null) throw Error;
                totalItemsCount = 0;
                // A null SearchText matches every name; a prefix such as "B" keeps Bert and Bea.
                return new ObservableCollection<string>(Source.Where(n => SearchText == null || n.StartsWith(SearchText)));
            }

            /// <summary>
            /// Collects the reported errors so the test can check that each error was reported
            /// once.
            /// </summary>
            protected override void OnLoadError(Exception ex) => Errors.Add(ex);
        }

        [Fact]
        public async Task SearchableItemsList_LoadsReloadsAndReportsErrors()
        {
            var list = new Names();
            await Until(() => list.Items != null);
            Assert.Equal(new[] { "Anna", "Bert", "Bea" }, list.Items);
            Assert.False(list.IsLoading);

            // Changing SearchText starts a reload with the new filter.
            list.SearchText = "B";
            await Until(() => list.Items != null);
            Assert.Equal(new[] { "Bert", "Bea" }, list.Items);

            list.Error = new InvalidOperationException("database down");
            list.SearchText = "A";
            // The error is reported after the empty list is published.
            await Until(() => list.Items != null && list.Errors.Count > 0);
            Assert.Empty(list.Items);
            Assert.Same(list.Error, Assert.Single(list.Errors));
            // Three loads: the first, the one for "B" and the failing one for "A".
            Assert.Equal(3, list.Loads);
        }
    }
}
