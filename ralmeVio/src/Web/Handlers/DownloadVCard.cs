/*
 * Serves a vCard for one agent on one site, reading SiteId and AgentId from the rewritten request
 * URL. ProcessRequest loads the member-site record and pulls the first online office phone, home
 * phone and email for that site. It then formats the office display address and builds a
 * VERSION:2.1 card line by line. If both ids parse but no member-site record exists, the response
 * is an attachment named after the raw AgentId with an empty body. If either id fails to parse,
 * nothing is written.
 */
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using System;
using System.Data.Linq;
using System.Linq;
using System.Web;

namespace ralmeVio.Web.Handlers
{
	public class DownloadVCard : IHttpHandler
	{
		public DownloadVCard()
		{
		}

		public void ProcessRequest(HttpContext context)
		{
			HttpResponse Response = context.Response;

			var virtualUrl = RewriterUrlUtil.FromSeoUrl(context.Request);
			// Takes the text after the first '?' (the whole string when there is none) and splits
			// it into key=value pairs. It keeps the value of the first pair whose key is exactly
			// SiteId, case-sensitive, and gives null when no pair matches.
			var sSite = virtualUrl.Substring(virtualUrl.IndexOf('?') + 1).Split('&')
																	   .Select(s => new { Item = s, SItems = s.Split('=') })
																	   .Where(b => b.SItems[0].Equals("SiteId"))
																	   .Select(b => b.SItems[1])
																	   .FirstOrDefault();
			var sMember = virtualUrl.Substring(virtualUrl.IndexOf('?') + 1).Split('&')
																		   .Select(s => new { Item = s, SItems = s.Split('=') })
																		   .Where(b => b.SItems[0].Equals("AgentId"))
																		   .Select(b => b.SItems[1])
																		   .FirstOrDefault();

			//saca siteid
			int iSiteId = 0;
			int intMemberId = 0;
			// Both ids must parse, and TryParse on a null string simply returns false.
			if (int.TryParse(sSite, out iSiteId) && int.TryParse(sMember, out intMemberId))
			{

				string vc = string.Empty;
				string memberName = sMember;

				var objmemberSite = MemberSite.GetByMemberIdSiteId(intMemberId, iSiteId);
				if (objmemberSite != null)
				{
					memberName = objmemberSite.Member.Person.FullName;
					var iso = objmemberSite.Member.Office.DisplayAddress;
					// Only contactable-person entries for this site are considered. From the first
					// of them, the first office phone flagged ShowOnline is taken, giving null
					// when none match.
					var officePhone = objmemberSite.Member.Person.ContactablePerson.Where(cp => cp.SiteId == iSiteId)
																				   .Select(cp => cp.PersonPhones
																								   .Where(pp => pp.Phone.PhoneType.Equals(PhoneType.Office) && pp.Phone.ShowOnline.Value)
																								   .Select(pp => pp.Phone.LocalNumber)
																								   .Take(1).SingleOrDefault()
														)
																   .Take(1).SingleOrDefault();

					// The number from the Home phone type is what goes into the TEL;CELL line
					// below.
					var cellPhone = objmemberSite.Member.Person.ContactablePerson.Where(cp => cp.SiteId == iSiteId)
																				  .Select(cp => cp.PersonPhones
																								  .Where(pp => pp.Phone.PhoneType.Equals(PhoneType.Home) && pp.Phone.ShowOnline.Value)
																								  .Select(pp => pp.Phone.LocalNumber)
																								  .Take(1).SingleOrDefault()
														)
																  .Take(1).SingleOrDefault();

					var emailAddress = objmemberSite.Member.Person.ContactablePerson.Where(cp => cp.SiteId == iSiteId)
																					 .Select(cp => cp.PersonEmails
																									 .Where(pe => pe.Email.EmailType.Equals(EmailType.Email1) && pe.Email.ShowOnline.Value)
																									 .Select(pe => pe.Email.EmailAddres)
																									 .Take(1).SingleOrDefault()
														)
																 .Take(1).SingleOrDefault();

					var address = String.Format("{0} {1};{2};{3};{4}", iso.StreetNumber, iso.StreetName,
															   iso.City, iso.StateOrProvince, iso.Zip);

					// Each property is written with a leading newline, so the card has no trailing
					// newline after END:VCARD.
					vc = String.Format("BEGIN:VCARD{0}VERSION:2.1", Environment.NewLine);
					vc += String.Format("{0}N:{1};{2}", Environment.NewLine, objmemberSite.Member.Person.LastName,
															objmemberSite.Member.Person.FirstName);
					vc += String.Format("{0}FN:{1}", Environment.NewLine, objmemberSite.Member.Person.FullName);
					if (!string.IsNullOrEmpty(cellPhone))
						vc += String.Format("{0}TEL;CELL;VOICE:{1}", Environment.NewLine, cellPhone);
					if (!string.IsNullOrEmpty(officePhone))
						vc += String.Format("{0}TEL;WORK;VOICE:{1}", Environment.NewLine, officePhone);
					if (!string.IsNullOrEmpty(emailAddress))
						vc += String.Format("{0}EMAIL;WORK;INTERNET:{1}", Environment.NewLine, emailAddress);
					if (!string.IsNullOrEmpty(address))
						vc += String.Format("{0}ADR;WORK;ENCODING=QUOTED-PRINTABLE:;;{1}", Environment.NewLine, address);
					vc += String.Format("{0}REV:{1}", Environment.NewLine, DateTime.Now.ToString("yyyyMMddTHHmmssZ"));
					vc += String.Format("{0}END:VCARD", Environment.NewLine);
				}

				Response.ContentType = "text/csv";
				Response.AddHeader("Content-Disposition", String.Format("attachment;filename=\"{0}.vcf\";", memberName));
				Response.Write(vc);
				Response.Output.Flush();
			}
		}

		public bool IsReusable
		{
			get
			{
				return true;
			}
		}
	}
}
