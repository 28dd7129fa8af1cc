/*
 * Holds the categories of items shown for one device page and keeps their pending edits in step
 * with messenger events. The constructor subscribes to template-loaded and delete-edit requests,
 * and Dispose removes both subscriptions, so an instance keeps reacting until it is disposed.
 * Populate rebuilds Categories from page item groups. Each group and item is gated by an optional
 * security dependency, and item data holders are copied in and filled from the device's current
 * and edited values. Only available items inside available categories are kept. Both handlers walk
 * whatever Categories holds when the event arrives.
 */
using AquaMaster.App.UI;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.AmDevice.Binder;
using System.Collections.Generic;
using AquaMaster.Core.Extensions;
using MvvmCross.Plugins.Messenger;
using AquaMaster.Core.Helpers;
using System;
using AquaMaster.Core.Events.Logic;
using MvvmCross.Core.ViewModels;

namespace AquaMaster.App.POs
{
    public class AquaMasterPO : MvxNotifyPropertyChanged, IDisposable
    {
        protected readonly IMvxMessenger _messenger;

        private MvxSubscriptionToken _templateLoadedToken;
        private MvxSubscriptionToken _deleteEditedConfigRequestToken;

        public List<Category> Categories { get; set; }

        public AquaMasterPO(IMvxMessenger messenger)
        {
            _messenger = messenger;
            Categories = new List<Category>();

            _templateLoadedToken = _messenger.Subscribe<TemplateLoadedEvent>(TemplateLoaded);
            _deleteEditedConfigRequestToken = _messenger.Subscribe<DeleteEditedConfigRequestEvent>(DeleteEditedConfig);
        }

        /// <summary>
        /// A loaded template replaces the pending edit on every item; items whose template value
        /// equals the shown value show no edit text.
        /// </summary>
        private void TemplateLoaded(TemplateLoadedEvent templateLoadedEvent)
        {
            foreach(var cat in Categories)
                foreach (var item in cat.Items)
                    item.PopulateEditedValue(templateLoadedEvent.EditedConfigValues);
        }

        /// <summary>
        /// Sets each item's edit text to empty through the property setter instead of the item's
        /// clear command, so no per-item ConfigValueChangedEvent is published.
        /// </summary>
        private void DeleteEditedConfig(DeleteEditedConfigRequestEvent obj)
        {
            foreach (var cat in Categories)
                foreach (var item in cat.Items)
                     item.EditedValueText = string.Empty;
        }

        public void Dispose()
        {
            _messenger.Unsubscribe<TemplateLoadedEvent>(_templateLoadedToken);
            _messenger.Unsubscribe<DeleteEditedConfigRequestEvent>(_deleteEditedConfigRequestToken);
        }

        public virtual void Populate(
            AmDevice amDevice,
            DeviceValue security,
            List<PageItemsGroup> itemGroups)
        {
            // Replaces the list rather than clearing it, and raises no change notification for
            // Categories.
            Categories = new List<Category>();

            foreach (var posIg in itemGroups)
            {
                // A group with no Dependency is always available. Otherwise the dependency is
                // mapped to a security bit in the device definition and checked against the
                // security value. An unavailable category is dropped whole, without building its
                // items.
                var cat = new Category
                {
                    Title = posIg.GroupTitle.Translate(),
                    IsAvailable = posIg.Dependency == null || security.IsUnlocked(amDevice.DeviceDef.GetSecurityBit(posIg.Dependency)),
                    Items = new List<Item>()
                };

                if (cat.IsAvailable)
                {
                    foreach (var posG in posIg.GroupItems)
                    {
                        var item = new Item(_messenger)
                        {
                            Title = posG.ItemTitle.Translate(),
                            Value = posG.DataObjectHolder.Value,
                            Units = posG.DataObjectHolder.Units,
                            PercentageValue = posG.DataObjectHolder.PercentageValue,
                            Status = posG.DataObjectHolder.Status,
                            BitPosition = posG.DataObjectHolder.BitPosition,
                            DisplayFormat = posG.DisplayFormat,
                            IsAvailable = posG.Dependency == null || security.IsUnlocked(amDevice.DeviceDef.GetSecurityBit(posG.Dependency))
                        };

                        // Fills the item's data objects, edit text and enum choices; this runs
                        // even for items that are then dropped as unavailable.
                        item.Populate(amDevice);

                        if (item.IsAvailable)
                            cat.Items.Add(item);
                    }

                    Categories.Add(cat);
                }
            }
        }
    }
}
