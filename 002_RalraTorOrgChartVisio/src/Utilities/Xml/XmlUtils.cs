using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace RalraTor.OrgChart.Visio.Utilities.Xml {
  /// <summary>Methods to work with XML objects</summary>
  public class XmlUtils {


    #region Methods for finding XML subelements

    /// <summary>Format and return an XML string</summary>
    /// <param name="xmlText">An input XML string to format</param>
    /// <returns>An XML string that has indenting applied</returns>
    public static string GetFormattedXml(string xmlText) {
      // Copies the input node by node into an indenting writer; if parsing fails, the message is
      // written to the console and the original text is returned unchanged.
      StringReader sr = null;
      XmlTextReader xtr = null;
      StringWriter sw = null;
      XmlTextWriter xtw = null;

      try {
        sr = new StringReader(xmlText);
        xtr = new XmlTextReader(sr);
        // With no resolver, external DTDs and entities referenced by the text are not fetched.
        xtr.XmlResolver = null;
        xtr.WhitespaceHandling = WhitespaceHandling.None;

        sw = new StringWriter();
        xtw = new XmlTextWriter(sw);
        xtw.Formatting = Formatting.Indented;

        // WriteNode moves the reader past the node it wrote
        xtr.Read();
        while (!xtr.EOF) {
          xtw.WriteNode(xtr, true);
        }

        return sw.ToString();
      } catch (System.Exception ex) {
        Console.WriteLine(ex.Message);
        return xmlText;
      } finally {
        if (xtw != null) {
          xtw.Close();
        }
        if (xtr != null) {
          xtr.Close();
        }
      }
    }
    
    
    /// <summary>
    /// Unlike GetFormattedXml, malformed input throws from LoadXml instead of returning the input.
    /// </summary>
    public static string GetFormattedXml2(string xmlText) {
      XmlDocument doc = new XmlDocument();
      // No resolver, so external references in the text are not fetched while loading.
      doc.XmlResolver = null;
      doc.LoadXml(xmlText);

      StringBuilder sb = new StringBuilder();
      StringWriter sw = new StringWriter(sb);
      XmlTextWriter xtw = new XmlTextWriter(sw);
      xtw.Formatting = Formatting.Indented;

      doc.Save(xtw);
      return sb.ToString();
    }






    /// <summary>Get all descendants of an element</summary>
    /// <remarks>This is a helper function (called by GetAllChildNodes()) that uses
    /// recursion. It is called as if a private member function.</remarks>
    /// <param name="elParent">The element to search from</param>
    /// <param name="elsList">The List into which the results are placed</param>
    private static void m_getAllChildElements(XmlNode elParent, List<XmlNode> elsList) {
      // Collects only nodes whose sole child is a text node, that is, elements holding plain text;
      // recursion continues into every child whether or not it was collected.
      foreach (XmlNode childNode in elParent.ChildNodes) {
        if (childNode.ChildNodes.Count == 1 && childNode.FirstChild.NodeType == XmlNodeType.Text) {
          elsList.Add(childNode);
        }
        m_getAllChildElements(childNode, elsList);
      }
    }


    /// <summary>Gets all descended element not in the exclusion list</summary>
    /// <param name="elParent">The XmlElement to search</param>
    /// <param name="excludeList">A semicolon delimited list of element tags to exclude</param>
    /// <returns>A list of nodes not in the exclusion list</returns>
    public static List<XmlNode> GetAllChildNodes(XmlElement elParent, string excludeList) {
      List<XmlNode> allels = new List<XmlNode>();
      List<string> toEx = new List<string>();
      // Names are split on ';' and compared exactly and case-sensitively against node names.
      string[] cur = excludeList.Split( new char[] {';'});
      foreach (string x in cur) {
       toEx.Add(x);
      }

      m_getAllChildElements(elParent, allels);

      // Walks backwards so RemoveAt does not shift items that have not yet been checked.
      for (int i = allels.Count - 1; i >= 0; i--) {
        if (toEx.Contains(allels[i].Name)) {
          allels.RemoveAt(i);
        }
      }

      return allels;
    }

    /// <summary>Gets all immediate child element of an an element</summary>
    /// <param name="elParent">The element whose children are to be queued; children are elements
    /// whose parent element is the element argument</param>
    /// <param name="elName">The name of the child element needed on Reurn</param>
    /// <returns>The child elements with the given name</returns>
    public static List<XmlElement> GetChildElements(XmlElement elParent, string elName) {
      List<XmlElement> subList = new List<XmlElement>(); 
      // Only names equal to elName are kept; order follows document order.
      foreach (XmlElement childAsElement in elParent.ChildNodes.OfType<XmlElement>()) {
        if (childAsElement.Name == elName) {
          subList.Add(childAsElement);
        }
      }
      return subList;
    }


    /// <summary>Get a single, specific subelement of a parent XmlElement</summary>
    /// <param name="elParent">The parent XmlElement to examine for children</param>
    /// <param name="subElementName">The name of the child element to search for</param>
    public static XmlElement GetSingleDescendantElement(XmlElement elParent, string subElementName) {
      // GetElementsByTagName searches all descendants, not only direct children.
      XmlNodeList subNodes = elParent.GetElementsByTagName(subElementName);

      // No match and several matches both return null, so callers cannot tell the two apart.
      if (subNodes.Count == 1) {
        return (XmlElement)subNodes.Item(0);
      }

      return null;
    }


    /// <summary>
    /// Looks only at direct children; returns null when there is no match or more than one.
    /// </summary>
    public static XmlElement GetSingleChildElement(XmlElement elParent, string subElementName) {
      XmlNodeList subNodes = elParent.ChildNodes;

      List<XmlElement> matches = new List<XmlElement>();

      foreach (XmlElement el in subNodes.OfType<XmlElement>()) {
        if (el.Name == subElementName) {
          matches.Add(el);
        }
      }

      if (matches.Count == 1) {
        return matches[0];
      }
      return null;
    }


    #endregion // Methods for finding XML subelements



    #region Serialize or Deserialize

    /// <summary>Reads an XML Serialized Object from a named file</summary>
    /// <typeparam name="T">The type of object to deserialize from the file</typeparam>
    /// <param name="fileName">The filename of the file holding the XML serialized object</param>
    public static T DeserializeFromFile<T>(string fileName) {
      System.Xml.Serialization.XmlSerializer deser = null;
      StreamReader tr = null;

      // The reader is closed in finally, so the file is released even when deserialization throws.
      try {
        deser = new System.Xml.Serialization.XmlSerializer(typeof(T));
        tr = new System.IO.StreamReader(fileName);
        return (T) deser.Deserialize(tr);
      } catch (Exception ex) {
        throw ex;
      } finally {
        if (tr != null) {
          tr.Close();
          tr.Dispose();
        }
      }
    }

    /// <summary>Reads an XML Serialized Object from an xml text string</summary>
    /// <typeparam name="T">The type of object to deserialize from the file</typeparam>
    /// <param name="xmlText">An xml text string holding the serialized object</param>
    public static T DeserializeFromString<T>(string xmlText) {
      System.Xml.Serialization.XmlSerializer deser = null;
      StringReader tr = null;

      // The string reader is closed in finally whether or not deserialization succeeds.
      try {
        deser = new System.Xml.Serialization.XmlSerializer(typeof(T));
        tr = new StringReader(xmlText);
        return (T) deser.Deserialize(tr);
      } catch (Exception ex) {
        throw ex;
      } finally {
        if (tr != null) {
          tr.Close();
          tr.Dispose();
        }
      }
    }


    public static void SerializeToFile<T>(T model, string fileName) {

      System.Xml.Serialization.XmlSerializer serr = null;
      StreamWriter sWriter = null;

      // The writer is closed in finally, so the file handle is released even if serialization
      // fails part way.
      try {
        serr = new System.Xml.Serialization.XmlSerializer(typeof(T));
        sWriter = new System.IO.StreamWriter(fileName);
        serr.Serialize(sWriter, model);
      } catch (Exception ex) {
        throw ex;
      } finally {
        if (sWriter != null) {
          sWriter.Close();
          sWriter.Dispose();
        }
      }
    }



    /// <summary>
    /// A null model returns null rather than an empty document.
    /// </summary>
    public static string SerializeToString<T>(T model, bool omitXmlDeclaration) {
      try {
        if (model != null) {
          StringBuilder sb = new StringBuilder();
          // The writer is disposed before the builder is read, so all buffered output is flushed
          // into sb.
          using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings {
            OmitXmlDeclaration = omitXmlDeclaration
          })) {
            System.Xml.Serialization.XmlSerializer serializer =
              new System.Xml.Serialization.XmlSerializer(typeof(T));
            serializer.Serialize(writer, model);
          }
          return sb.ToString();
        }
        return null;
      } catch (Exception ex) {
        throw ex;
      }
    }

    #endregion // Serialize or Deserialize



    #region Utility test methods


    /// <summary>Show the xml file in the browser if it exists; just a testing method.</summary>
    /// <param name="fileName">Fully-qualified file to show in browser</param>
    public static void ShowInBrowser(string fileName) {
      // Process.Start opens the file with whatever program the shell associates with its
      // extension.
      if (File.Exists(fileName) == true) {
        Process.Start(fileName);
      } else {
        string msg = "File: \n\n\t" + fileName + "\n\ndoes not exist!";
        // A missing file raises an exception carrying the full path.
        throw new Exception(msg);
      }
    }

    #endregion // Utility test methods


  }
}
