using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using de.BrileTia.Core.UI;
using de.BrileTia.UI;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Describes one list column: a header, either a display binding or a cell template, and an
    /// optional sort property name.
    /// </summary>
    public class AuswahlBaseColumnInfo
    {
        public AuswahlBaseColumnInfo()
        {
        }
        /// <summary>
        /// A property path string becomes a Binding on that path.
        /// </summary>
        public AuswahlBaseColumnInfo(object header , string displayMemberBindingProperty) : this(header, new Binding(displayMemberBindingProperty))
        {
        }
        public AuswahlBaseColumnInfo(object header, BindingBase displayMemberBinding)
        {
            Header = header;
            DisplayMemberBinding = displayMemberBinding;
        }
        public AuswahlBaseColumnInfo(object header, FrameworkElementFactory factory) : this(header, new DataTemplate() { VisualTree = factory})
        {
        }
        public AuswahlBaseColumnInfo(object header, DataTemplate cellTemplate)
        {
            Header = header;
            CellTemplate = cellTemplate;
        }

        public DataTemplate CellTemplate { get; set; }
        public BindingBase DisplayMemberBinding { get; set; }
        public object Header { get; set; }
        public string SortPropertyName { get; set; }

        public GridViewColumn ToGridViewColumn()
        {
            return ToGridViewColumn(null);
        }
        /// <summary>
        /// With a contentBinding, the cell is wrapped in an outer ContentControl whose content
        /// comes from that binding, and the column's own binding or template is applied to that
        /// object instead of the row. For example, a contentBinding of "Customer" and a display
        /// binding of "Name" show row.Customer.Name. The display binding is moved into an inner
        /// template and cleared, because a GridViewColumn that has a DisplayMemberBinding does not
        /// use CellTemplate.
        /// </summary>
        public GridViewColumn ToGridViewColumn(BindingBase contentBinding)
        {
            var displayMemberBinding = DisplayMemberBinding;
            var cellTemplate = CellTemplate;
            // CellTemplate wins, since a GridViewColumn with DisplayMemberBinding ignores it.
            if (cellTemplate != null)
            {
                displayMemberBinding = null;
            }

            if (contentBinding != null)
            {
                var outerFactory = new FrameworkElementFactory(typeof(ContentControl));

                outerFactory.SetBinding(ContentControl.ContentProperty, contentBinding);
                outerFactory.SetValue(ContentControl.NameProperty, "outerCC");

                if (cellTemplate != null)
                {
                    outerFactory.SetValue(ContentControl.ContentTemplateProperty, cellTemplate);
                }
                else if (displayMemberBinding != null)
                {
                    var innerFactory = new FrameworkElementFactory(typeof(ContentControl));

                    innerFactory.SetBinding(ContentControl.ContentProperty, displayMemberBinding);
                    var innerTT = new DataTemplate { VisualTree = innerFactory };

                    outerFactory.SetValue(ContentControl.ContentTemplateProperty, innerTT);

                    displayMemberBinding = null;
                }

                cellTemplate = new DataTemplate() { VisualTree = outerFactory };
            }
            var res = new GridViewColumn() { Header = Header, DisplayMemberBinding = displayMemberBinding, CellTemplate = cellTemplate };
            if (SortPropertyName != null)
            {
                // A sort property name is attached only when one is set.
                res.SetGridColumnSortPropertyName(SortPropertyName);
            }

            return res;
        }
    }
    /// <summary>
    /// Base for the settings that a selection dialog receives: the searchable view model, the
    /// column set, the selected value path, optional styles and an optional filter element. Filter
    /// settings are saved and restored only through that element.
    /// </summary>
    public abstract class AuswahlInfos: IAuswahlInfos
    {
        private UIElement _FilterElement;

        public abstract System.Collections.Generic.IEnumerable<AuswahlBaseColumnInfo> GetColumns();

        public AuswahlInfos(ISearchableItemsList vmodel)
        {
            this.ViewModel = vmodel;
        }

        public abstract string SelectedValuePath { get; }

        /// <summary>
        /// The filter element is created on first access and then reused. If GetNewFilterElement
        /// returns null, it is called again on every access.
        /// </summary>
        public UIElement FilterElement => _FilterElement ?? (_FilterElement = this.GetNewFilterElement());

        public virtual Style ListViewStyle { get; }

        public virtual Style TextBoxStyle { get; }

        public ISearchableItemsList ViewModel { get; }

        /// <summary>
        /// The view model's search text; setting it loads the matching items.
        /// </summary>
        public string SearchText
        {
            get => this.ViewModel.SearchText;
            set => this.ViewModel.SearchText = value;
        }

        /// <summary>
        /// Returns null when there is no filter element or when the element does not implement
        /// IAuswahlInfoFilterSettings.
        /// </summary>
        internal object GetWindowSettings()
        {
            if (this.FilterElement is IAuswahlInfoFilterSettings settings)
            {
                return settings.GetSettings();
            }
            return null;
        }
        /// <summary>
        /// Does nothing unless the filter element implements IAuswahlInfoFilterSettings.
        /// </summary>
        internal void RestoreWindowSettings(object obj)
        {
            if (this.FilterElement is IAuswahlInfoFilterSettings settings)
            {
                settings.RestoreSettings(obj);
            }
        }

        protected virtual UIElement GetNewFilterElement()
        {
            return null;
        }
    }
}
