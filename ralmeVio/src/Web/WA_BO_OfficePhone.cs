/*
 * Flattens an OfficePhones entity into a serializable object with the phone's id, area code, local
 * number, extension, type name, online flag and weight. OfficePhoneToBO reads everything through
 * the entity's Phone navigation, so a null Phone makes it throw.
 */
#region

using System;
using ralmeVio.Data.Entities;

#endregion

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for WA_BO_OfficePhone
    /// </summary>
    [Serializable]
    public class WA_BO_OfficePhone
    {
        public int Id { get; set; }

        public string LocalNumber { get; set; }

        public string AreaCode { get; set; }

        public string ExtNumber { get; set; }

        public string PersonPhoneType { get; set; }

        public bool? ShowOnline { get; set; }

        public int? Weight { get; set; }

        public static WA_BO_OfficePhone OfficePhoneToBO(OfficePhones officePhone)
        {
            var boOfficePhone = new WA_BO_OfficePhone();
            boOfficePhone.LocalNumber = officePhone.Phone.LocalNumber;
            boOfficePhone.AreaCode = officePhone.Phone.AreaCode;
            boOfficePhone.Id = officePhone.Phone.Id;
            // The phone type is kept as its ToString text, not as the original value.
            boOfficePhone.PersonPhoneType = officePhone.Phone.PhoneType.ToString();
            boOfficePhone.ShowOnline = officePhone.Phone.ShowOnline;
            boOfficePhone.Weight = officePhone.Phone.PreferenceOrder;
            // The phone's Extension becomes ExtNumber, and the area code and local number stay in
            // separate fields.
            boOfficePhone.ExtNumber = officePhone.Phone.Extension;
            return boOfficePhone;
        }
    }
}
