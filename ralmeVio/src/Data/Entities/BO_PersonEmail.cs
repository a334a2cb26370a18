using System;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent's e-mail as the agent editor lists it (kept in view state); Id is the e-mail's id.
    /// </summary>
    [Serializable]
    public class BO_PersonEmail
    {
        public int Id { get; set; }

        public string EmailAddress { get; set; }

        public string PersonEmailType { get; set; }

        public bool? ShowOnline { get; set; }

        public int? ImportedFromMlsId { get; set; }

        public static BO_PersonEmail PersonEmailToBO(PersonEmail personEmail)
        {
            return new BO_PersonEmail
            {
                Id = personEmail.Email.Id,
                EmailAddress = personEmail.Email.EmailAddres,
                PersonEmailType = personEmail.Email.EmailType.ToString(),
                ShowOnline = personEmail.Email.ShowOnline,
                ImportedFromMlsId = personEmail.Email.ImportedFromMLSId
            };
        }
    }
}
