// Stand-in for the maker's application framework (AbDefault): what the tip screen and the
// function-limitation window show.
namespace AbDefault.Model.TipScreen
{
    public class TipScreenParameter
    {
        /// <summary>
        /// Title of the application, shown as the window title.
        /// </summary>
        public string AppTitle { get; set; }

        /// <summary>
        /// Web page about the full edition; no link is shown when null.
        /// </summary>
        public string OverrideWebsiteLink { get; set; }
    }
}
