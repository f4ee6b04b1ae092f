/*
 * Wraps an execute delegate and an optional can-execute predicate as an ICommand, converting the
 * untyped command parameter to T before either is called. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute; this class never raises the event
 * itself.
 */
using System;
using System.Windows.Input;

namespace AlbeLix.Commands
{
    /// <summary>
    /// Typed relay command: the command parameter is handed on as T (default when it is no T).
    /// </summary>
    public class RelayCommandGeneric<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommandGeneric(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            // No predicate means the command is always enabled.
            return _canExecute == null || _canExecute(Convert(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Convert(parameter));
        }

        private static T Convert(object parameter)
        {
            if (parameter is T value)
                return value;

            // XAML hands enum and bool parameters over as strings.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Example: for T as a nullable enum, the member name "Image" parses against the
            // underlying enum type; a string that is not a member name makes Enum.Parse throw.
            if (parameter is string text && type.IsEnum)
                return (T)Enum.Parse(type, text);
            if (parameter is string flag && type == typeof(bool))
                return (T)(object)bool.Parse(flag);

            // Null, or any other type that matches nothing above, ends here as default(T), e.g. 0
            // for int or null for a class.
            return default;
        }
    }
}
