/*
 * Builds its template in code: a DockPanel with the + and - buttons docked right and a TextBox
 * filling the rest, whose Text is bound two ways to Content, so typing and stepping both change
 * the same value. Each click finds its control through the button's TemplatedParent and calls
 * Step, which wraps within 0..59.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonControls
{
    /// <summary>
    /// Up-down number box. The value travels as text through Content (the hour and minute fields of
    /// OPI.EmailNotificationUct read and write "HH"/"MM" text there); the + and - buttons step it.
    /// </summary>
    public class NumericUpDown : ContentControl
    {
        private const int Minimum = 0, Maximum = 59;

        public NumericUpDown()
        {
            Content = "";
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            foreach (var sign in new[] { "+", "-" })
            {
                var button = new FrameworkElementFactory(typeof(Button));
                button.SetValue(ContentProperty, sign);
                button.SetValue(DockPanel.DockProperty, Dock.Right);
                button.AddHandler(Button.ClickEvent, new RoutedEventHandler((s, e) =>
                    ((NumericUpDown)((FrameworkElement)s).TemplatedParent).Step(sign == "+" ? 1 : -1)));
                panel.AppendChild(button);
            }
            var text = new FrameworkElementFactory(typeof(TextBox));
            text.SetBinding(TextBox.TextProperty, new Binding("Content") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            panel.AppendChild(text);
            Template = new ControlTemplate(typeof(NumericUpDown)) { VisualTree = panel };
        }

        private void Step(int delta)
        {
            // Empty or non-numeric text counts as 0, so + on "" gives "01".
            int.TryParse(Content?.ToString(), out int value);
            value += delta;
            // Wraps instead of clamping: 59 + 1 gives 60, shown as "00"; 00 - 1 gives -1, shown as
            // "59".
            if (value > Maximum) value = Minimum;
            if (value < Minimum) value = Maximum;
            // Two-digit format, e.g. 5 becomes "05".
            Content = value.ToString("00");
        }
    }
}
