// Stand-in for System.Windows.Controls: the controls that the app's XAML and code use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    // a list of children that become the owner's
    public class ChildCollection<T> : Collection<T>
    {
        private readonly FrameworkElement owner;

        internal ChildCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;

        public bool Focus()
        {
            // Always raises GotFocus and returns true here, even when the control is disabled,
            // whereas Silverlight returns false when the control cannot take focus.
            RaiseGotFocus();
            return true;
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            if (content is FrameworkElement element)
            {
                yield return element;
            }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal override void OnTap()
        {
            base.OnTap();
            if (IsEnabled)
            {
                Click?.Invoke(this, new RoutedEventArgs());
            }
        }
    }

    public class ToggleButton : ContentControl
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                // Setting null raises Unchecked here; Silverlight raises its Indeterminate event
                // for null, and this stub has no such event.
                if (value == true)
                {
                    OnChecked();
                }
                else
                {
                    Unchecked?.Invoke(this, new RoutedEventArgs());
                }
            }
        }

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        public event RoutedEventHandler Click;

        internal virtual void OnChecked()
        {
            Checked?.Invoke(this, new RoutedEventArgs());
        }

        internal override void OnTap()
        {
            base.OnTap();
            if (IsEnabled)
            {
                IsChecked = this is RadioButton ? true : IsChecked != true;
                Click?.Invoke(this, new RoutedEventArgs());
            }
        }
    }

    public class CheckBox : ToggleButton
    {
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        // checking one button of a group unchecks the others
        internal override void OnChecked()
        {
            FrameworkElement root = this;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            foreach (RadioButton other in root.Descendants().OfType<RadioButton>())
            {
                if (other != this && other.GroupName == GroupName && (GroupName != null || other.Parent == Parent))
                {
                    other.IsChecked = false;
                }
            }
            base.OnChecked();
        }
    }

    public class TextBox : Control
    {
        private string text = "";

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; }
        }

        /// <summary>
        /// A plain property here: setting it leaves Text unchanged, whereas Silverlight's
        /// SelectedText replaces the selected part of Text.
        /// </summary>
        public string SelectedText { get; set; } = "";

        public object InputScope { get; set; }

        internal override void OnTap()
        {
            base.OnTap();
            RaiseGotFocus();
        }

        public void SelectAll()
        {
            SelectedText = text;
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";

        public TextWrapping TextWrapping { get; set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new ChildCollection<UIElement>(this);
        }

        public ChildCollection<UIElement> Children { get; }

        public Brush Background { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            return Children.OfType<FrameworkElement>();
        }
    }

    public class RowDefinition
    {
        public object Height { get; set; }
    }

    public class ColumnDefinition
    {
        public object Width { get; set; }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(UIElement element, int value)
        {
            element.AttachedValues["Grid.Row"] = value;
        }

        public static void SetColumn(UIElement element, int value)
        {
            element.AttachedValues["Grid.Column"] = value;
        }
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
    }

    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        public double HorizontalOffset { get; private set; }

        public double VerticalOffset { get; private set; }

        public void ScrollToHorizontalOffset(double offset)
        {
            // Both scroll methods clamp only below at 0 and apply at once; Silverlight also limits
            // the offset to the scrollable extent after layout.
            HorizontalOffset = Math.Max(0, offset);
        }

        public void ScrollToVerticalOffset(double offset)
        {
            VerticalOffset = Math.Max(0, offset);
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }

        public Stretch Stretch { get; set; }

        public override double ActualWidth
        {
            get { return double.IsNaN(Width) ? (Source as Media.Imaging.BitmapSource)?.PixelWidth ?? 0 : Width; }
        }

        public override double ActualHeight
        {
            get { return double.IsNaN(Height) ? (Source as Media.Imaging.BitmapSource)?.PixelHeight ?? 0 : Height; }
        }
    }

    public class ItemsPanelTemplate
    {
    }

    public class ItemContainerGenerator
    {
        private readonly ItemsControl owner;

        internal ItemContainerGenerator(ItemsControl owner)
        {
            this.owner = owner;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            int index = owner.Items.IndexOf(item);
            return index < 0 ? null : owner.Containers[index];
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        internal readonly List<FrameworkElement> Containers = new List<FrameworkElement>();

        public ItemsControl()
        {
            Items = new ItemCollection(this);
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get; }

        public ItemContainerGenerator ItemContainerGenerator { get; }

        public DataTemplate ItemTemplate { get; set; }

        public ItemsPanelTemplate ItemsPanel { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= SourceChanged;
                }
                itemsSource = value;
                if (value is INotifyCollectionChanged changing)
                {
                    changing.CollectionChanged += SourceChanged;
                }
                SourceChanged(null, null);
            }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            return Containers.ToList();
        }

        // the container that shows an item: the item itself when it is an element
        internal virtual FrameworkElement CreateContainer(object item)
        {
            return new ContentControl();
        }

        internal void Regenerate()
        {
            var old = new List<FrameworkElement>(Containers);
            Containers.Clear();
            foreach (object item in Items)
            {
                FrameworkElement container = item as FrameworkElement ?? old.FirstOrDefault(c => c.DataContext == item);
                if (container == null)
                {
                    container = CreateContainer(item);
                    container.DataContext = item;
                    ((ContentControl)container).Content = ItemTemplate != null ? ItemTemplate.LoadContent() : new TextBlock { Text = Convert.ToString(item) };
                }
                Containers.Add(container);
                Adopt(container);
            }
            OnItemsChanged();
        }

        internal virtual void OnItemsChanged()
        {
        }

        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.ReplaceAll(itemsSource == null ? new List<object>() : itemsSource.Cast<object>().ToList());
        }
    }

    public class ItemCollection : Collection<object>
    {
        private readonly ItemsControl owner;
        private bool replacing;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
        }

        internal void ReplaceAll(List<object> items)
        {
            replacing = true;
            Clear();
            items.ForEach(Add);
            replacing = false;
            owner.Regenerate();
        }

        /// <summary>
        /// Only insertion regenerates containers here; removing or replacing an item through Items
        /// leaves the containers as they were, unlike Silverlight.
        /// </summary>
        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            if (!replacing)
            {
                owner.Regenerate();
            }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    // an items control that keeps one selected item
    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                {
                    return;
                }
                object removed = SelectedItem;
                selectedIndex = value >= 0 && value < Items.Count ? value : -1;
                object added = SelectedItem;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                    removed == null ? new List<object>() : new List<object> { removed },
                    added == null ? new List<object>() : new List<object> { added }));
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        // a pivot shows its first item until another is chosen
        internal bool SelectsFirst;

        internal override void OnItemsChanged()
        {
            if (selectedIndex >= Items.Count)
            {
                selectedIndex = -1;
            }
            if (SelectsFirst && selectedIndex < 0 && Items.Count > 0)
            {
                selectedIndex = 0;
            }
        }
    }

    public class ListBox : Selector
    {
        internal override FrameworkElement CreateContainer(object item)
        {
            return new ListBoxItem();
        }
    }

    public class ListBoxItem : ContentControl
    {
    }

    public class Page : UserControl
    {
        public Navigation.NavigationService NavigationService { get; internal set; }

        public Navigation.NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(Navigation.NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(Navigation.NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(Navigation.NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(Navigation.NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }
}
