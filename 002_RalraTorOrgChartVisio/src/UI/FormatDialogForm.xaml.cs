/*
 * Shows a field and box styling editor over a FormatApplier's FormattingSet and writes the result
 * back to the org chart in the scope chosen in the combo box. DataSource splits the set's text
 * fields into the fields placed in the box and the fields left available, and the dialog's lists
 * bind to those two collections. Toolbar edits change the bound TextFieldFormat objects and the
 * BoxFormatting value directly. Apply and OK rebuild a FormattingSet from both lists through
 * _setOutputVariables, compare it with the last applied or original snapshot, and call
 * ApplyFormattingToShapes only when something differs. Context menu items copy one field's
 * character and paragraph style onto others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Collections.ObjectModel;

using RalraTor.OrgChart.CustomControls;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Format;
using RalraTor.OrgChart.Visio.View;
using RalraTor.OrgChart.Visio.UI;

namespace RalraTor.OrgChart.Visio.UI
{
    /// <summary>
    /// Serves as the dialog's DataContext, holding the same TextFieldFormat objects that the
    /// FormattingSet holds, so edits made through the lists reach the set's entries.
    /// </summary>
    public class DataSource
    {
        public ObservableCollection<TextFieldFormat> MasterItems { get; set; }
        public ObservableCollection<TextFieldFormat> ShapeItems { get; set; }

        /// <summary>
        /// Mapped fields keep their order in the set, and unmapped fields are sorted by Label. For
        /// example, Name (mapped), Title and Dept (unmapped) give ShapeItems [Name] and MasterItems
        /// [Dept, Title].
        /// </summary>
        public DataSource(FormattingSet fms)
        {
            List<TextFieldFormat> lst = new List<TextFieldFormat>();
            this.ShapeItems = new ObservableCollection<TextFieldFormat>();
            foreach (TextFieldFormat tff in fms)
            {
                if (tff.IsMapped)
                    this.ShapeItems.Add(tff);
                else
                    lst.Add(tff);
            }
            this.MasterItems = new ObservableCollection<TextFieldFormat>();
            lst = lst.OrderBy(f => f.Label).ToList();
            foreach (TextFieldFormat tff in lst)
            {
                this.MasterItems.Add(tff);
            }
        }
    }

    /// <summary>
    /// Interaction logic for FormatDialogForm.xaml
    /// </summary>
    public partial class FormatDialogForm : Window
    {
        /// <summary>
        /// The default comes from BoxFormat.Default(), but the constructor always replaces it with
        /// the applier's box formatting, which BoxToolbar binds to.
        /// </summary>
        public static readonly DependencyProperty BoxFormattingProperty = DependencyProperty.Register("BoxFormatting", typeof(BoxFormat),
                                           typeof(FormatDialogForm), new FrameworkPropertyMetadata(BoxFormat.Default()));

        /// <summary>
        /// Set by any change of the Apply to combo box and cleared after a successful apply. When
        /// set, an apply runs even if no style changed.
        /// </summary>
        private bool _applyToScopeChanged = false;

        /// <summary>
        /// Snapshot taken before any edits. It is the baseline for the first change check, until
        /// _lastAppliedFields exists.
        /// </summary>
        private FormattingSet _originalFormatting = null;
        private FormatApplier _fmtapplier = null;
        private FormattingSet _fms = null;
        private FormattingSet _newFields = null;
        /// <summary>
        /// Copy of what was last sent to the applier, so later applies are compared with that state
        /// rather than with the original.
        /// </summary>
        private FormattingSet _lastAppliedFields = null;
        private OwPositionShapes _opshps = null;
        private OwDocument _currentDocument;
        /// <summary>
        /// The "Match:" items currently added to the field context menu. A non-empty list means the
        /// menu is already populated.
        /// </summary>
        private List<MenuItem> _addedMenuItems = null;
        /// <summary>
        /// Becomes true once an apply has actually reached ApplyFormattingToShapes. Skipped
        /// no-change applies leave it unchanged.
        /// </summary>
        public bool FormattingApplied { get; private set; }

        /// <summary>
        /// 0 == please apply to 'Selected Shape'
        /// 1 == please apply to 'Selected Shapes'
        /// 2 == please apply to 'All Shapes on Page'
        /// </summary>
        public int ApplyToPrimSelPage { get; set; }

        /// <summary>
        /// Box formatting and border format
        /// </summary>
        public BoxFormat BoxFormatting
        {
            get
            {
                return (BoxFormat)GetValue(BoxFormattingProperty);
            }
            set
            {
                SetValue(BoxFormattingProperty, value);
            }
        }

        /// <summary>
        /// Null until Apply or OK first runs _setOutputVariables, then holds the most recently
        /// built set.
        /// </summary>
        public FormattingSet NewFieldMappings
        {
            get
            {
                return _newFields;
            }
        }

        public FormatDialogForm(  OwDocument currentDocument
                                , OwPositionShapes opshps
                                , FormatApplier fmtapplier
                                , bool isPhotoFieldMapped
                                , bool areGridFieldsMapped)
        {
            InitializeComponent();

            this.FormattingApplied = false;
            _currentDocument = currentDocument;
            _opshps = opshps;
            _fmtapplier = fmtapplier;
            // The dependency property holds the applier's own BoxFormatting object, so toolbar
            // edits change that object.
            this.SetValue(BoxFormattingProperty, fmtapplier.FormatSet.BoxFormatting);

            _fms = fmtapplier.FormatSet;
            // Taken before the DataSource exists, so the baseline reflects the state before any
            // edit in the dialog.
            _originalFormatting = fmtapplier.FormatSet.GetCopy();

            // create new dataSource based off of fmtapplier.FormatSet
            DataSource dataSource = new DataSource(_fms);
            this.DataContext = dataSource;

            this.BoxToolbar.ShowPhotoDisplay = isPhotoFieldMapped;
            this.BoxToolbar.ShowGridCheckBox = areGridFieldsMapped;
            // Two or more shapes default to "Selected Shapes", otherwise to "This Shape".
            // InitializeComponent has already wired SelectionChanged, so this assignment also sets
            // _applyToScopeChanged, and the first Apply or OK always applies.
            this.ApplyToComboBox.SelectedIndex = (opshps.Count > 1) ? 1 : 0;

            this.Title = Resource.GetText_FormatDialogForm_Title;
            txtApplyTo.Text = Resource.GetText_FormatDialogForm_ApplyTo;
            label1.Content = Resource.GetText_FormatDialogForm_AvailableFields;
            ApplyButton.Content = Resource.GetText_FormatDialogForm_Apply;
            CancelButton.Content = Resource.GetText_FormatDialogForm_Cancel;
            cboItemDivision.Content = Resource.GetText_FormatDialogForm_ItemDivision;
            cboItemDocument.Content = Resource.GetText_FormatDialogForm_ItemDocument;
            cboItemPage.Content = Resource.GetText_FormatDialogForm_ItemPage;
            cboItemSelectedShapes.Content = Resource.GetText_FormatDialogForm_ItemSelectedShapes;
            cboItemThisShape.Content = Resource.GetText_FormatDialogForm_ItemThisShape;
        }

        private void PositionShapeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled keeps this selection change from reaching handlers on
            // enclosing elements.
            e.Handled = true;
        }

        /// <summary>
        /// If the user clicked on a field (a text block or a list box),
        /// the user gets the FieldFormatToolbar.
        /// Otherwise, the user gets the BoxFormatToolbar.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Type t = e.OriginalSource.GetType();
            if ((t == typeof(TextBlock)) || (t == typeof(ListBox)))
            {
                this.BoxToolbar.Visibility = System.Windows.Visibility.Collapsed;
                this.TextFieldToolbar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.BoxToolbar.Visibility = System.Windows.Visibility.Visible;
                this.TextFieldToolbar.Visibility = System.Windows.Visibility.Collapsed;
                // Clearing the selection also empties TextFieldToolbar's DataContext, because that
                // DataContext is bound to this list's SelectedItem.
                this.PositionShapeListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Maps the combo box index, in the order its items are declared, to a scope. An index of
        /// -1 or any unlisted value falls back to SelectedShape.
        /// </summary>
        private SelectionScope _getSelectionScope()
        {
            Query query = new Query(alwaysTrue: true);
            SelectionScope scope = null;

            int selectedIndex = this.ApplyToComboBox.SelectedIndex;
            switch (selectedIndex)
            {
                case 0:
                    scope = new SelectionScope(SelectionScope.ScopeTypes.SelectedShape, query);
                    break;
                case 1:
                    scope = new SelectionScope(SelectionScope.ScopeTypes.SelectedShapes, query);
                    break;
                case 2:
                    scope = new SelectionScope(SelectionScope.ScopeTypes.Division, query);
                    break;
                case 3:
                    scope = new SelectionScope(SelectionScope.ScopeTypes.Page, query);
                    break;
                case 4:
                    scope = new SelectionScope(SelectionScope.ScopeTypes.Document, query);
                    break;
                default:
                    scope = new SelectionScope(SelectionScope.ScopeTypes.SelectedShape, query);
                    break;
            }
            return scope;
        }

        /// <summary>
        /// _setOutputVariables must run first because it rebuilds _newFields from the current lists
        /// and toolbar state.
        /// </summary>
        private void _applyFormatting()
        {
            this._setOutputVariables();

            // default value for hasFormattingChanged == true
            bool hasFormattingChanged = true;
            if (_lastAppliedFields == null)
            {
                hasFormattingChanged = this._hasFormattingChanged(_originalFormatting, _newFields);
            }
            else
            {
                hasFormattingChanged = this._hasFormattingChanged(_lastAppliedFields, _newFields);
            }
            // Returning here leaves FormattingApplied and the snapshot unchanged.
            if (!hasFormattingChanged && !_applyToScopeChanged)
                return;

            SelectionScope scope = this._getSelectionScope();
            _fmtapplier.ApplyFormattingToShapes(_currentDocument, _opshps, scope, _newFields);

            this.FormattingApplied = true;
            // The snapshot is a copy, because the bound objects in _newFields keep changing as the
            // user goes on editing.
            _lastAppliedFields = _newFields.GetCopy();
            _applyToScopeChanged = false;
        }

        /// <summary>
        /// Compares the two sets position by position, so the same fields in a different order
        /// count as a change. A null on either side, a different count, differing box formatting,
        /// or a type mismatch at any index also counts as a change. Entries that are not
        /// TextFieldFormat are equal whenever their types match.
        /// </summary>
        private bool _hasFormattingChanged(FormattingSet ffsCurrent, FormattingSet ffsNew)
        {
            if (ffsCurrent == null) return true;
            if (ffsNew == null) return true;
            if (ffsCurrent.Count != ffsNew.Count) return true;

            if (!ffsCurrent.BoxFormatting.Equals(ffsNew.BoxFormatting))
                return true;

            int ndx = 0;
            foreach (FieldFormatBase ffb in ffsCurrent)
            {
                // The count check above guarantees that this index exists in ffsNew.
                FieldFormatBase newfield = ffsNew[ndx];
                Type t1 = ffb.GetType();
                Type t2 = newfield.GetType();
                if (t1 != t2) return true;

                if (typeof(TextFieldFormat) == t1)
                {
                    TextFieldFormat tff1 = ffb as TextFieldFormat;
                    TextFieldFormat tff2 = newfield as TextFieldFormat;
                    if ((tff1 != null) & (tff2 != null))
                    {
                        if (!tff1.Equals(tff2))
                            return true;
                    }
                }
                ++ndx;
            }

            return false;
        }

        /// <summary>
        /// Sets ApplyToPrimSelPage to 1 for "Selected Shapes", to 2 for "Page", and to 0 for every
        /// other index, including Division and Document. It then builds a new set holding the same
        /// field objects, mapped ones first and then available ones.
        /// </summary>
        private void _setOutputVariables()
        {
            int i = ApplyToComboBox.SelectedIndex;
            this.ApplyToPrimSelPage = 0;
            if (i == 1)
                this.ApplyToPrimSelPage = 1;
            if (i == 3)
                this.ApplyToPrimSelPage = 2;
            DataSource dataSource = (DataSource)this.DataContext;
            FormattingSet newFields = new FormattingSet();
            newFields.Width = _fms.Width;
            newFields.Height = _fms.Height;
            newFields.BoxFormatting.PhotoSize = _fms.BoxFormatting.PhotoSize;
            newFields.BoxFormatting.HadPhoto = _fms.BoxFormatting.HadPhoto;

            foreach (TextFieldFormat tff in dataSource.ShapeItems)
            {
                // A field's mapped flag follows the list it sits in now, so a field moved between
                // the lists is reclassified here.
                tff.IsMapped = true;
                newFields.Add(tff);
            }
            foreach (TextFieldFormat tff in dataSource.MasterItems)
            {
                tff.IsMapped = false;
                newFields.Add(tff);
            }
            newFields.BoxFormatting = this.BoxFormatting;
            newFields.BoxFormatting.ShowGrid = this.BoxFormatting.ShowGrid;

            this._newFields = newFields;
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            _applyFormatting();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The result is true whenever OK is pressed, even if _applyFormatting then finds
            // nothing to change.
            this.DialogResult = true;
            _applyFormatting();
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ThisFormatDialogForm_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.PositionShapeListBox.SelectedIndex == -1)
            {
                this.TextFieldToolbar.Visibility = System.Windows.Visibility.Collapsed;
                this.BoxToolbar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.TextFieldToolbar.Visibility = System.Windows.Visibility.Visible;
                this.BoxToolbar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the style of the field stored in the clicked item's Tag onto the currently
        /// selected field, which is the reverse direction of "Match All Fields".
        /// </summary>
        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null) return;

            if (mi.Tag == null) return;
            TextFieldFormat tffmatch = mi.Tag as TextFieldFormat;
            if (tffmatch == null) return;

            TextFieldFormat tffSelected = this.PositionShapeListBox.SelectedItem as TextFieldFormat;
            if (tffSelected == null) return;

            this._matchTextFieldStyles(tffmatch, tffSelected);

            // Removing the items here, as well as on Closed, lets the next opening rebuild the
            // list for whichever field is then selected.
            this._removeContextMenuItems(mi.ContextMenu);
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // if we already have loaded our Target Fields list, then get out
            if ((this._addedMenuItems != null) && (_addedMenuItems.Count > 0))
                return;

            // if no item is selected, then get out.
            if (PositionShapeListBox.SelectedIndex < 0)
                return;

            // if there are only 0 or 1 items in the list, then get out.
            if (this.PositionShapeListBox.Items.Count < 2)
                return;

            TextFieldFormat tffSelected = this.PositionShapeListBox.SelectedItem as TextFieldFormat;
            if (tffSelected == null) return;

            ContextMenu cm = sender as ContextMenu;
            object objSelected = this.PositionShapeListBox.SelectedItem;

            // go through the list and add the fields that the user can match
            // other than the selected item.

            this._addedMenuItems = new List<MenuItem>();

            // go through the choosen list of fields
            foreach (object item in this.PositionShapeListBox.Items)
            {
                // Reference comparison skips only the selected object itself, so a field never
                // gets an item for matching itself.
                if (item == objSelected) continue;

                TextFieldFormat tffMatch = item as TextFieldFormat;
                if (tffMatch == null) continue;

                MenuItem mi = new MenuItem();
                mi.Header = "Match: " + tffMatch.Label;
                mi.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                mi.Click += new RoutedEventHandler(ContextMenuItem_Click);
                // The Tag carries the source field to ContextMenuItem_Click.
                mi.Tag = tffMatch;
                this._addedMenuItems.Add(mi);
            }

            foreach(MenuItem mi in this._addedMenuItems)
            {
                cm.Items.Add(mi);
            }
        }

        private void FieldContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            this._removeContextMenuItems(cm);

        }
        /// <summary>
        /// Handles "Match All Fields", which copies the selected field's style to every other field
        /// in the placed list. It needs a selection and at least two items.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (PositionShapeListBox.SelectedIndex < 0)
                return;

            if (this.PositionShapeListBox.Items.Count < 2)
                return;

            object objSelected = this.PositionShapeListBox.SelectedItem;

            // Only an exact TextFieldFormat passes this check. A subclass instance returns here.
            if (objSelected.GetType() != typeof(TextFieldFormat))
                return;

            TextFieldFormat tffStyle = objSelected as TextFieldFormat;
            if (tffStyle == null)
                return;

            foreach (object item in this.PositionShapeListBox.Items)
            {
                if (item == objSelected) continue;

                TextFieldFormat tffToStyle = item as TextFieldFormat;
                if (tffToStyle == null) continue;

                this._matchTextFieldStyles(tffStyle, tffToStyle);
            }
        }

        /// <summary>
        /// Unsubscribes each added item, removes it from the menu, and empties the list, so
        /// ContextMenu_Opened will repopulate it on the next opening. With a null menu or no list,
        /// nothing happens.
        /// </summary>
        private void _removeContextMenuItems(ContextMenu cm)
        {
            if (cm == null) return;
            if (this._addedMenuItems == null) return;

            foreach (MenuItem mi in this._addedMenuItems)
            {
                mi.Click -= new RoutedEventHandler(ContextMenuItem_Click);
                cm.Items.Remove(mi);
            }
            this._addedMenuItems.Clear();
        }

        /// <summary>
        /// Copies only these nine style properties. Label, IsMapped and any other members of the
        /// target stay as they were.
        /// </summary>
        private void _matchTextFieldStyles(TextFieldFormat tffSource, TextFieldFormat tffToStyle)
        {
            tffToStyle.BoxPadding = tffSource.BoxPadding;
            tffToStyle.CharFontFamily = tffSource.CharFontFamily;
            tffToStyle.CharFontStyle = tffSource.CharFontStyle;
            tffToStyle.CharFontWeight = tffSource.CharFontWeight;
            tffToStyle.CharPointSize = tffSource.CharPointSize;
            tffToStyle.FillColor = tffSource.FillColor;
            tffToStyle.ParagraphAlignment = tffSource.ParagraphAlignment;
            tffToStyle.ShowLabel = tffSource.ShowLabel;
            tffToStyle.TextColor = tffSource.TextColor;
        }

        private void ThisFormatDialogForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Changing the scope alone is enough to make the next Apply or OK call the applier.
        /// </summary>
        private void ApplyToComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._applyToScopeChanged = true;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            OwShowMessages.Help_SmartCloneToolDialogInfo();            
        }
    }
}
