/*
 * Fills a stack with one child view per source item, built from a template chosen for each item,
 * and keeps those children in step with the source. Setting ItemsSource moves the change
 * subscription from the old collection to the new one and rebuilds; changing either template also
 * rebuilds. A collection change inserts or removes children in place when the child count still
 * matches the source one to one, and rebuilds otherwise.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace AquaMasterCommon
{
    /// <summary>
    /// A stack of one view per item of ItemsSource, made from ItemTemplateSelector's template for
    /// the item or else from ItemTemplate, with the item as its binding context. The children
    /// follow the source when it is an INotifyCollectionChanged.
    /// </summary>
    public class RepeaterView<T> : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView<T>), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView<T>), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView<T>)bindable).Rebuild());

        public static readonly BindableProperty ItemTemplateSelectorProperty =
            BindableProperty.Create(nameof(ItemTemplateSelector), typeof(DataTemplateSelector), typeof(RepeaterView<T>), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView<T>)bindable).Rebuild());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView<T>)bindable;

            // Dropping the old subscription stops a replaced collection from changing this view's
            // children.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += repeater.OnCollectionChanged;

            repeater.Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Views are inserted and removed in place while every item has its own child;
            // anything else builds the children anew.
            var oldCount = ItemsSource.Cast<object>().Count() - (e.NewItems?.Count ?? 0) + (e.OldItems?.Count ?? 0);
            // The count before the change is the current count minus added plus removed items.
            // After 2 items are added to 3, the source holds 5 and oldCount is 3, so 3 children
            // mean every item had a view and the positions line up.
            if (Children.Count == oldCount && e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                var views = e.NewItems.Cast<object>().Select(CreateView).ToList();
                // If any new item gets no view, inserting the rest would shift later children off
                // their items, so the whole stack is rebuilt instead.
                if (views.All(v => v != null))
                {
                    for (var i = 0; i < views.Count; i++)
                        Children.Insert(e.NewStartingIndex + i, views[i]);
                    return;
                }
            }
            else if (Children.Count == oldCount && e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                // Later children shift down after each removal, so the same index is removed each
                // time: removing 2 items at index 1 takes children 1 and 2.
                for (var i = 0; i < e.OldItems.Count; i++)
                    Children.RemoveAt(e.OldStartingIndex);
                return;
            }

            // Reset, Replace, Move, a missing index or a count mismatch all end up here.
            Rebuild();
        }

        private void Rebuild()
        {
            Children.Clear();

            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            {
                var view = CreateView(item);
                // An item whose template comes out null gets no child, so the child count falls
                // below the source count and later changes rebuild.
                if (view != null)
                    Children.Add(view);
            }
        }

        private View CreateView(object item)
        {
            // This class's own selector is asked first; a null selector or a null result falls
            // back to ItemTemplate. A Xamarin.Forms selector found there is then resolved for the
            // item.
            var template = ItemTemplateSelector?.SelectTemplate(item, this) ?? ItemTemplate;
            if (template is Xamarin.Forms.DataTemplateSelector formsSelector)
                template = formsSelector.SelectTemplate(item, this);
            if (template == null)
                return null;

            var content = template.CreateContent();
            // A template made for list cells gives a ViewCell, whose View is used; content that is
            // neither gives null.
            var view = content is ViewCell cell ? cell.View : content as View;
            if (view != null)
                view.BindingContext = item;
            return view;
        }
    }
}
