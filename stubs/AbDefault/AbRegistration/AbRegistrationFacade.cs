// Stand-in for the maker's application framework (AbRegistration): sign-in. No account exists in
// this edition, so nobody is signed in.
namespace AbRegistration
{
    public static class AbRegistrationFacade
    {
        /// <summary>
        /// The e-mail of the signed-in user; empty, because there is no account to sign in to.
        /// </summary>
        public static string GetUserEmail()
        {
            return string.Empty;
        }
    }
}
