using Android.Content;
using Java.Lang;
using Java.Lang.Reflect;
using Java.Util;
using Org.Apache.Http;

namespace JalnoTec.Droid.Settings
{
    public class ProxySettings
    {
        /// <summary>
        /// Sets a proxy by reflection on the internal android.webkit.Network request queue. Returns
        /// false when the queue is not reachable or any Java exception is thrown.
        /// </summary>
        public static bool SetProxy(Context ctx, string host, int port)
        {
            bool retVal = false;

            try
            {
                Java.Lang.Object requestQueue = GetRequestQueue(ctx);
                if (requestQueue != null)
                {
                    //Create Proxy config
                    HttpHost proxyServer = new HttpHost(host, port, "http");

                    //Set the proxy
                    SetDeclaredField(requestQueue, "mProxyHost", proxyServer);
                    retVal = true;
                }
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }

            return retVal;
        }

        public static Java.Lang.Object GetRequestQueue(Context ctx)
        {
            Java.Lang.Object requestQueue = null;
            // Class.ForName throws ClassNotFoundException when the class does not exist. The null
            // check below does not handle that case; the exception reaches SetProxy's catch.
            Java.Lang.Class networkClass = Java.Lang.Class.ForName("android.webkit.Network");

            if (networkClass != null)
            {
                // Looks up getInstance by its declared parameter type, Context, which any
                // context subclass passes.
                Java.Lang.Object networkObj = InvokeMethod(networkClass, "getInstance", new Java.Lang.Object[] { ctx }, Java.Lang.Class.FromType(typeof(Context)));
                if (networkObj != null)
                {
                    requestQueue = GetDeclaredField(networkObj, "mRequestQueue");
                }
            }

            return requestQueue;
        }

        private static Java.Lang.Object GetDeclaredField(Java.Lang.Object obj, string name)
        {
            Java.Lang.Reflect.Field field = obj.Class.GetDeclaredField(name);
            // Setting Accessible lets private fields be read and written. This throws wherever the
            // runtime blocks that access.
            field.Accessible = true;
            return field.Get(obj);
        }

        private static Java.Lang.Object InvokeMethod(Java.Lang.Object obj, string methodName, Java.Lang.Object[] param, Java.Lang.Class types)
        {
            Java.Lang.Object retVal = null;

            //If the passed object is a Class type use it as the class 
            //otherwise use the classname from the object
            Java.Lang.Class c = obj.GetType() == typeof(Java.Lang.Class)
                                ? (Java.Lang.Class)obj
                                : obj.Class;

            //Check for types, this would be used with overloaded methods if needed
            //otherwise just get the method with no types
            if (types != null)
            {
                retVal = c.GetMethod(methodName, new Java.Lang.Class[] { types }).Invoke(obj, param);
            }
            else
            {
                retVal = c.GetMethod(methodName).Invoke(obj);
            }

            return retVal;
        }

        private static void SetDeclaredField(Java.Lang.Object obj, string name, Java.Lang.Object value)
        {
            Java.Lang.Reflect.Field field = obj.Class.GetDeclaredField(name);
            field.Accessible = true;
            field.Set(obj, value);
        }
    }
}
