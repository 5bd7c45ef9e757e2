using System;
using Xamarin.Forms;

namespace SolsaVex.View
{
    /// <summary>
    /// One entry of the side menu. A null TargetType marks an entry that MainPage handles itself.
    /// </summary>
    public class MainPageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public ImageSource Source { get; set; }
        public Type TargetType { get; set; }
    }
}
