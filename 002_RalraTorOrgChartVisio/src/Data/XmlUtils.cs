/*
 * Helpers over System.Xml for finding elements by name, collecting text-only elements, running
 * XmlSerializer round trips through files and strings, and pretty-printing XML. GetAllChildNodes
 * relies on the recursive walker m_getAllChildElements to gather every descendant whose only child
 * is text, then removes the excluded names. The file and string serializers close their reader or
 * writer in finally and rethrow any failure. GetFormattedXml instead logs the error and returns
 * its input, while GetFormattedXml2 lets parse errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.Data
{
	public class XmlUtils
	{
		/// <summary>
		/// Matches direct child elements only, by qualified Name including any prefix; text and
		/// comment nodes are skipped.
		/// </summary>
		public static List<XmlElement> GetChildElements(XmlElement elParent, String elName)
		{
			List<XmlElement> lChildren = new List<XmlElement>();

			foreach (XmlElement el2 in elParent.ChildNodes.OfType<XmlElement>())
			{
				if (el2.Name == elName)
				{
					lChildren.Add(el2);
				}
			}
			return lChildren;
		}
		/// <summary>
		/// Looks at every depth and returns null both when there is no match and when there is more
		/// than one.
		/// </summary>
		public static XmlElement GetSingleDescendantElement(XmlElement elParent, String subElementName)
		{
			XmlNodeList nlElements = elParent.GetElementsByTagName(subElementName);

			if (nlElements.Count == 1)
				return (XmlElement)(nlElements.Item(0));

			return null;
		}
		/// <summary>
		/// Same null rule as above, but only direct children are considered.
		/// </summary>
		public static XmlElement GetSingleChildElement(XmlElement elParent, String subElementName)
		{
			XmlNodeList nlElements = elParent.ChildNodes;
			List<XmlElement> lstElements = new List<XmlElement>();

			foreach (XmlElement el in nlElements.OfType<XmlElement>())
			{
				if (el.Name == subElementName)
					lstElements.Add(el);
			}

			if (lstElements.Count == 1)
				return lstElements[0];

			return null;
		}
		public static List<XmlNode> GetAllChildNodes(XmlElement elParent, String excludeList)
		{
			List<XmlNode> retval = new List<XmlNode>();
			List<String> exclList = new List<string>();
			// "a;b" excludes elements named a and b; an empty list yields a single empty name,
			// which no element has, so nothing is excluded.
			String[] exclArray = excludeList.Split(new char[] { ';' });

			foreach (String val in exclArray)
				exclList.Add(val);

			m_getAllChildElements(elParent, retval);

			// Walks backward so that RemoveAt never shifts an entry that has not been checked yet.
			for (int i = retval.Count - 1; i >= 0; i--)
			{
				if (exclList.Contains(retval[i].Name))
					retval.RemoveAt(i);
			}

			return retval;
		}

		public static T DeserializeFromFile<T>(string fileName)
		{
			XmlSerializer serializer;
			StreamReader reader = null;

			try
			{
				serializer = new XmlSerializer(typeof(T));
				reader = new StreamReader(fileName);

				return (T)serializer.Deserialize(reader);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}
			}
		}

		public static T DeserializeFromString<T>(string xmlText)
		{
			XmlSerializer serializer;
			StringReader reader = null;

			try
			{
				serializer = new XmlSerializer(typeof(T));
				reader = new StringReader(xmlText);

				return (T)serializer.Deserialize(reader);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}
			}
		}

		public static void SerializeToFile<T>(T model, string fileName)
		{
			XmlSerializer serializer;
			StreamWriter writer = null;

			try
			{
				serializer = new XmlSerializer(typeof(T));
				writer = new StreamWriter(fileName);

				serializer.Serialize(writer, model);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
					writer.Dispose();
				}
			}
		}

		public static string SerializeToString<T>(T model, bool omitXmlDeclaration)
		{
			try
			{
				// A null model yields null rather than an empty string.
				if (model != null)
				{
					StringBuilder sb = new StringBuilder();
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.OmitXmlDeclaration = omitXmlDeclaration;

					using (XmlWriter writer = XmlWriter.Create(sb, settings))
					{
						XmlSerializer serializer = new XmlSerializer(typeof(T));
						serializer.Serialize(writer, model);
					}

					return sb.ToString();
				}
				return null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Opens the file with the program the shell associates with it, and throws with a
		/// localized message when the file does not exist.
		/// </summary>
		public static void ShowInBrowser(string fileName)
		{
			if (File.Exists(fileName))
			{
				System.Diagnostics.Process.Start(fileName);
			}
			else
			{
				string strErrorMsg = String.Format(Resource.Error_FileMissing, fileName);

				throw new Exception(strErrorMsg);
			}
		}

		public static string GetFormattedXml(string xmlText)
		{
			StringReader strReader = null;
			XmlTextReader xmlReader = null;
			StringWriter strWriter = null;
			XmlTextWriter xmlWriter = null;
			try
			{
				strReader = new StringReader(xmlText);
				xmlReader = new XmlTextReader(strReader);
				// With no resolver, the reader does not fetch external DTDs or entities.
				xmlReader.XmlResolver = null;
				// Dropping the input's whitespace lets the indented writer lay out the nodes
				// afresh instead of mixing old and new spacing.
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				strWriter = new StringWriter();
				xmlWriter = new XmlTextWriter(strWriter);

				xmlWriter.Formatting = Formatting.Indented;

				// WriteNode moves the reader past the node it wrote
				xmlReader.Read();
				while (!xmlReader.EOF)
				{
					xmlWriter.WriteNode(xmlReader, true);
				}

				return strWriter.ToString();
			}
			catch (Exception ex)
			{
			    // Any parse or write error is logged as critical, and the unformatted input is
			    // returned, so callers always get text back.
			    Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Data.XmlUtils.GetFormattedXml", ex);
				return xmlText;
			}
			finally
			{
				if (xmlWriter != null)
					xmlWriter.Close();
				if (xmlReader != null)
					xmlReader.Close();
			}
		}

		/// <summary>
		/// Unlike GetFormattedXml, malformed input throws from LoadXml here.
		/// </summary>
		public static string GetFormattedXml2(string xmlText)
		{
			XmlDocument xmlDoc = new XmlDocument();

			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlText);

			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			XmlTextWriter xtw = new XmlTextWriter(sw);

			xtw.Formatting = Formatting.Indented;

			xmlDoc.Save(xtw);
			return sb.ToString();
		}

		/// <summary>
		/// Recurses into every node, including the ones it adds. For
		/// &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;c&gt;&lt;d&gt;y&lt;/d&gt;&lt;/c&gt;&lt;/a&gt; it
		/// collects b and d, while c is skipped because its child is an element.
		/// </summary>
		static void m_getAllChildElements(XmlNode elParent, List<XmlNode> elsList)
		{
			foreach (XmlNode el in elParent.ChildNodes)
			{
				if ((el.ChildNodes.Count == 1) &&
					(el.FirstChild.NodeType == XmlNodeType.Text))
					elsList.Add(el);
				m_getAllChildElements(el, elsList);
			}
		}
	}

}
