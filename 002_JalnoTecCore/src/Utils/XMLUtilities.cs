using System;
using System.Xml;
using JalnoTec.Core.Constants;

namespace JalnoTec.Core.Utils
{
    public class XMLUtilities
    {
        public static string InitWithXMLString(string aXMLString)
        {
            string result = "success";

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(aXMLString);

                XmlNodeList rootNode = xmlDoc.GetElementsByTagName("soap:Envelope");
                if (rootNode == null || (rootNode != null && rootNode.Count <= 0))
                    return "soap_null";

                foreach (XmlNode lNode in xmlDoc.GetElementsByTagName("GetParametersForAppResponse_Data"))
                {
                    XmlElement lElement = (XmlElement)lNode;
                    string connectionPath = lElement.GetElementsByTagName("ConnectionPath")[0].InnerText;
                    string supportedStatus = lElement.GetElementsByTagName("SupportedStatus")[0].InnerText;

                    Global.AppStateSettings.CONNECTION_PATH = connectionPath;
                    Global.AppStateSettings.URL_PHOTO_WEBSERIVCE = connectionPath + "/webservices/Master.asmx/UploadPhotoData";
                    Global.AppStateSettings.GET_PARAMS_FOR_APP_POPUP_STATUS = supportedStatus;

                    XmlNodeList messageNodes = lElement.GetElementsByTagName("Message");
                    if (messageNodes != null && messageNodes.Count > 0)
                    {
                        string message = lElement.GetElementsByTagName("Message")[0].InnerText;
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
            return xml.Replace("&", "&amp;");
        }
    }
}
