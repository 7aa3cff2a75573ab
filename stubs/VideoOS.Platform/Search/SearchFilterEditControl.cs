// Stand-in for the host SDK (not the real SDK): base of a WPF edit control for a search filter.
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    public class SearchFilterEditControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The value the control edits (set by the host before Init).
        /// </summary>
        public FilterValueBase FilterValue { get; set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
