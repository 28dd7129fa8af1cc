/*
 * Groups items under a title and splits them for display. Items whose DisplayFormat is exactly
 * "PROGRESS_BAR" go to ProgressBarItems, and the rest feed two value-only lists, the second taken
 * from the same sequence after skipping its first item. Each list is rebuilt from Items on every
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using AquaMaster.App.AppUI;
using AquaMaster.Core.Extensions;

namespace AquaMaster.App.UI
{
    public class Category:ObservableObject
    {
        public string Title { get; set; }

        public List<Item> Items { get; set; }

        public IList<Item> ProgressBarItems => Items.Where(e => e.DisplayFormat == "PROGRESS_BAR").ToList();

        private IEnumerable<Item> ValueOnlyItems => Items.Where(e => e.DisplayFormat != "PROGRESS_BAR");

        public IList<Item> ValueOnlyItems1 => ValueOnlyItems.GetNth(2).ToList();

        public IList<Item> ValueOnlyItems2 => ValueOnlyItems.Skip(1).GetNth(2).ToList();

        private bool _isExpanded;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public bool IsAvailable { get; set; } = true;
    }
}
