/*
 * Packs a callback name, data and options into the JSON envelope the web view receives. For
 * example, ("f", 1) gives {"action":"xamarin","callback":"f","data":1,"option":null}.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalnoTec.Core.Utils
{
    public class ConvertObject
    {
        public static string ConvertToActionWebView(string functionName, object data, Dictionary<string, object> option = null)
        {
            return JsonConvert.SerializeObject(new
            {
                action = "xamarin",
                callback = functionName,
                data = data,
                option = option

            });
        }
    }
}
