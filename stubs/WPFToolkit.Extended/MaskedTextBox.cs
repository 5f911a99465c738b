// Stand-in for the Extended WPF Toolkit's MaskedTextBox (assembly WPFToolkit.Extended, namespace
// Microsoft.Windows.Controls), which is not served: a WPF TextBox whose Value follows its text as
// ValueType (and sets the text when set), raising ValueChanged, and which lets through only typed
// input that still fits Mask (System.ComponentModel.MaskedTextProvider mask characters).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object),
            typeof(MaskedTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(MaskedTextBox));

        // Set while Text and Value are being brought in step, so neither change echoes back.
        private bool _Syncing;

        public string Mask { get; set; }

        public Type ValueType { get; set; } = typeof(string);

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskedTextBox box = (MaskedTextBox)d;
            if (!box._Syncing)
            {
                box._Syncing = true;
                try { box.Text = e.NewValue == null ? "" : e.NewValue.ToString(); }
                finally { box._Syncing = false; }
            }
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_Syncing)
                return;
            _Syncing = true;
            try { Value = ValueType == typeof(string) ? Text : Text.Length == 0 ? null : Convert.ChangeType(Text, ValueType); }
            finally { _Syncing = false; }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(Mask))
            {
                string proposed = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
                if (!new MaskedTextProvider(Mask).VerifyString(proposed))
                    e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }
    }
}
