/*
 * XAML markup extension that returns the resource string named by Text for the current UI culture.
 * ContentProperty lets Text be given positionally.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return CBResource.ResourceManager.GetString(Text, CultureInfo.CurrentUICulture);
        }
    }
}
