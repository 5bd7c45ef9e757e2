/*
 * A header control whose label mirrors a bindable Title. Setting Title, directly or through a
 * binding, runs the property-change override, which copies the new string into the label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpanderHeader : StackLayout
    {
        public ExpanderHeader()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(propertyName: "Title", returnType: typeof(string), declaringType: typeof(ExpanderHeader), defaultValue: default(string));
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only a Title change touches the label. Every other property change just passes
            // through to the base.
            if (propertyName==TitleProperty.PropertyName)
            {
                LableTitle.Text = Title;
            } 
        }
    }
}
