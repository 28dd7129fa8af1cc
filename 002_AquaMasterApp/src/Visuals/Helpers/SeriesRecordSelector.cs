/*
 * Maps each series record presentation object to one of three templates, which are assigned from
 * outside, according to its type.
 */
using Xamarin.Forms;

using AquaMaster.App.POs.SeriesRecord;

namespace AquaMaster.App.Visuals.Helpers
{
    public class SeriesRecordSelector : DataTemplateSelector
    {
        public DataTemplate SeriesRecordv1 { get; set; }

        public DataTemplate SeriesRecordv2 { get; set; }

        public DataTemplate SeriesRecordv3 { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is SeriesRecordPOv3) return SeriesRecordv3;
            if (item is SeriesRecordPOv2) return SeriesRecordv2;
            // v3 is tested before v2, so v3 wins if an item matches both. Anything else, including
            // null, gets the v1 template.
            return SeriesRecordv1;
        }
    }
}
