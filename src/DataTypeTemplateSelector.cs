using System.Windows;
using System.Windows.Controls;

namespace CamScan
{
    class DataTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GridTemplate { get; set; }
        public DataTemplate BtnTemplate { get; set; }



        /// <summary>
        /// Only the exact EffecName values "Grid" and "Button" get a template. Any other value
        /// returns null, leaving WPF's default presentation.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ButtonInfo si = item as ButtonInfo;
            string strEsffecName = si.EffecName;
            switch (strEsffecName)
            {
                case "Grid": return GridTemplate;
                case "Button": return BtnTemplate;
                default: return null;
            }

        }
    }
}
