using System;
using System.Linq.Expressions;
using EasyPDF.Helpers;

namespace EasyPDF.Model
{
    /// <summary>
    /// Specifies what to do when an <see cref="IUserConfirmationMonitor{TStruct}"/> event is invoked.
    /// </summary>
    public class UserConfirmationArgs<T> where T : struct
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="allowCancel">whether a cancel action is allowned for the message box</param>
        /// <param name="settingAccessor">
        /// property to save the result into (optional if <paramref name="doNotShowAgainAccessor"/> is <c>null</c>), leave null to
        /// disable remembering of result(s)
        /// </param>
        /// <param name="doNotShowAgainAccessor">
        /// a "doNotShowAgain"-property to read from or <c>null</c> to not read anything
        /// </param>
        /// <param name="confirmValue">
        /// value for <see cref="SettingProp"/> requested when a confirmation results (optional)
        /// </param>
        /// <param name="denyValue">
        /// value for <see cref="SettingProp"/> requested when a deny results (optional)
        /// </param>
        public UserConfirmationArgs(bool allowCancel, Expression<Func<T>> settingAccessor = null,
            Expression<Func<bool>> doNotShowAgainAccessor = null, T confirmValue = default(T), T denyValue = default(T)) : 
                this(allowCancel, Accessor<T>.FromExpression(settingAccessor), Accessor<bool>.FromExpression(doNotShowAgainAccessor),
                confirmValue, denyValue)
        {
        }

        /// <inheritdoc cref="UserConfirmationArgs(bool, Expression{Func{T}}, Expression{Func{bool}}, T, T)"/>
        public UserConfirmationArgs(bool allowCancel, Accessor<T> settingProp = null, Accessor<bool> doNotShowAgainProp = null,
            T confirmValue = default(T), T denyValue = default(T))
        {
            // The checks below apply only when a "do not show again" setting is given, because
            // only then is a remembered answer stored and read back.
            if (doNotShowAgainProp != null)
            {
                // A remembered answer is told apart by its value, so equal confirm and deny values
                // would make it impossible to know which choice was stored.
                if (confirmValue.Equals(denyValue)) throw new ArgumentException(
                    "confirmValue may not equal denyValue in a 'Do not show again' context!");
                // Without a setting to store into, "do not show again" would hide the prompt with
                // no answer kept.
                if (settingProp == null) throw new ArgumentNullException(nameof(settingProp),
                    $"{nameof(settingProp)} cannot be null when {nameof(doNotShowAgainProp)} is used!");
            }
            AllowCancel = allowCancel;
            SettingProp = settingProp;
            DoNotShowAgainProp = doNotShowAgainProp;
            ConfirmValue = confirmValue;
            DenyValue = denyValue;
        }

        /// <summary>
        /// Whether canceling is an option if a monitor fires this argument.
        /// </summary>
        public bool AllowCancel { get; }

        /// <summary>
        /// Setting to save the selected value to.
        /// </summary>
        public Accessor<T> SettingProp { get; }

        /// <summary>
        /// Setting to save a "doNotShowAgain"-option to.
        /// To allow more options for adding to the message context, so leave this <c>null</c>. 
        /// </summary>
        public Accessor<bool> DoNotShowAgainProp { get; }

        /// <summary>
        /// <see cref="SettingProp"/> to set if a confirmation results.
        /// </summary>
        public T ConfirmValue { get; }

        /// <summary>
        /// <see cref="SettingProp"/> to set if a deny results.
        /// </summary>
        public T DenyValue { get; }
    }

    /// <summary>
    /// Specifies what to do when an <see cref="IUserConfirmationMonitor{TStruct}"/> event with <see cref="System.Boolean"/> prop is invoked.
    /// This is provided for convenience reasons and works exactly like <see cref="UserConfirmationArgs{T}"/> except that <see cref="T"/>
    /// is fixed to be <see cref="System.Boolean"/>.
    /// </summary>
    public class UserConfirmationArgs : UserConfirmationArgs<bool>
    {
        /// <inheritdoc cref="UserConfirmationArgs{T}.UserConfirmationArgs(bool, Expression{Func{T}}, Expression{Func{bool}}, T, T)"/>
        public UserConfirmationArgs(bool allowCancel, Expression<Func<bool>> settingAccessor = null,
            Expression<Func<bool>> doNotShowAgainAccessor = null, bool confirmValue = true, bool denyValue = false) :
            base(allowCancel, settingAccessor, doNotShowAgainAccessor, confirmValue, denyValue)
        {
        }

        /// <inheritdoc cref="UserConfirmationArgs(bool, Expression{Func{bool}}, Expression{Func{bool}}, bool, bool)"/>
        public UserConfirmationArgs(bool allowCancel, Accessor<bool> settingProp = null, Accessor<bool> doNotShowAgainProp = null,
            bool confirmValue = true, bool denyValue = false) :
            base(allowCancel, settingProp, doNotShowAgainProp, confirmValue, denyValue)
        {
        }
    }
}
