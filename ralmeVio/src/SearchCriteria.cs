/*
 * Turns a search request into a list of conditions, each holding an operator, a value and a type.
 * With no argument, GetConditions reads the current request's query string and splits it on '&'
 * into key=value pairs. Given a string, it splits that string on '/' into value_type segments. In
 * both forms the operator is chosen from the value's content: a comma gives "in", a hyphen gives
 * "between", and anything else gives "equals". The two encode methods go the other way, building a
 * path string or an '&'-joined query string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

public class SearchCriteria
{
    public string ConditionOperator { get; set; }
    public string ConditionValue { get; set; }
    public string ConditionType { get; set; }
    public SearchCriteria() { }

  
    public IList<SearchCriteria> GetConditions()
    {
        IList<SearchCriteria> conditions = GetConditions(string.Empty);
        return conditions;
    }

    public IList<SearchCriteria> GetConditions(string strCondition)
    {
        IList<SearchCriteria> conditions;
        if (strCondition.Equals(string.Empty))
        {
            //QueryString - keyword search
            string urlQuery = HttpContext.Current.Request.Url.Query;
            // If there is no query string, control falls through to the empty list at the end.
            if (!urlQuery.Equals(String.Empty))
            {
                conditions = GetCriteriaFromQS(urlQuery);
                return conditions;
            }
        }
        else
        {
            conditions = GetCriteriaFromURL(strCondition);
            return conditions;
        }
        return new List<SearchCriteria>();
    }

    public IList<SearchCriteria> GetCriteriaFromQS(string urlQuery)
    {
        List<SearchCriteria> conditions = new List<SearchCriteria>();
        char[] charSeparators = new char[] { '&' };
        // Every '?' is removed, not just the leading one; "?beds=2&&price=100-200" yields
        // "beds=2", "", "price=100-200", and the empty piece is skipped below.
        string[] qsArray = urlQuery.Replace("?", "").Split(charSeparators);
        foreach (string qsCriteria in qsArray)
        {
            if (!qsCriteria.Equals(string.Empty))
            {
                SearchCriteria cond = new SearchCriteria();
                DetectQueryCriteria(cond, qsCriteria);
                conditions.Add(cond);
            }
        }
        return conditions;

    }

    public IList<SearchCriteria> GetCriteriaFromURL(string strUrl)
    {
        List<SearchCriteria> conditions = new List<SearchCriteria>();
        char[] charSeparators = new char[] { '/' };
        // "3_beds/100-200_price/" splits into "3_beds", "100-200_price" and a trailing empty
        // segment that adds no condition.
        string[] wordCollection = strUrl.Split(charSeparators);
        foreach (string wordConditions in wordCollection)
        {
            if (!wordConditions.Equals(string.Empty))
            {
                SearchCriteria cond = new SearchCriteria();
                DetectURLCriteria(cond, wordConditions);
                conditions.Add(cond);
            }
        }
        return conditions;
    }
    private void DetectURLCriteria(SearchCriteria cond, string strCondition)
    {

        // The comma is tested first, so "1,2-3" becomes "in" rather than "between".
        if (strCondition.Contains(","))
        {
            cond.ConditionOperator = "in";
        }
        else
        {
            if (strCondition.Contains("-"))
            {
                cond.ConditionOperator = "between";
            }
            else
            {
                cond.ConditionOperator = "equals";
            }
        }
        if (strCondition.Contains("_"))
        {
            // The last underscore is used, so "a_b_town" gives type "town" and value "a_b"; a
            // segment with no underscore gets type "other".
            cond.ConditionType = strCondition.Substring(strCondition.LastIndexOf("_") + 1);
            cond.ConditionValue = strCondition.Substring(0, strCondition.LastIndexOf("_"));
        }
        else
        {
            cond.ConditionType = "other";
            cond.ConditionValue = strCondition;
        }
    }

    private void DetectQueryCriteria(SearchCriteria cond, string strCondition)
    {
        int equalsIndex = strCondition.IndexOf("=");
        string keyword = equalsIndex < 0 ? strCondition : strCondition.Substring(0, equalsIndex);
        // Every '=' is dropped from the value, so "k=a=b" gives value "ab"; a piece with no '='
        // gives an empty value, which falls to "equals".
        string value = equalsIndex < 0 ? string.Empty : strCondition.Substring(equalsIndex).Replace("=","");
        string condition = string.Empty;
        if (value.Contains(","))
            condition = "in";
        else
            if (value.Contains("-"))
                condition = "between";
            else
                condition = "equals";
        cond.ConditionType = keyword;
        cond.ConditionValue = value;
        cond.ConditionOperator = condition;
    }

    private string EncodeQueryToUrlCriteria(IList<SearchCriteria> conditionSet)
    {
        string strConditions = string.Empty;
        foreach (SearchCriteria condition in conditionSet)
        {
            // Two conditions ("3", "beds") and ("100-200", "price") give "/3_beds/100-200_price",
            // the shape GetCriteriaFromURL splits.
            strConditions += string.Format("/{0}_{1}", condition.ConditionValue, condition.ConditionType);
        }
        return strConditions;
    }

	public static string EncodeCriteriaListToUrl(IList<ralmeVio.DataCore.Criteria> criteriaList)
	{
		string strConditions = string.Empty;
		foreach (var condition in criteriaList)
		{
			// Each entry is prefixed with '&', so a non-empty result starts with '&' and an empty
			// list yields an empty string.
			strConditions += "&" + condition.ToQueryString();
		}
		return strConditions;
	}
}
