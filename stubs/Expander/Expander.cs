// Stands in for Xamarin.Forms.Expander of Xamarin.Forms 4.8, which Xamarin.Forms 5 removed. The
// XmlnsDefinition maps it into the Forms XAML namespace so the app's <Expander> compiles unchanged.
// Tapping the header toggles IsExpanded, which shows or hides the content (no animation).
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Xamarin.Forms")]

namespace Xamarin.Forms
{
    [ContentProperty("Content")]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null, propertyChanged: OnHeaderChanged);

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null, propertyChanged: OnContentChanged);

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public static readonly BindableProperty ExpandAnimationEasingProperty = BindableProperty.Create(nameof(ExpandAnimationEasing), typeof(Easing), typeof(Expander), null);

        public Easing ExpandAnimationEasing
        {
            get => (Easing)GetValue(ExpandAnimationEasingProperty);
            set => SetValue(ExpandAnimationEasingProperty, value);
        }

        public static readonly BindableProperty CollapseAnimationEasingProperty = BindableProperty.Create(nameof(CollapseAnimationEasing), typeof(Easing), typeof(Expander), null);

        public Easing CollapseAnimationEasing
        {
            get => (Easing)GetValue(CollapseAnimationEasingProperty);
            set => SetValue(CollapseAnimationEasingProperty, value);
        }

        /// <summary>
        /// Stored only: a change of IsExpanded shows or hides Content at once here, while the
        /// Xamarin.Forms 4.8 Expander animates it over these lengths in milliseconds with the two
        /// easings.
        /// </summary>
        public static readonly BindableProperty ExpandAnimationLengthProperty = BindableProperty.Create(nameof(ExpandAnimationLength), typeof(uint), typeof(Expander), 250u);

        public uint ExpandAnimationLength
        {
            get => (uint)GetValue(ExpandAnimationLengthProperty);
            set => SetValue(ExpandAnimationLengthProperty, value);
        }

        public static readonly BindableProperty CollapseAnimationLengthProperty = BindableProperty.Create(nameof(CollapseAnimationLength), typeof(uint), typeof(Expander), 250u);

        public uint CollapseAnimationLength
        {
            get => (uint)GetValue(CollapseAnimationLengthProperty);
            set => SetValue(CollapseAnimationLengthProperty, value);
        }

        public event EventHandler Tapped;

        readonly TapGestureRecognizer m_HeaderTap;

        public Expander()
        {
            Spacing = 0;
            m_HeaderTap = new TapGestureRecognizer();
            m_HeaderTap.Tapped += OnHeaderTapped;
        }

        static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldHeader)
            {
                oldHeader.GestureRecognizers.Remove(expander.m_HeaderTap);
                expander.Children.Remove(oldHeader);
            }
            if (newValue is View newHeader)
            {
                newHeader.GestureRecognizers.Add(expander.m_HeaderTap);
                expander.Children.Insert(0, newHeader);
            }
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldContent)
                expander.Children.Remove(oldContent);
            if (newValue is View newContent)
            {
                newContent.IsVisible = expander.IsExpanded;
                expander.Children.Add(newContent);
            }
        }

        static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var content = ((Expander)bindable).Content;
            if (content != null)
                content.IsVisible = (bool)newValue;
        }

        void OnHeaderTapped(object sender, EventArgs e)
        {
            IsExpanded = !IsExpanded;
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }
}
