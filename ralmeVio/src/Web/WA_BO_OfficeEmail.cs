/*
 * Flattens an OfficeEmails entity into a serializable object that carries the email's id, address,
 * type name, online flag and weight. OfficeEmailToBO reads every value through the entity's Email
 * navigation, so a null Email makes it throw.
 */
namespace ralmeVio.Web
{
    #region

    using System;
    using ralmeVio.Data.Entities;

    #endregion

    /// <summary>
    /// Summary description for WA_BO_OfficeEmail
    /// </summary>
    [Serializable]
    public class WA_BO_OfficeEmail
    {
        public int Id { get; set; }

        public string EmailAddress { get; set; }

        public string PersonEmailType { get; set; }

        public bool? ShowOnline { get; set; }

        public int? Weight { get; set; }

        public static WA_BO_OfficeEmail OfficeEmailToBO(OfficeEmails officeEmail)
        {
            var boOfficeEmail = new WA_BO_OfficeEmail();
            boOfficeEmail.EmailAddress = officeEmail.Email.EmailAddres;
            boOfficeEmail.PersonEmailType = officeEmail.Email.EmailType.ToString();
            boOfficeEmail.Id = officeEmail.Email.Id;
            boOfficeEmail.ShowOnline = officeEmail.Email.ShowOnline;
            // Weight takes the email's PreferenceOrder as it is.
            boOfficeEmail.Weight = officeEmail.Email.PreferenceOrder;
            return boOfficeEmail;
        }
    }
}
