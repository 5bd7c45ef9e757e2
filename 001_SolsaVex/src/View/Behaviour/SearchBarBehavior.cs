/*
 * Runs the search bar's SearchCommand on every text change, passing the new text, but only when
 * the command exists and CanExecute allows it. The handler is unhooked on detach before the base
 * call, the reverse of the attach order.
 */
using Xamarin.Forms;

namespace SolsaVex.View.Behaviour
{
    /// <summary>
    /// Searches as the user types, so clearing the text shows the whole list again.
    /// </summary>
    public class SearchBarBehavior : Behavior<SearchBar>
    {
        protected override void OnAttachedTo(SearchBar bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(SearchBar bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var searchBar = (SearchBar)sender;
            if (searchBar.SearchCommand?.CanExecute(e.NewTextValue) == true)
                searchBar.SearchCommand.Execute(e.NewTextValue);
        }
    }
}
