// Stand-in for the maker's application framework (AbGui): message boxes shown as a modal overlay
// inside the main window instead of as separate windows.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbGui.Controls.Dialogs.AbMessageBox.View;

namespace AbGui.Controls.Dialogs.AbMessageBox
{
    public static class AbMessageBox
    {
        private const string ContainerName = "AbMessageBoxContainer";

        /// <summary>
        /// Shows the content over the window until the content's IAbMessageBoxResultCommand (the
        /// content itself or its DataContext) raises ButtonClicked, then calls ready with the result.
        /// The content brings its own buttons; title, buttons, captions and closeOnBackgroundClick
        /// are taken as the callers pass them and not used.
        /// </summary>
        /// <param name="content">what to show: a control or any object</param>
        /// <param name="owner">window whose message-box layer is used, the main window when null</param>
        /// <param name="ready">called with the result once the box is closed</param>
        public static void ShowInternal(object content, string title = null, MessageBoxButton buttons = MessageBoxButton.OK,
            string okCaption = null, string yesCaption = null, string noCaption = null, string cancelCaption = null,
            bool closeOnBackgroundClick = false, Window owner = null, Action<MessageBoxResult> ready = null)
        {
            var container = (ContentControl)(owner ?? Application.Current.MainWindow).FindName(ContainerName);
            var panel = (AbMessageBoxPanel)container.Content;
            var resultCommand = content as IAbMessageBoxResultCommand ?? (content as FrameworkElement)?.DataContext as IAbMessageBoxResultCommand;

            var layer = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
            KeyboardNavigation.SetTabNavigation(layer, KeyboardNavigationMode.Cycle);
            layer.Children.Add(new Border
            {
                Background = SystemColors.WindowBrush,
                Padding = new Thickness(16),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = new ContentControl { Content = content, Focusable = false }
            });

            ButtonClicked onButtonClicked = null;
            onButtonClicked = (sender, args) =>
            {
                resultCommand.ButtonClicked -= onButtonClicked;
                panel.Children.Remove(layer);
                ready?.Invoke(args.Result);
            };
            resultCommand.ButtonClicked += onButtonClicked;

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
    }
}
