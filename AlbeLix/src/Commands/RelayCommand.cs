using System;

namespace AlbeLix.Commands
{
    /// <summary>
    /// Command that relays Execute and CanExecute to delegates taking the plain command parameter;
    /// CanExecute is re-queried through the command manager.
    /// </summary>
    public class RelayCommand : RelayCommandGeneric<object>
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
