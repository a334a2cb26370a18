/*
 * Groups a ContactablePerson and a Member into one object with settable properties.
 */
using ralmeVio.Data.Entities;

namespace ralmeVio.Web
{
    public class MembersSiteIdZero
    {
        public ContactablePerson ContactablePerson { get; set; }
        public Member CurrentMember { get; set; }
    }
}
