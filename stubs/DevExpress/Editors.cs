// Stand-in for DevExpress WPF editors (DevExpress.Xpf.Editors), not the vendor's code: written from
// the callers in 010_ValtaNixUI. Each editor derives from the nearest WPF control; the bound ones add
// EditValue (two-way by default), text editors and combo boxes also the Validate event, DoValidate()
// and (text editors) DisplayText. A value the user enters is posted to EditValue only when Validate
// accepts it; a rejected value marks the editor (red border, the handler's ErrorContent as tooltip)
// until a valid value replaces it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors
{
    public delegate void ValidateEventHandler(object sender, ValidationEventArgs e);

    public delegate void SpinEventHandler(object sender, SpinEventArgs e);

    /// <summary>
    /// Arguments of the Validate event: the value to check; the handler clears IsValid to reject it.
    /// </summary>
    public class ValidationEventArgs : EventArgs
    {
        public ValidationEventArgs(object value)
        {
            this.Value = value;
            this.IsValid = true;
            this.ErrorType = ErrorType.Default;
        }

        public object Value { get; private set; }

        /// <summary>
        /// The editor whose value is validated.
        /// </summary>
        public object Source { get; set; }

        public bool IsValid { get; set; }

        public ErrorType ErrorType { get; set; }

        public object ErrorContent { get; set; }
    }

    /// <summary>
    /// Arguments of the Spin event; a handler that sets Handled stops the editor's own step.
    /// </summary>
    public class SpinEventArgs : EventArgs
    {
        public SpinEventArgs(bool isSpinUp)
        {
            this.IsSpinUp = isSpinUp;
        }

        public bool IsSpinUp { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Implemented by every editor so the shared EditValue callback finds the editor's state.
    /// </summary>
    internal interface IEditor
    {
        EditorCore Core { get; }
    }

    /// <summary>
    /// The EditValue and validation logic the editors share: the control's own value is read
    /// through a reader and shown through a writer.
    /// </summary>
    internal sealed class EditorCore
    {
        internal delegate bool Reader(out object value);

        private static readonly DependencyProperty ErrorProperty =
            DependencyProperty.RegisterAttached("ValidationError", typeof(BaseValidationError), typeof(EditorCore));

        private readonly Control editor;
        private readonly DependencyProperty editValueProperty;
        private readonly Reader read;
        private readonly Action<object> show;
        private bool committing;
        private bool showing;

        internal EditorCore(Control editor, DependencyProperty editValueProperty, Reader read, Action<object> show)
        {
            this.editor = editor;
            this.editValueProperty = editValueProperty;
            this.read = read;
            this.show = show;
        }

        internal ValidateEventHandler Validate;

        /// <summary>
        /// The type a parsed value is converted to before it is validated and posted; null keeps
        /// the editor's own type (decimal for SpinEdit).
        /// </summary>
        internal Type EditValueType;

        internal static DependencyProperty RegisterEditValue(Type owner)
        {
            return DependencyProperty.Register("EditValue", typeof(object), owner,
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((IEditor)d).Core.EditValueChanged(e.NewValue)));
        }

        /// <summary>
        /// Called when the control's own value changed; the user's edit is validated and posted.
        /// </summary>
        internal void ControlChanged()
        {
            if (!this.showing)
            {
                this.DoValidate();
            }
        }

        internal bool DoValidate()
        {
            object value;
            bool parsed = this.read(out value);
            if (parsed && value != null && this.EditValueType != null)
            {
                try
                {
                    value = Convert.ChangeType(value, this.EditValueType, CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    parsed = false;
                }
            }

            bool valid = this.Check(value, parsed);
            if (valid)
            {
                this.committing = true;
                this.editor.SetCurrentValue(this.editValueProperty, value);
                this.committing = false;
            }

            return valid;
        }

        private void EditValueChanged(object value)
        {
            if (this.committing)
            {
                return;
            }

            this.showing = true;
            try
            {
                this.show(value);
            }
            finally
            {
                this.showing = false;
            }

            // A value set from code or a binding is checked too, once the window is up.
            if (this.editor.IsLoaded)
            {
                this.Check(value, true);
            }
        }

        private bool Check(object value, bool parsed)
        {
            var e = new ValidationEventArgs(value);
            e.Source = this.editor;
            if (this.Validate != null)
            {
                this.Validate(this.editor, e);
            }

            // Text that does not read as the editor's type is never posted.
            if (!parsed && e.IsValid)
            {
                e.IsValid = false;
                e.ErrorContent = "Invalid value";
            }

            if (e.IsValid)
            {
                if (this.editor.GetValue(ErrorProperty) != null)
                {
                    this.editor.ClearValue(ErrorProperty);
                    this.editor.ClearValue(Control.BorderBrushProperty);
                    this.editor.ClearValue(FrameworkElement.ToolTipProperty);
                }
            }
            else
            {
                this.editor.SetValue(ErrorProperty, new BaseValidationError(e.ErrorContent, e.ErrorType));
                this.editor.BorderBrush = Brushes.Red;
                this.editor.ToolTip = e.ErrorContent;
            }

            return e.IsValid;
        }
    }

    /// <summary>
    /// A text box whose EditValue is its text.
    /// </summary>
    public class TextEdit : TextBox, IEditor
    {
        public static readonly DependencyProperty EditValueProperty = EditorCore.RegisterEditValue(typeof(TextEdit));

        private readonly EditorCore core;

        public TextEdit()
        {
            this.core = new EditorCore(this, EditValueProperty, this.TryParseText,
                v => this.SetCurrentValue(TextProperty, this.FormatValue(v)));
        }

        public event ValidateEventHandler Validate
        {
            add { this.core.Validate += value; }
            remove { this.core.Validate -= value; }
        }

        EditorCore IEditor.Core
        {
            get { return this.core; }
        }

        public object EditValue
        {
            get { return this.GetValue(EditValueProperty); }
            set { this.SetValue(EditValueProperty, value); }
        }

        /// <summary>
        /// The type of the posted EditValue, e.g. Int32 for a SpinEdit bound to an int.
        /// </summary>
        public Type EditValueType
        {
            get { return this.core.EditValueType; }
            set { this.core.EditValueType = value; }
        }

        /// <summary>
        /// The text shown, which may not be posted to EditValue yet.
        /// </summary>
        public string DisplayText
        {
            get { return this.Text; }
        }

        /// <summary>
        /// Validates the text shown and posts it when valid.
        /// </summary>
        public bool DoValidate()
        {
            return this.core.DoValidate();
        }

        /// <summary>
        /// Reads the text as the editor's value; false when it does not read.
        /// </summary>
        protected virtual bool TryParseText(out object value)
        {
            value = this.Text;
            return true;
        }

        protected virtual string FormatValue(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            this.core.ControlChanged();
        }
    }

    /// <summary>
    /// A numeric text box (decimal EditValue) that steps by Increment within MinValue and MaxValue
    /// with its up/down buttons or the arrow keys, after raising Spin.
    /// </summary>
    public class SpinEdit : TextEdit
    {
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(decimal), typeof(SpinEdit), new PropertyMetadata(1m));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(decimal?), typeof(SpinEdit));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(decimal?), typeof(SpinEdit));

        private static readonly ControlTemplate SpinTemplate = CreateTemplate();

        public SpinEdit()
        {
            this.Template = SpinTemplate;
        }

        public event SpinEventHandler Spin;

        public decimal Increment
        {
            get { return (decimal)this.GetValue(IncrementProperty); }
            set { this.SetValue(IncrementProperty, value); }
        }

        public decimal? MinValue
        {
            get { return (decimal?)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }

        public decimal? MaxValue
        {
            get { return (decimal?)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }

        protected override bool TryParseText(out object value)
        {
            decimal number;
            bool parsed = decimal.TryParse(this.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
            value = parsed ? (object)number : this.Text;
            return parsed;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                this.DoSpin(e.Key == Key.Up);
                e.Handled = true;
            }
        }

        private void DoSpin(bool up)
        {
            var e = new SpinEventArgs(up);
            if (this.Spin != null)
            {
                this.Spin(this, e);
            }

            if (e.Handled)
            {
                return;
            }

            decimal current;
            decimal.TryParse(this.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out current);
            decimal next = up ? current + this.Increment : current - this.Increment;
            if (this.MinValue.HasValue && next < this.MinValue.Value)
            {
                next = this.MinValue.Value;
            }

            if (this.MaxValue.HasValue && next > this.MaxValue.Value)
            {
                next = this.MaxValue.Value;
            }

            // The text change validates and posts the new value.
            this.SetCurrentValue(TextProperty, next.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// The text box template with an up and a down button on the right.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var buttons = new FrameworkElementFactory(typeof(UniformGrid));
            buttons.SetValue(UniformGrid.ColumnsProperty, 1);
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            foreach (bool up in new[] { true, false })
            {
                var button = new FrameworkElementFactory(typeof(RepeatButton));
                button.SetValue(ContentControl.ContentProperty, up ? "\u25B2" : "\u25BC");
                button.SetValue(FontSizeProperty, 7.0);
                button.SetValue(PaddingProperty, new Thickness(2, 0, 2, 0));
                button.SetValue(FocusableProperty, false);
                button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(
                    (s, e) => ((SpinEdit)((FrameworkElement)s).TemplatedParent).DoSpin(up)));
                buttons.AppendChild(button);
            }

            var host = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");
            host.SetValue(FocusableProperty, false);
            dock.AppendChild(buttons);
            dock.AppendChild(host);
            border.AppendChild(dock);
            var template = new ControlTemplate(typeof(SpinEdit)) { VisualTree = border };
            template.Seal();
            return template;
        }
    }

    /// <summary>
    /// A date and time text box (DateTime EditValue) shown with the Mask format, e.g. "G".
    /// </summary>
    public class DateEdit : TextEdit
    {
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask", typeof(string), typeof(DateEdit));

        public string Mask
        {
            get { return (string)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Kept for the markup; the Mask format is always the display format here.
        /// </summary>
        public bool MaskUseAsDisplayFormat { get; set; }

        protected override bool TryParseText(out object value)
        {
            DateTime date;
            bool parsed = DateTime.TryParse(this.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
            value = parsed ? (object)date : this.Text;
            return parsed;
        }

        protected override string FormatValue(object value)
        {
            var formattable = value as IFormattable;
            return (formattable != null && this.Mask != null) ? formattable.ToString(this.Mask, CultureInfo.CurrentCulture) : base.FormatValue(value);
        }
    }

    /// <summary>
    /// A combo box whose EditValue is the selected item, or the text when IsTextEditable and no item
    /// is selected. SelectedIndexChanged is raised after the new value is posted.
    /// </summary>
    public class ComboBoxEdit : ComboBox, IEditor
    {
        public static readonly DependencyProperty EditValueProperty = EditorCore.RegisterEditValue(typeof(ComboBoxEdit));

        /// <summary>
        /// Sets ComboBox.IsEditable (false by default).
        /// </summary>
        public static readonly DependencyProperty IsTextEditableProperty =
            DependencyProperty.Register("IsTextEditable", typeof(bool), typeof(ComboBoxEdit),
                new PropertyMetadata(false, (d, e) => ((ComboBox)d).IsEditable = (bool)e.NewValue));

        public static readonly RoutedEvent SelectedIndexChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedIndexChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxEdit));

        private readonly EditorCore core;
        private bool itemsChanging;

        static ComboBoxEdit()
        {
            TextProperty.OverrideMetadata(typeof(ComboBoxEdit), new FrameworkPropertyMetadata(
                (d, e) =>
                {
                    if (((ComboBox)d).IsEditable)
                    {
                        ((ComboBoxEdit)d).core.ControlChanged();
                    }
                }));
        }

        public ComboBoxEdit()
        {
            this.core = new EditorCore(this, EditValueProperty, this.ReadValue, this.ShowValue);
        }

        public event ValidateEventHandler Validate
        {
            add { this.core.Validate += value; }
            remove { this.core.Validate -= value; }
        }

        public event RoutedEventHandler SelectedIndexChanged
        {
            add { this.AddHandler(SelectedIndexChangedEvent, value); }
            remove { this.RemoveHandler(SelectedIndexChangedEvent, value); }
        }

        EditorCore IEditor.Core
        {
            get { return this.core; }
        }

        public object EditValue
        {
            get { return this.GetValue(EditValueProperty); }
            set { this.SetValue(EditValueProperty, value); }
        }

        public bool IsTextEditable
        {
            get { return (bool)this.GetValue(IsTextEditableProperty); }
            set { this.SetValue(IsTextEditableProperty, value); }
        }

        /// <summary>
        /// Validates the selected item (or text) and posts it when valid.
        /// </summary>
        public bool DoValidate()
        {
            return this.core.DoValidate();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!this.itemsChanging)
            {
                this.core.ControlChanged();
            }

            this.RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, this));
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A selection lost because the items changed is not posted, and an EditValue bound
            // before its items arrived is selected once they are there.
            object value = this.EditValue;
            this.itemsChanging = true;
            try
            {
                base.OnItemsChanged(e);
            }
            finally
            {
                this.itemsChanging = false;
            }

            if (value != null && !object.Equals(this.SelectedItem, value))
            {
                this.ShowValue(value);
            }
        }

        private bool ReadValue(out object value)
        {
            value = (this.IsEditable && this.SelectedItem == null) ? this.Text : this.SelectedItem;
            return true;
        }

        private void ShowValue(object value)
        {
            this.SetCurrentValue(SelectedItemProperty, value);
            if (this.IsEditable && this.SelectedItem == null)
            {
                this.SetCurrentValue(TextProperty, Convert.ToString(value, CultureInfo.CurrentCulture));
            }
        }
    }

    /// <summary>
    /// A slider (Value, Minimum, Maximum). With StyleSettings a TrackBarRangeStyleSettings its value
    /// is the range SelectionStart-SelectionEnd, shown as the slider's selection; a press picks the end
    /// nearer the pointer and puts the thumb on it, and the thumb then moves only that end.
    /// </summary>
    public class TrackBarEdit : Slider
    {
        public static readonly DependencyProperty StyleSettingsProperty =
            DependencyProperty.Register("StyleSettings", typeof(TrackBarStyleSettings), typeof(TrackBarEdit),
                new PropertyMetadata(null, (d, e) => ((Slider)d).IsSelectionRangeEnabled = ((Slider)d).IsMoveToPointEnabled = e.NewValue is TrackBarRangeStyleSettings));

        private DependencyProperty pointedEnd = SelectionStartProperty;

        public TrackBarStyleSettings StyleSettings
        {
            get { return (TrackBarStyleSettings)this.GetValue(StyleSettingsProperty); }
            set { this.SetValue(StyleSettingsProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Track track = this.GetTemplateChild("PART_Track") as Track;
            if (this.IsSelectionRangeEnabled && track != null)
            {
                double pointed = track.ValueFromPoint(e.GetPosition(track));
                this.pointedEnd = pointed * 2 < this.SelectionStart + this.SelectionEnd ? SelectionStartProperty : SelectionEndProperty;
                this.SetCurrentValue(ValueProperty, this.GetValue(this.pointedEnd));
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (this.IsSelectionRangeEnabled)
            {
                bool start = this.pointedEnd == SelectionStartProperty;
                this.SetCurrentValue(this.pointedEnd, start ? Math.Min(newValue, this.SelectionEnd) : Math.Max(newValue, this.SelectionStart));
            }
        }
    }

    /// <summary>
    /// The operation mode of a TrackBarEdit.
    /// </summary>
    public class TrackBarStyleSettings
    {
    }

    /// <summary>
    /// The range mode of a TrackBarEdit.
    /// </summary>
    public class TrackBarRangeStyleSettings : TrackBarStyleSettings
    {
    }

    /// <summary>
    /// A check box whose EditValue is IsChecked.
    /// </summary>
    public class CheckEdit : CheckBox, IEditor
    {
        public static readonly DependencyProperty EditValueProperty = EditorCore.RegisterEditValue(typeof(CheckEdit));

        private readonly EditorCore core;

        public CheckEdit()
        {
            this.core = new EditorCore(this, EditValueProperty, this.ReadValue,
                v => this.SetCurrentValue(IsCheckedProperty, v is bool ? (bool?)(bool)v : null));
        }

        EditorCore IEditor.Core
        {
            get { return this.core; }
        }

        public object EditValue
        {
            get { return this.GetValue(EditValueProperty); }
            set { this.SetValue(EditValueProperty, value); }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            this.core.ControlChanged();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            this.core.ControlChanged();
        }

        private bool ReadValue(out object value)
        {
            value = this.IsChecked;
            return true;
        }
    }
}
