/*
 * Reads a SOAP response and copies its app parameters into Global.AppStateSettings. It returns
 * "success", "soap_null" when no element is literally named "soap:Envelope", or "-1" when parsing
 * or reading throws. For each GetParametersForAppResponse_Data element, it stores the connection
 * path, a photo upload URL built from it, the supported status and a popup message. Later elements
 * overwrite earlier ones. Settings written before an exception stay in place. ReplaceCharXml
 * escapes ampersands in a string.
 */
using System;
using System.Xml;
using JalnoTec.Core.Constants;

namespace JalnoTec.Core.Utils
{
    public class XMLUtilities
    {
        public static string InitWithXMLString(string xmlString)
        {
            string result = "success";

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external resources such as DTDs
                // while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlString);

                // Matching is by the qualified name, so an envelope using a different prefix
                // returns "soap_null".
                XmlNodeList rootNode = xmlDoc.GetElementsByTagName("soap:Envelope");
                if (rootNode == null || (rootNode != null && rootNode.Count <= 0))
                    return "soap_null";

                foreach (XmlNode node in xmlDoc.GetElementsByTagName("GetParametersForAppResponse_Data"))
                {
                    XmlElement element = (XmlElement)node;
                    // A missing ConnectionPath or SupportedStatus child gives null at [0], which
                    // throws and produces "-1".
                    string connectionPath = element.GetElementsByTagName("ConnectionPath")[0].InnerText;
                    string supportedStatus = element.GetElementsByTagName("SupportedStatus")[0].InnerText;

                    Global.AppStateSettings.CONNECTION_PATH = connectionPath;
                    Global.AppStateSettings.URL_PHOTO_WEBSERVICE = connectionPath + "/webservices/Master.asmx/UploadPhotoData";
                    Global.AppStateSettings.GET_PARAMS_FOR_APP_POPUP_STATUS = supportedStatus;

                    XmlNodeList messageNodes = element.GetElementsByTagName("Message");
                    if (messageNodes != null && messageNodes.Count > 0)
                    {
                        string message = element.GetElementsByTagName("Message")[0].InnerText;
                        // Trace: a non-empty message is stored whatever the status, and an empty
                        // one becomes "NOTSUPPORTED". With no Message element at all, the previous
                        // popup message stays.
                        if (supportedStatus.Equals("2") && !message.Equals(""))
                        {
                            Global.AppStateSettings.GET_PARAMS_FOR_APP_POPUP_MSG = message;
                        }
                        else if (message.Equals(""))
                        {
                            Global.AppStateSettings.GET_PARAMS_FOR_APP_POPUP_MSG = "NOTSUPPORTED";
                        }
                        else
                        {
                            Global.AppStateSettings.GET_PARAMS_FOR_APP_POPUP_MSG = message;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = "-1";

                Console.WriteLine(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Replaces the character XML.
        /// </summary>
        /// <returns>The character XML.</returns>
        /// <param name="xml">Xml.</param>
        public static string ReplaceCharXml(string xml)
        {
            // Every '&' is replaced, including ones that already start an entity, so "&amp;"
            // becomes "&amp;amp;".
            return xml.Replace("&", "&amp;");
        }
    }
}
