/*
 * RichTextBox whose selection colours are painted into the document content itself. Whenever
 * either selection brush changes, or the selection moves, the whole document is reset to the
 * control's Foreground and Background. The current selection then gets the two selection brushes.
 * It also exposes an IsShadowEnabled flag and uses its own default style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty ShadowProperty =
        DependencyProperty.Register("IsShadowEnabled", typeof(bool), typeof(NormalRichTextBox), new PropertyMetadata(true));

        /// <summary>
        /// No default is given, so both selection brushes start as null until set.
        /// </summary>
        public static readonly DependencyProperty SelectionForegroundBrushProperty =
        DependencyProperty.Register("SelectionForegroundBrush", typeof(Brush), typeof(NormalRichTextBox), new PropertyMetadata(new PropertyChangedCallback(OnSelectionBrushChanged)));

        public static readonly DependencyProperty SelectionBackgroundBrushProperty =
        DependencyProperty.Register("SelectionBackgroundBrush", typeof(Brush), typeof(NormalRichTextBox), new PropertyMetadata(new PropertyChangedCallback(OnSelectionBrushChanged)));

        public bool IsShadowEnabled
        {
            get => (bool)GetValue(ShadowProperty);
            set => SetValue(ShadowProperty, value);
        }

        public Brush SelectionForegroundBrush
        {
            get => (Brush)GetValue(SelectionForegroundBrushProperty);
            set => SetValue(SelectionForegroundBrushProperty, value);
        }

        public Brush SelectionBackgroundBrush
        {
            get => (Brush)GetValue(SelectionBackgroundBrushProperty);
            set => SetValue(SelectionBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Shared change callback for both brushes; the cast holds because these properties are
        /// registered only on NormalRichTextBox.
        /// </summary>
        private static void OnSelectionBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as NormalRichTextBox).reflectSelectionColor();
        }

        private void reflectSelectionColor()
        {
            // Resetting the whole document first removes the highlight from the previously
            // selected range, and also overwrites any per-run colours in the text.
            var range = new TextRange(Document.ContentStart, Document.ContentEnd);
            range.ApplyPropertyValue(TextElement.ForegroundProperty, Foreground);
            range.ApplyPropertyValue(TextElement.BackgroundProperty, Background);

            // With an empty selection, such as a bare caret, only the reset is applied.
            if (!Selection.IsEmpty)
            {
                Selection.ApplyPropertyValue(TextElement.ForegroundProperty, SelectionForegroundBrush);
                Selection.ApplyPropertyValue(TextElement.BackgroundProperty, SelectionBackgroundBrush);
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            // The base call runs first and raises SelectionChanged, then the recolouring follows
            // the new selection.
            base.OnSelectionChanged(e);
            reflectSelectionColor();
        }

        static NormalRichTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalRichTextBox), new FrameworkPropertyMetadata(typeof(NormalRichTextBox)));
        }
    }
}
