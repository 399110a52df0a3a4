// Stand-in for the Facebook sign-in SDK. There is no Facebook here: the phone's setting names
// the Facebook account its user signs in with, and without one the sign-in is cancelled.
namespace Xamarin.Facebook.Login
{
    public class Profile
    {
        public Profile(string id) { Id = id; }

        public string Id { get; }
        public string Token => "token-" + Id;
    }

    public class LoginManager
    {
        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>The Facebook account of the phone's user, or null when the user cancels.</summary>
        public static string Account { get; set; }

        public Profile CurrentProfile { get; private set; }

        /// <summary>Signs the user in; null when the sign-in is cancelled.</summary>
        public Profile LogIn() => CurrentProfile = Account == null ? null : new Profile(Account);

        public void LogOut() => CurrentProfile = null;
    }
}
