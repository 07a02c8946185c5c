// Tests of the core library's utilities: the SOAP parameters answer and external sign-out.
using System.Threading.Tasks;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Supports;
using JalnoTec.Core.Utils;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// These tests call the core utilities directly, with no Phone.
    /// </summary>
    public class UtilTests
    {
        [Theory]
        [InlineData("Please update", "Please update")]
        [InlineData("", "NOTSUPPORTED")]
        public void Parameters_for_the_app_are_read_from_the_soap_answer(string message, string shown)
        {
            // The answer is a SOAP envelope whose body holds GetParametersForAppResponse_Data with
            // the connection path, support status and message.
            var xml = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetParametersForAppResponse_Data><ConnectionPath>http://127.0.0.1:9/p</ConnectionPath>"
                + "<SupportedStatus>2</SupportedStatus><Message>" + message + "</Message>"
                + "</GetParametersForAppResponse_Data></soap:Body></soap:Envelope>";

            // A successful parse returns "success" and fills Global.AppStateSettings. The photo
            // URL is built from the connection path, and an empty Message is stored as
            // "NOTSUPPORTED".
            Assert.Equal("success", XMLUtilities.InitWithXMLString(xml));
            var settings = Global.AppStateSettings;
            Assert.Equal("http://127.0.0.1:9/p", settings.CONNECTION_PATH);
            Assert.Equal("http://127.0.0.1:9/p/webservices/Master.asmx/UploadPhotoData", settings.URL_PHOTO_WEBSERVICE);
            Assert.Equal("2", settings.GET_PARAMS_FOR_APP_POPUP_STATUS);
            Assert.Equal(shown, settings.GET_PARAMS_FOR_APP_POPUP_MSG);
        }

        [Theory]
        [InlineData("<Envelope/>", "soap_null")]
        [InlineData("<soap:Envelope", "-1")]
        public void Answers_that_are_not_soap_are_refused(string xml, string result)
        {
            // An envelope without the soap prefix gives "soap_null", and XML that does not parse
            // gives "-1".
            Assert.Equal(result, XMLUtilities.InitWithXMLString(xml));
        }

        [Fact]
        public void A_parameter_named_twice_keeps_its_last_value()
        {
            Assert.Equal("2", HttpSupport.GetParamFromUrl("http://127.0.0.1/?a=1&a=2")["a"]);
        }

        [Fact]
        public async Task Sign_out_before_sign_in_is_refused()
        {
            // An empty JSON object with null arguments is expected to yield an error entry of
            // "401".
            Assert.Equal("401", (await AuthUtil.ProcessExternalLogout("{}", null, null))["error"]);
        }
    }
}
