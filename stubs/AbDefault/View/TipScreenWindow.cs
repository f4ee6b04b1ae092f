// Stand-in for the maker's application framework (AbDefault): the tip screen of the limited
// edition. It only informs; nothing can be bought here and nothing lifts a limit.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AbDefault.Model.TipScreen;

namespace AbDefault.View
{
    /// <summary>
    /// A small dialog with a message, the link to the full edition's web page (when given) and a
    /// Close button.
    /// </summary>
    public class TipScreenWindow : Window
    {
        public TipScreenWindow(TipScreenParameter parameter, string message)
        {
            Title = parameter.AppTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            var body = new StackPanel { Margin = new Thickness(16), MaxWidth = 420 };
            body.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });

            if (parameter.OverrideWebsiteLink != null)
            {
                var link = new Hyperlink(new Run(parameter.OverrideWebsiteLink)) { NavigateUri = new Uri(parameter.OverrideWebsiteLink) };
                link.RequestNavigate += (sender, e) => Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                var linkText = new TextBlock { Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap };
                linkText.Inlines.Add(new Run("The full edition is described at "));
                linkText.Inlines.Add(link);
                body.Children.Add(linkText);
            }

            var closeButton = new Button { Content = "Close", MinWidth = 75, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            closeButton.Click += (sender, e) => Close();
            body.Children.Add(closeButton);
            Content = body;
        }
    }
}
