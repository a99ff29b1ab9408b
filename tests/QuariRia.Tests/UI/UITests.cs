using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using de.BrileTia.Core.UI;
using de.BrileTia.Metro.Controls;
using de.BrileTia.UI;
using de.BrileTia.UI.SaveWindowState;
using de.BrileTia.UI.SaveWindowState.PredefinedElements;
using Xunit;

namespace QuariRia.Tests.UI
{
    public class UITests
    {
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }
            Assert.True(condition());
        }

        [Fact]
        public void XMLSaveWindowStatesSerializer_RoundTripsElementsAndAdditionalData()
        {
            // The window element's WindowState lives in PresentationFramework, which Mono lacks.
            XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(TabControlStateElement));
            XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(ToggleButtonStateElement));
            XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(BoolValueStateElement));
            XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(DateTimeRangePickerStateElement));
            XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(List<string>));
            var states = new StateObject { Additional = new List<string> { "a.sql", "b.sql" } };
            states.Elements.Add(new TabControlStateElement { Key = "TabControlStateElement/tabs", SelectedTabIndex = 2 });
            states.Elements.Add(new ToggleButtonStateElement { Key = "ToggleButtonStateElement/expand", IsChecked = null });
            states.Elements.Add(new BoolValueStateElement { Key = "BoolValueStateElement/menu", Value = false });
            states.Elements.Add(new DateTimeRangePickerStateElement { Key = "DateTimeRangePickerStateElement/range", StartDate = new DateTime(2026, 1, 31) });

            var serializer = new XMLSaveWindowStatesSerializer();
            var stream = new MemoryStream();
            serializer.Serialize(stream, states);
            stream.Position = 0;
            var read = serializer.Deserialize(stream);

            Assert.Equal(".xml", serializer.FileExtension);
            Assert.Equal(new[] { "a.sql", "b.sql" }, (List<string>)read.Additional);
            Assert.Equal(2, Assert.IsType<TabControlStateElement>(read.Elements[0]).SelectedTabIndex);
            Assert.Equal("TabControlStateElement/tabs", read.Elements[0].Key);
            Assert.Null(Assert.IsType<ToggleButtonStateElement>(read.Elements[1]).IsChecked);
            Assert.False(Assert.IsType<BoolValueStateElement>(read.Elements[2]).Value);
            var range = Assert.IsType<DateTimeRangePickerStateElement>(read.Elements[3]);
            Assert.Equal(new DateTime(2026, 1, 31), range.StartDate);
            Assert.Null(range.EndDate);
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
            lock (loadingChanges) Assert.Equal(new[] { true, false }, loadingChanges.ToArray());

            lazy.Clear();
            Assert.Null(((IAsyncLazy)lazy).Item);
            await Until(() => lazy.ItemIsLoaded);
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task AsyncLazy_AFailedLoadEndsWithTheDefaultValue()
        {
            var lazy = new AsyncLazy<string>(() => throw new IOException("gone"));
            Assert.Null(lazy.Item);
            await Until(() => lazy.ItemIsLoaded);
            Assert.Null(lazy.Item);
            Assert.False(lazy.IsLoading);
        }

        private sealed class Names : SearchableItemsList<string, string>
        {
            public int Loads;
            public Exception Error;
            public string[] Source = { "Anna", "Bert", "Bea" };
            public readonly List<Exception> Errors = new List<Exception>();

            protected override ObservableCollection<string> LoadItems(CancellationToken token, out long totalItemsCount)
            {
                Interlocked.Increment(ref Loads);
                if (Error != null) throw Error;
                var found = Source.Where(n => SearchText == null || n.StartsWith(SearchText)).ToList();
                totalItemsCount = found.Count;
                return new ObservableCollection<string>(found);
            }

            protected override void OnLoadError(Exception ex) => Errors.Add(ex);
        }

        [Fact]
        public async Task SearchableItemsList_LoadsReloadsAndReportsErrors()
        {
            var list = new Names();
            await Until(() => list.Items != null);
            Assert.Equal(new[] { "Anna", "Bert", "Bea" }, list.Items);
            Assert.False(list.IsLoading);

            list.SearchText = "B";
            await Until(() => list.Items != null);
            Assert.Equal(new[] { "Bert", "Bea" }, list.Items);
            Assert.Equal(2, list.TotalItemsCount);

            list.Error = new InvalidOperationException("database down");
            list.Items = null;
            await Until(() => list.Items != null);
            Assert.Empty(list.Items);
            Assert.Same(list.Error, Assert.Single(list.Errors));
            Assert.Equal(3, list.Loads);

            ((IItemsList)list).SelectedItem = "Bea";
            Assert.Equal("Bea", list.SelectedItem);
        }
    }
}
