/*
 * OptionsGroup is a titled list of OptionItem entries, filled and enumerated like any List; each
 * item carries a name, details and the HandleOption handler passed to its constructor.
 */
using System.Collections.Generic;

namespace SolsaVex.ViewModel
{
    public class OptionItem
    {
            public string Name { get ; set ; }
            public string Details { get; set; }
            public HandleOption Handler { get; set; }
            public OptionItem(HandleOption InputHandler)
            {
                Handler = InputHandler;

            }
        }
    public class OptionsGroup:  List<OptionItem>
    {

        public string Title { get; set; }

        public OptionsGroup(string InputTitle)
        {
            Title = InputTitle;

        }
    }
}
