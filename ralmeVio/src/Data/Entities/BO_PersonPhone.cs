using System;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent's phone as the agent editor lists it (kept in view state); Id is the phone's id.
    /// </summary>
    [Serializable]
    public class BO_PersonPhone
    {
        public int Id { get; set; }

        public string LocalNumber { get; set; }

        public string PersonPhoneType { get; set; }

        public bool? ShowOnline { get; set; }

        public int? ImportedFromMlsId { get; set; }

        public static BO_PersonPhone PersonPhoneToBO(PersonPhone personPhone)
        {
            return new BO_PersonPhone
            {
                Id = personPhone.Phone.Id,
                LocalNumber = personPhone.Phone.LocalNumber,
                PersonPhoneType = personPhone.Phone.PhoneType.ToString(),
                ShowOnline = personPhone.Phone.ShowOnline,
                ImportedFromMlsId = personPhone.Phone.ImportedFromMLSId
            };
        }
    }
}
