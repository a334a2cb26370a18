/*
 * Social media profile fields, all strings: id, email, first and last name, gender, locale and
 * link.
 */
namespace ralmeVio.Web
{
    public interface ISocialMediaInfo
    {
        string Id { get; set; }
        string Email { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Gender { get; set; }
        string Locale { get; set; }
        string Link { get; set; }
    }
}
