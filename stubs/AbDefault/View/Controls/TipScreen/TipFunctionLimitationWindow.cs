// Stand-in for the maker's application framework (AbDefault): tells that a function is limited in
// this edition. Nothing can be bought here and nothing lifts the limit.
using AbDefault.Model.TipScreen;
using AbDefault.View;

namespace AbDefault.View.Controls.TipScreen
{
    public class TipFunctionLimitationWindow : TipScreenWindow
    {
        /// <param name="parameter">title and link to show</param>
        /// <param name="functionName">name of the limited function, or null for a general text</param>
        public TipFunctionLimitationWindow(TipScreenParameter parameter, string functionName)
            : base(parameter, functionName == null
                ? "This function is limited in this edition."
                : $"\"{functionName}\" is limited in this edition.")
        {
        }
    }
}
