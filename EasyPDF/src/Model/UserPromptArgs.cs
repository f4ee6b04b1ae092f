using System;

namespace EasyPDF.Model
{
    /// <summary>
    /// Specifies what to do when an <see cref="IUserPromptMonitor{T}"/> event with a return type for the action prop is invoked.
    /// </summary>
    /// <typeparam name="T">return type of the handling component to give back to its host</typeparam>
    public class UserPromptArgs<T>
    {
        /// <summary>
        /// Whether canceling is an option if a monitor fires this argument.
        /// </summary>
        public bool AllowCancel { get; }

        /// <summary>
        /// callback to invoke when an accept command is chosen
        /// </summary>
        public Action<T> OnConfirm { get; }

        /// <summary>
        /// callback to invoke when a deny command is chosen
        /// </summary>
        public Action<T> OnDeny { get; }

        /// <summary>
        /// callback to invoke when a cancel command is chosen
        /// </summary>
        public Action<T> OnCancel { get; }

        /// <summary>
        /// Extra parameter that can be passed back to the calling component in the callbacks
        /// </summary>
        public T CallbackArg { get; }

        /// <summary>
        /// The callbacks may be null, and CallbackArg is passed to whichever callback runs.
        /// </summary>
        public UserPromptArgs(Action<T> onConfirm,
            Action<T> onDeny = null,
            bool allowCancel = false,
            Action<T> onCancel = null,
            T callbackArg = default)
        {
            OnConfirm = onConfirm;
            OnDeny = onDeny;
            AllowCancel = allowCancel;
            OnCancel = onCancel;
            CallbackArg = callbackArg;
        }
    }

    /// <summary>
    /// Specifies what to do when an <see cref="IUserConfirmationMonitor{TStruct}"/> event is invoked.
    /// This is provided for convenience and works exactly like <see cref="UserPromptArgs{T}"/> except that <see cref="T"/>
    /// is fixed to be <see cref="Object"/>.
    /// </summary>
    public class UserPromptArgs : UserPromptArgs<object>
    {
        /// <summary>
        /// Each callback is wrapped with a null check, so the base always receives non-null
        /// delegates that do nothing when the matching action was not given.
        /// </summary>
        public UserPromptArgs(Action onConfirm, Action onDeny = null, bool allowCancel = false, Action onCancel = null) : 
            base(o => onConfirm?.Invoke(), o => onDeny?.Invoke(), allowCancel, o => onCancel?.Invoke())
        {
        }
    }

    /// <summary>
    /// Holds the title, message and button captions for a prompt; any caption left null falls back
    /// to the translated default.
    /// </summary>
    public class UserPromptTexts
    {
        private const string _defaultResourcePrefix = "EasyPDF.Prompt";
        private const string _defaultTitleResourceSuffix = ".Title";
        private const string _defaultMessageResourceSuffix = ".Message";

        public string Title { get; }
        public string Message { get; }
        public string YesCaption { get; }
        public string NoCaption { get; }
        public string CancelCaption { get; }
        public string OkCaption { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">title text</param>
        /// <param name="message">message text</param>
        /// <param name="yesCaption">caption for 'Yes' button</param>
        /// <param name="noCaption">caption for 'No' button</param>
        /// <param name="cancelCaption">caption for 'Cancel' button</param>
        /// <param name="okCaption">caption for 'OK' button</param>
        public UserPromptTexts(string title, string message, string yesCaption = null, string noCaption = null,
            string cancelCaption = null, string okCaption = null)
        {
            Title = title;
            Message = message;

            // These default captions are looked up in the current language when the object is
            // built, so a later language switch does not change them.
            YesCaption = yesCaption ?? AbDefault.AbstractApplication.Language.GetTranslation("AbGui.Yes");
            NoCaption = noCaption ?? AbDefault.AbstractApplication.Language.GetTranslation("AbGui.No");
            CancelCaption = cancelCaption ?? AbDefault.AbstractApplication.Language.GetTranslation("AbGui.Cancel");
            OkCaption = okCaption ?? AbDefault.AbstractApplication.Language.GetTranslation("AbGui.Ok");
        }

        /// <summary>
        /// Constructs <see cref="UserPromptTexts"/> from resources.
        /// </summary>
        /// <param name="titleResourceKey">title text key resource</param>
        /// <param name="messageResourceKey">message text key resource</param>
        /// <param name="yesCaptionKey">caption for 'Yes' button key resource</param>
        /// <param name="noCaptionKey">caption for 'No' button key resource</param>
        /// <param name="cancelCaptionKey">caption for 'Cancel' button key resource</param>
        /// <param name="okCaptionKey">caption for 'OK' button key resource</param>
        /// <param name="args">optional string formatting values for title / message texts</param>
        /// <returns></returns>
        public static UserPromptTexts FromResources(string titleResourceKey, string messageResourceKey,
            string yesCaptionKey = null, string noCaptionKey = null, string cancelCaptionKey = null, string okCaptionKey = null, 
            params object[] args)
        {
            // Only title and message receive the format arguments; the button captions are never
            // formatted with them.
            var title = GetFormattedTextFromResource(titleResourceKey, args);
            var message = GetFormattedTextFromResource(messageResourceKey, args);

            var yesCaption = GetFormattedTextFromResource(yesCaptionKey);
            var noCaption = GetFormattedTextFromResource(noCaptionKey);
            var cancelCaption = GetFormattedTextFromResource(cancelCaptionKey);
            var okCaption = GetFormattedTextFromResource(okCaptionKey);

            return new UserPromptTexts(title, message, yesCaption, noCaption, cancelCaption, okCaption);
        }

        /// <summary>
        /// Constructs <see cref="UserPromptTexts"/> from resources.
        /// </summary>
        /// <param name="baseResourceKey">base resource title text key resource, base.Title and base.Message wil i.e. be used as keys for
        /// title text and message fields, where 'base' i.e. is represented by this value</param>
        /// <param name="yesCaptionKey">caption for 'Yes' button key resource</param>
        /// <param name="noCaptionKey">caption for 'No' button key resource</param>
        /// <param name="cancelCaptionKey">caption for 'Cancel' button key resource</param>
        /// <param name="okCaptionKey">caption for 'OK' button key resource</param>
        /// <param name="args">optional string formatting values for title / message texts</param>
        /// <returns></returns>
        public static UserPromptTexts FromBaseResource(string baseResourceKey,
            string yesCaptionKey = null, string noCaptionKey = null, string cancelCaptionKey = null, string okCaptionKey = null, 
            params object[] args)
        {
            // For example, the base key ".Save" becomes ".Save.Title" and ".Save.Message", and
            // both then get the "EasyPDF.Prompt" prefix.
            return FromResources(baseResourceKey + _defaultTitleResourceSuffix, baseResourceKey + _defaultMessageResourceSuffix,
                yesCaptionKey, noCaptionKey, cancelCaptionKey, okCaptionKey, args);
        }

        /// <summary>
        /// A null key gives null, so the constructor falls back to its default caption.
        /// </summary>
        private static string GetFormattedTextFromResource(string resKey, params object[] args)
        {
            if (resKey == null) return null;
            // A leading dot marks a short key, for example ".Close.Title" becomes
            // "EasyPDF.Prompt.Close.Title".
            if (resKey.StartsWith(".")) resKey = _defaultResourcePrefix + resKey;
            // Even with no arguments the text passes through string.Format, so a literal brace in
            // a translation must be doubled.
            return string.Format(AbDefault.AbstractApplication.Language.GetTranslation(resKey), args);
        }
    }
}
