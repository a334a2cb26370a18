/*
 * Decides whether a request came from a demo source by matching its referrer against URL fragments
 * read from an XML file, whose path comes from the DemoWatermarkRules app setting. The rule list
 * is loaded through CacheUtil, and IsDemo is the only public entry point.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Linq;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
	public class DemoWatermarkRules
	{
		private static string StorageFile
		{
			get
			{
				return CurrentContext.Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["DemoWatermarkRules"]);
			}
		}

		private static HttpRequest CurrentRequest
		{
			get
			{
				return CurrentContext.Request;
			}
		}

		private static HttpContext CurrentContext
		{
			get
			{
				return HttpContext.Current;
			}
		}

		/// <summary>
		/// Each rule is the text of one element nested under a DemoWaterMarkRule element. The
		/// lambda that reads the file is handed to CacheUtil under a key equal to the list type's
		/// full name.
		/// </summary>
		private static List<DemoWatermarkRule> WatermarkRules
		{
			get
			{
				List<DemoWatermarkRule> retVal;
				CacheUtil c = new CacheUtil(StorageFile);
				string key = String.Format("{0}", typeof(List<DemoWatermarkRule>).FullName);
				retVal = c.GetFromCache<List<DemoWatermarkRule>>(key, () =>
				{
					retVal = new List<DemoWatermarkRule>();
					XElement x = XElement.Load(StorageFile);
					foreach (XElement e in x.Descendants("DemoWaterMarkRule").Descendants())
					{
						DemoWatermarkRule rule = new DemoWatermarkRule(e.Value);
						retVal.Add(rule);
					}
					return retVal;
				});
				return retVal;
			}
		}

		private static string NewUrl
		{
			get;
			set;
		}

		private static string RemoveLastSlash(string url)
		{
			if (url.EndsWith("/"))
			{
				url = url.Substring(0, url.Length - 1);
				return RemoveLastSlash(url);
			}
			else
				return url;
		}

		/// <summary>
		/// The referrer URL takes precedence: the query string is checked only when referrerUrl is
		/// null. A match is a case-insensitive substring hit, so a rule of demo matches a referrer
		/// containing /Demo/page. No rules, or no match, gives false.
		/// </summary>
		public static bool IsDemo(Uri referrerUrl, string referrerQS)
		{
			bool retval = false;
			if (referrerUrl != null)
			{
				string url = referrerUrl.ToString();
				foreach (DemoWatermarkRule rule in WatermarkRules)
				{
					if (url.IndexOf(rule.DemoUrl, StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						retval = true;
						break;
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(referrerQS))
				{
					foreach (DemoWatermarkRule rule in WatermarkRules)
					{
						if (referrerQS.IndexOf(rule.DemoUrl, StringComparison.CurrentCultureIgnoreCase) != -1)
						{
							retval = true;
							break;
						}
					}
				}

			}

			return retval;
		}

		private class DemoWatermarkRule
		{
			public DemoWatermarkRule(string url)
			{
				DemoUrl = url;
			}

			public string DemoUrl { get; private set; }
		}
	}
}
