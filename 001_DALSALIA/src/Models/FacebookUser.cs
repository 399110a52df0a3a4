/*
 * Carries the profile fields of a signed-in Facebook user (id, access token, names, email and
 * picture URL). The constructor fills every field.
 */
namespace DALSALIA.Models
{
    public class FacebookUser
    {
        public FacebookUser(string id, string token, string firstName, string lastName, string email, string imageUrl)
        {
            this.Id = id;
            this.Token = token;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Email = email;
            // The imageUrl parameter is stored under Picture.
            this.Picture = imageUrl;
        }

        public string Id { get; set; }
        public string Token { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Picture { get; set; }
    }
}
