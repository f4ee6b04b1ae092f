// Stand-in for the maker's application framework (AbGui): message boxes shown as a modal overlay
// inside the main window instead of as separate windows.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AbDefault;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbGui.Controls.Dialogs.AbMessageBox.View;

namespace AbGui.Controls.Dialogs.AbMessageBox
{
    public static class AbMessageBox
    {
        private const string ContainerName = "AbMessageBoxContainer";

        /// <summary>
        /// Shows the content over the window until it closes, then calls ready with the result.
        /// When the content (or its DataContext) is an IAbMessageBoxResultCommand, its ButtonClicked
        /// closes the box and the buttons and captions given here are not used; otherwise the box
        /// shows the given buttons (captions default to the AbGui.* texts).
        /// </summary>
        /// <param name="content">what to show: a control or any object</param>
        /// <param name="title">heading above the content, none when null</param>
        /// <param name="buttons">buttons shown for content without a result command</param>
        /// <param name="closeOnBackgroundClick">whether a click beside the box closes it with MessageBoxResult.None</param>
        /// <param name="owner">window whose message-box layer is used, the main window when null</param>
        /// <param name="ready">called with the result once the box is closed</param>
        public static void ShowInternal(object content, string title = null, MessageBoxButton buttons = MessageBoxButton.OK,
            string okCaption = null, string yesCaption = null, string noCaption = null, string cancelCaption = null,
            bool closeOnBackgroundClick = false, Window owner = null, Action<MessageBoxResult> ready = null)
        {
            var container = (ContentControl)(owner ?? Application.Current.MainWindow).FindName(ContainerName);
            var panel = (AbMessageBoxPanel)container.Content;
            var resultCommand = content as IAbMessageBoxResultCommand ?? (content as FrameworkElement)?.DataContext as IAbMessageBoxResultCommand;

            var body = new StackPanel();
            if (title != null)
                body.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) });
            body.Children.Add(new ContentControl { Content = content, Focusable = false });

            var layer = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
            KeyboardNavigation.SetTabNavigation(layer, KeyboardNavigationMode.Cycle);
            layer.Children.Add(new Border
            {
                Background = SystemColors.WindowBrush,
                Padding = new Thickness(16),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = body
            });

            ButtonClicked onButtonClicked = null;
            void Close(MessageBoxResult result)
            {
                if (resultCommand != null)
                    resultCommand.ButtonClicked -= onButtonClicked;
                panel.Children.Remove(layer);
                ready?.Invoke(result);
            }

            if (resultCommand != null)
            {
                onButtonClicked = (sender, args) => Close(args.Result);
                resultCommand.ButtonClicked += onButtonClicked;
            }
            else
            {
                body.Children.Add(CreateButtonBar(buttons, okCaption, yesCaption, noCaption, cancelCaption, Close));
            }

            if (closeOnBackgroundClick)
            {
                layer.MouseLeftButtonDown += (sender, e) =>
                {
                    if (e.OriginalSource == layer)
                        Close(MessageBoxResult.None);
                };
            }

            // Keyboard focus moves into the box and Tab stays inside it while it is open.
            layer.Loaded += (sender, e) => layer.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            panel.Children.Add(layer);
        }

        /// <summary>
        /// Like ShowInternal; the task completes with the result once the box is closed.
        /// </summary>
        public static Task<MessageBoxResult> ShowInternalAsync(object content, string title = null, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            var completion = new TaskCompletionSource<MessageBoxResult>();
            ShowInternal(content, title, buttons, ready: completion.SetResult);
            return completion.Task;
        }

        /// <summary>
        /// Puts the message-box layer above the window's content: a ContentControl named
        /// AbMessageBoxContainer (also registered under that name in the window) holding an
        /// AbMessageBoxPanel.
        /// </summary>
        internal static void AddLayer(Window window)
        {
            var content = (UIElement)window.Content;
            window.Content = null;

            var container = new ContentControl { Name = ContainerName, Content = new AbMessageBoxPanel(), Focusable = false };
            var root = new Grid();
            root.Children.Add(content);
            root.Children.Add(container);
            window.Content = root;

            if (NameScope.GetNameScope(window) == null)
                NameScope.SetNameScope(window, new NameScope());
            window.RegisterName(ContainerName, container);
        }

        private static StackPanel CreateButtonBar(MessageBoxButton buttons, string okCaption, string yesCaption, string noCaption,
            string cancelCaption, Action<MessageBoxResult> close)
        {
            var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };

            void Add(MessageBoxResult result, string caption, string captionKey)
            {
                var button = new Button
                {
                    Content = caption ?? AbstractApplication.Language.GetTranslation(captionKey),
                    MinWidth = 75,
                    Margin = new Thickness(8, 0, 0, 0)
                };
                button.Click += (sender, e) => close(result);
                bar.Children.Add(button);
            }

            if (buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel)
                Add(MessageBoxResult.OK, okCaption, "AbGui.Ok");
            if (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel)
            {
                Add(MessageBoxResult.Yes, yesCaption, "AbGui.Yes");
                Add(MessageBoxResult.No, noCaption, "AbGui.No");
            }
            if (buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel)
                Add(MessageBoxResult.Cancel, cancelCaption, "AbGui.Cancel");

            return bar;
        }
    }
}
