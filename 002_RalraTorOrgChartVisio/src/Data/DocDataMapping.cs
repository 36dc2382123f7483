/*
 * Stores a DataMapping as XML text in the document sheet's User.owDataMappingXml cell and reads it
 * back. SetDataMapping serializes without an XML declaration, turns double quotes into single
 * quotes, wraps the text in SolutionXML tags and quotes it as a formula string. GetDataMapping
 * strips those tags and deserializes, returning null when the cell is absent or lacks the opening
 * tag.
 */
using System;
using RalraTor.OrgChart.Visio.Extensions;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Data
{
    public class DocDataMapping
	{
		// We don't define one of these for the page, since all of the
		// settings are configured at the document level

		public static DataMapping GetDataMapping(Document visDoc)
		{
			Shape shpDocSheet = visDoc.DocumentSheet;
			string strCustMap = shpDocSheet.ResultStrOrNull("User.owDataMappingXml");

			if (strCustMap == null)
				return null;

			if (strCustMap.StartsWith("<SolutionXML>"))
			{
				strCustMap = strCustMap.Substring(13);

				if (strCustMap.EndsWith("</SolutionXML>"))
					strCustMap = strCustMap.Substring(0, strCustMap.Length - 14);
			}
			else
			{
				return null;
			}

			return XmlUtils.DeserializeFromString<DataMapping>(strCustMap);
		}

		public static void SetDataMapping(Document visDoc, DataMapping dm)
		{
			Shape shpDocSheet = visDoc.DocumentSheet;
			string strXML = XmlUtils.SerializeToString<DataMapping>(dm, true);

			// The XML is stored as one double-quoted formula string, so any double quote left
			// inside would end that string early.
			strXML = strXML.Replace("\"", "'");
			strXML = "\"<SolutionXML>" + strXML + "</SolutionXML>\"";

			shpDocSheet.UserValFormulaForceU("owDataMappingXml", strXML, true);
		}
    }
}
