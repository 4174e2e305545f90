/*
 * Base for models that offer a coarse Changed event on top of PropertyChanged. Property changes,
 * collection edits and property changes of contained Part or Work items all end in OnChanged. Item
 * changes reach it only while the collection handlers are attached to the owning collections'
 * CollectionChanged events.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace QuaraVel.Core.Entities
{
    public abstract class ObservableModelBase : INotifyPropertyChanged
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string prop)
        {
            // Changed is raised from here only when PropertyChanged has at least one subscriber.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
                OnChanged();
            }
        }

        public virtual event EventHandler Changed;
        
        protected virtual void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps item subscriptions in step with the collection: added Part items are hooked and
        /// removed ones unhooked, while OfType skips other types. Changed is raised for every
        /// collection change.
        /// </summary>
        protected void Parts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Part item in e.NewItems.OfType<Part>())
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Part item in e.OldItems.OfType<Part>())
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }
            OnChanged();
        }

        protected void Works_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Work item in e.NewItems.OfType<Work>())
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Work item in e.OldItems.OfType<Work>())
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }
            OnChanged();
        }

        /// <summary>
        /// Forwards any item property change as Changed.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChanged();
        }
    }
}
