/*
 * Adds a hint text to a TextBox that shows only while the box is empty. Each behavior owns one
 * TextBlock that carries the hint, and the dependency properties below copy their values onto it
 * as they change. When the TextBox loads, any property left unset is filled from the TextBox
 * itself. Loaded then finds the template's content host and wraps it, together with the hint, in a
 * new single-cell Grid so the hint is drawn over the editing area. From then on, TextChanged shows
 * or hides the hint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace CustomBehaviorsLibrary
{
    public class PlaceHolderBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// The default is empty, so the hint shows nothing until Text is set; the callback copies
        /// each new value onto the hint TextBlock.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(PlaceHolderBehavior),
            new FrameworkPropertyMetadata(string.Empty, TextPropertyChangedCallback));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is PlaceHolderBehavior)
            {
                PlaceHolderBehavior behavior = (PlaceHolderBehavior)sender;
                // A null assigned to Text becomes an empty hint rather than being passed on as
                // null.
                behavior.m_Text.Text = (string)e.NewValue ?? string.Empty;
            }
        }

        /// <summary>
        /// Nullable so that "not set" can be told apart from a size; null makes Loaded copy the
        /// TextBox's own FontSize instead.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double?), typeof(PlaceHolderBehavior),
            new FrameworkPropertyMetadata(null, FontSizePropertyChangedCallback));

        public double? FontSize
        {
            get { return (double?)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        private static void FontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is PlaceHolderBehavior)
            {
                PlaceHolderBehavior behavior = (PlaceHolderBehavior)sender;
                // Returning on null leaves the hint at its last size, so clearing the property
                // does not undo an earlier value.
                if (e.NewValue == null) return;
                double value = double.Parse(e.NewValue.ToString());
                // Only sizes from 6 to 72 inclusive reach the hint. For example, 80 is dropped
                // here, and since FontSize then still has a value, Loaded does not copy the
                // TextBox size either, so the hint keeps the size it already had.
                if (value >= 6 && value <= 72)
                    behavior.m_Text.FontSize = value;
            }
        }

        /// <summary>
        /// Null means unset: Loaded then uses the TextBox's Foreground, and a later null leaves the
        /// current brush in place.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(PlaceHolderBehavior),
            new FrameworkPropertyMetadata(null, ForegroundPropertyChangedCallback));

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        private static void ForegroundPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is PlaceHolderBehavior)
            {
                PlaceHolderBehavior behavior = (PlaceHolderBehavior)sender;
                if (e.NewValue == null) return;
                behavior.m_Text.Foreground = (Brush)e.NewValue;
            }
        }

        /// <summary>
        /// If unset, Loaded falls back to the TextBox's HorizontalContentAlignment, which puts the
        /// hint where typed text would start.
        /// </summary>
        public static readonly DependencyProperty HorizontalAlignmentProperty =
            DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment?), typeof(PlaceHolderBehavior),
            new FrameworkPropertyMetadata(null, HorizontalAlignmentPropertyChangedCallback));

        public HorizontalAlignment? HorizontalAlignment
        {
            get { return (HorizontalAlignment?)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        private static void HorizontalAlignmentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is PlaceHolderBehavior)
            {
                PlaceHolderBehavior behavior = (PlaceHolderBehavior)sender;
                if (e.NewValue == null) return;
                behavior.m_Text.HorizontalAlignment = (HorizontalAlignment)e.NewValue;
            }
        }

        /// <summary>
        /// If unset, Loaded falls back to the TextBox's VerticalContentAlignment.
        /// </summary>
        public static readonly DependencyProperty VerticalAlignmentProperty =
            DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment?), typeof(PlaceHolderBehavior),
            new FrameworkPropertyMetadata(null, VerticalAlignmentPropertyChangedCallback));

        public VerticalAlignment? VerticalAlignment
        {
            get { return (VerticalAlignment?)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        private static void VerticalAlignmentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is PlaceHolderBehavior)
            {
                PlaceHolderBehavior behavior = (PlaceHolderBehavior)sender;
                if (e.NewValue == null) return;
                behavior.m_Text.VerticalAlignment = (VerticalAlignment)e.NewValue;
            }
        }

        /// <summary>
        /// If unset, Loaded falls back to a 3-unit left margin and no other margin.
        /// </summary>
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness?), typeof(PlaceHolderBehavior),
            new FrameworkPropertyMetadata(null, MarginPropertyChangedCallback));

        public Thickness? Margin
        {
            get { return (Thickness?)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        private static void MarginPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is PlaceHolderBehavior)
            {
                PlaceHolderBehavior behavior = (PlaceHolderBehavior)sender;
                if (e.NewValue == null) return;
                behavior.m_Text.Margin = (Thickness)e.NewValue;
            }
        }

        /// <summary>
        /// Created with the behavior, so property callbacks that run before attaching, such as
        /// those from XAML setters, already have a target; the same TextBlock is reused on every
        /// Loaded.
        /// </summary>
        private TextBlock m_Text = new TextBlock();

        /// <summary>
        /// Only events are subscribed here; the visual tree is changed in Loaded, once the template
        /// is there to search.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
            this.AssociatedObject.TextChanged += AssociatedObject_TextChanged;
        }

        /// <summary>
        /// Removing both handlers stops the TextBox from showing or hiding the hint after the
        /// behavior is taken off.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            this.AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            //由于此行为仅适用于TextBox，而其默认样式为Control，因此FontSize等则默认在此控件中赋值
            //其值是基于全局基础上，受主题样式的影响
            if (!this.FontSize.HasValue)    //此时样式已经完全套用，TextBox则开始绘制
                m_Text.FontSize = this.AssociatedObject.FontSize;
            // Each fallback here applies only where the matching property was left unset, so
            // values set earlier through the properties are kept.
            if (this.Foreground == null)
                m_Text.Foreground = this.AssociatedObject.Foreground;
            if (!this.HorizontalAlignment.HasValue)
                m_Text.HorizontalAlignment = this.AssociatedObject.HorizontalContentAlignment;
            if (!this.VerticalAlignment.HasValue)
                m_Text.VerticalAlignment = this.AssociatedObject.VerticalContentAlignment;
            if (!this.Margin.HasValue)
                m_Text.Margin = new Thickness(3, 0, 0, 0);
            // Text already present when the box loads raised no TextChanged through this handler,
            // so the hint is hidden here directly.
            if (!string.IsNullOrEmpty(this.AssociatedObject.Text))
                m_Text.Visibility = Visibility.Hidden;

            //Template的实际控件为PART_ContentHost，其父节点为Decorator
            //有时也可能是Panel（DataGrid）
            // A TextBox that is collapsed when it loads has not been measured, so its template is
            // applied here; without it PART_ContentHost is not found.
            this.AssociatedObject.ApplyTemplate();
            FrameworkElement _PARTElement = (FrameworkElement)this.FindChildNode(this.AssociatedObject, "PART_ContentHost");
            // On the first Loaded the hint has no parent, so GetParent on it gives null and the
            // check below cannot match.
            DependencyObject _Parent = VisualTreeHelper.GetParent(_PARTElement);
            // On a later Loaded (the TextBox re-entering the tree, e.g. its tab selected again) the
            // content host is already wrapped together with the hint, and is left as it is.
            if (_Parent == VisualTreeHelper.GetParent(m_Text))
                return;
            // A Decorator such as Border holds a single child, so the host is swapped for a Grid
            // that holds both the host and the hint.
            if (_Parent.GetType().IsSubclassOf(typeof(Decorator)))
            {
                Decorator _Decorator = _Parent as Decorator;
                // Clearing Child first detaches the host, because an element that still has a
                // visual parent cannot be added to another one.
                _Decorator.Child = null;
                Grid _Grid = new Grid();
                // Grid children added later draw on top, so the hint, added second, overlays the
                // content host in the same cell.
                _Grid.Children.Add(_PARTElement);
                _Grid.Children.Add(m_Text);
                _Decorator.Child = _Grid;
            }
            if (_Parent.GetType().IsSubclassOf(typeof(Panel)))
            {
                Panel _Panel = _Parent as Panel;
                // The index is kept so the wrapper takes the host's place in the Panel's child
                // order; for example, a host at index 1 is replaced by the Grid inserted at index
                // 1.
                int _Index = _Panel.Children.IndexOf(_PARTElement);
                _Panel.Children.Remove(_PARTElement);
                Grid _Grid = new Grid();
                _Grid.Children.Add(_PARTElement);
                _Grid.Children.Add(m_Text);
                _Panel.Children.Insert(_Index, _Grid);
                //确保表格类控件能够正常布局
                if (_Parent.GetType() == typeof(Grid))
                {
                    // Attached layout values stay on the host, which now sits inside the wrapper,
                    // so they are copied to the wrapper for the parent Grid to place it in the
                    // host's row and column.
                    Grid.SetColumn(_Grid, Grid.GetColumn(_PARTElement));
                    Grid.SetRow(_Grid, Grid.GetRow(_PARTElement));
                }
                if (_Parent.GetType() == typeof(DockPanel))
                {
                    // The host's dock side moves to the wrapper so the DockPanel docks it in the
                    // same place.
                    DockPanel.SetDock(_Grid, DockPanel.GetDock(_PARTElement));
                }
                if (_Parent.GetType() == typeof(Canvas))
                {
                    // The host's Canvas offsets move to the wrapper so it keeps the same position.
                    Canvas.SetLeft(_Grid, Canvas.GetLeft(_PARTElement));
                    Canvas.SetTop(_Grid, Canvas.GetTop(_PARTElement));
                }
                
            }
        }

        /// <summary>
        /// Runs on every edit: an empty box shows the hint, and any text hides it.
        /// </summary>
        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.AssociatedObject.Text.Length == 0)
            {
                m_Text.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden, not Collapsed, so the hint is still measured and the layout stays the
                // same whether or not text is present.
                if (m_Text.Visibility != Visibility.Hidden)
                    m_Text.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Searches the visual tree depth first: each child is checked by Name, then searched
        /// below, before the next sibling is tried, so the first match in that order is returned.
        /// Returns null when nothing matches or reference has no children.
        /// </summary>
        private DependencyObject FindChildNode(DependencyObject reference, string elementName)
        {
            int _ChildrenCount = VisualTreeHelper.GetChildrenCount(reference);
            if (_ChildrenCount == 0) return null;
            for (int i = 0; i < _ChildrenCount; ++i)
            {
                DependencyObject _Child = VisualTreeHelper.GetChild(reference, i);
                if (_Child.GetType().IsSubclassOf(typeof(FrameworkElement)))
                {
                    FrameworkElement _Element = (FrameworkElement)_Child;
                    if (_Element.Name == elementName)
                    {
                        return _Child;
                    }
                }
                DependencyObject _NextChild = FindChildNode(_Child, elementName);
                if (_NextChild == null)
                    continue;
                else
                    return _NextChild;
            }
            return null;
        }
    }
}
