using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AlbeLix.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification and validation of property values
    /// against their data annotations.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors.Count > 0;

        public IEnumerable GetErrors(string propertyName)
        {
            return propertyName != null && _errors.TryGetValue(propertyName, out var errors) ? errors : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged; returns false when the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            InvokePropertyChanged(propertyName);
            return true;
        }

        protected void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Drops every PropertyChanged subscriber, such as those a shallow copy took over from its
        /// original.
        /// </summary>
        protected void ClearPropertyChangedSubscribers()
        {
            PropertyChanged = null;
        }

        /// <summary>
        /// Checks the value against the validation attributes of the named property and publishes
        /// the errors through INotifyDataErrorInfo.
        /// </summary>
        protected bool Validate(object value, [CallerMemberName] string propertyName = null)
        {
            var results = new List<ValidationResult>();
            var isValid = Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, results);

            if (isValid)
                _errors.Remove(propertyName);
            else
                _errors[propertyName] = results.Select(r => r.ErrorMessage).ToList();

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            return isValid;
        }
    }
}
