/*
 * Sends single HTTP requests with HttpWebRequest and keeps the outcome in instance fields. A
 * caller configures method and timeOut through the setters, calls one of the call* methods, then
 * reads getResContent, getResponseCode and getErrInfo. Each call* method writes resContent only
 * after the whole body is read. It appends failure text to errInfo and sets responseCode from the
 * response, including an error response carried by a WebException. These fields persist between
 * calls, so values from an earlier request stay visible until a later one overwrites them, and
 * errInfo is only appended to.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace BelreTra.Util
{
    public class HttpClientHelper{
        /// <summary>
        /// Starts with empty "url" and "data" entries; setReqContent replaces the whole dictionary
        /// rather than merging into it.
        /// </summary>
        Dictionary<string, string> reqContent;
        /// <summary>
        /// Holds the body of the last reply that was read to the end; a failed call leaves the
        /// previous value in place.
        /// </summary>
        string resContent;
        /// <summary>
        /// Read only by call, callSB and callLTF: call and callSB need POST, callLTF needs GET, and
        /// the other call* methods ignore it.
        /// </summary>
        string method;
        string errInfo;
        /// <summary>
        /// A unit count, not milliseconds. Each call* method multiplies it by its own factor, so
        /// the default of 1 gives 10 s in call and callJs, 5 s in callSB and 1 s in the others.
        /// </summary>
        int timeOut;
        /// <summary>
        /// Stays 0 until a response is seen. A failure with no response, such as a timeout or a
        /// name-resolution error, leaves the earlier code unchanged.
        /// </summary>
        int responseCode;
        public HttpClientHelper() {
            reqContent = new Dictionary<string, string>();
            reqContent["url"] = "";
            reqContent["data"] = "";
            resContent = "";
            method = "POST";
            errInfo = "";
            timeOut = 1;
            responseCode = 0;
        }
        /// <summary>
        /// Stores the caller's dictionary by reference, so later changes the caller makes to it are
        /// seen here.
        /// </summary>
        public void setReqContent(Dictionary<string, string> reqContent)
        {
            this.reqContent = reqContent;
        }

        public String getResContent()
        {
            return resContent;
        }

        public void setMethod(String method)
        {
            this.method = method;
        }

        /// <summary>
        /// Messages from every failure since construction are concatenated with no separator.
        /// </summary>
        public String getErrInfo()
        {
            return errInfo;
        }

        public void setTimeOut(int timeOut)
        {
            this.timeOut = timeOut;
        }
        public Int32 getResponseCode()
        {
            return responseCode;
        }
        /// <summary>
        /// Sends hex text as raw bytes. Nothing is sent unless method is "POST" (in any case), and
        /// then false is returned.
        /// </summary>
        public Boolean call(String url, String postData)
        {
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;

            try
            {
                // The match ignores case, so "post" also passes; any other method skips the
                // request and ends at the unsupported-method branch below.
                if (method.Equals("POST", StringComparison.OrdinalIgnoreCase))
                {
                    request = (HttpWebRequest)WebRequest.Create(url);
                    // With the default timeOut of 1 this is 10000 ms.
                    request.Timeout = timeOut * 10000;
                    // When postData is null no body is written, and request.Method keeps
                    // HttpWebRequest's default of GET even though method is POST.
                    if (postData != null)
                    {
                        byte[] data = ConvertHelper.HexStringToBytes(postData);
                        request.Method = "POST";
                        // ContentLength must be set before GetRequestStream, because
                        // HttpWebRequest rejects header changes once the request stream is open.
                        request.ContentLength = data.Length;
                        Stream outstream = request.GetRequestStream();
                        outstream.Write(data, 0, data.Length);
                        outstream.Close();
                    }
                    response = (HttpWebResponse)request.GetResponse();
                    // Encoding.Default is the platform default encoding, unlike the UTF-8 used by
                    // the other call* methods.
                    sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.Default);

                    resContent = sr.ReadToEnd();

                    sr.Close();
                    response.Close();
                }
            }
            catch (Exception e)
            {
                errInfo += e.Message;
                // A non-success status makes GetResponse throw a WebException that carries the
                // response.
                response = response ?? (e as WebException)?.Response as HttpWebResponse;
                if (response != null)
                {
                    responseCode = Convert.ToInt32(response.StatusCode);
                }
                return false;
            }
            // Reached only when the method check failed, since a successful read always assigns
            // response; the message includes the rejected method.
            if (response == null)
            {
                errInfo += "请求方式" + method + "不支持";
                return false;
            }
            // StatusCode is an enum, so the conversion yields the numeric HTTP status, for example
            // 200.
            responseCode = Convert.ToInt32(response.StatusCode);
            return true;
        }


        /// <summary>
        /// Posts JSON in UTF-8 and reads the reply as UTF-8.
        /// </summary>
        public Boolean callSB(String url, String postData)
        {
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;

            try
            {
                if (method.Equals("POST", StringComparison.OrdinalIgnoreCase))
                {
                    request = (HttpWebRequest)WebRequest.Create(url);
                    // Half the factor used by call: the default timeOut of 1 gives 5000 ms.
                    request.Timeout = timeOut * 5000;
                    if (postData != null)
                    {
                        // The JSON text is sent as UTF-8; a null postData again falls back to a
                        // GET with no body.
                        byte[] data = Encoding.UTF8.GetBytes(postData);
                        request.Method = "POST";
                        request.ContentType = "application/json";
                        request.ContentLength = data.Length;
                        Stream outstream = request.GetRequestStream();
                        outstream.Write(data, 0, data.Length);
                        outstream.Close();
                    }
                    response = (HttpWebResponse)request.GetResponse();
                    sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);

                    resContent = sr.ReadToEnd();

                    sr.Close();
                    response.Close();
                }
            }
            catch (Exception e)
            {
                errInfo += e.Message;
                // Same recovery as in call: an HTTP error status still sets responseCode before
                // false is returned.
                response = response ?? (e as WebException)?.Response as HttpWebResponse;
                if (response != null)
                {
                    responseCode = Convert.ToInt32(response.StatusCode);
                }
                return false;
            }
            if (response == null)
            {
                errInfo += "请求方式" + method + "不支持";
                return false;
            }
            responseCode = Convert.ToInt32(response.StatusCode);
            return true;
        }
        /// <summary>
        /// Builds a query URL as url + "?" + postData; postData must already be URL-encoded. It
        /// only runs when method is "GET", which must be set because the default is "POST";
        /// otherwise false is returned.
        /// </summary>
        public Boolean callLTF(String url, String postData)
        {
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            try
            {
                if (method.Equals("GET", StringComparison.OrdinalIgnoreCase))
                {
                    // postData is appended as is. For url U and postData a=1&b=2 the request goes
                    // to U?a=1&b=2, and a null postData leaves a trailing "?".
                    request = (HttpWebRequest)WebRequest.Create(url + "?" + postData);
                    request.Timeout = timeOut * 1000;
                    // No body is written, so the request uses HttpWebRequest's default GET method.
                    response = (HttpWebResponse)request.GetResponse();
                    sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);

                    resContent = sr.ReadToEnd();

                    sr.Close();
                    response.Close();
                }
            }
            catch (Exception e)
            {
                errInfo += e.Message;
                response = response ?? (e as WebException)?.Response as HttpWebResponse;
                if (response != null)
                {
                    responseCode = Convert.ToInt32(response.StatusCode);
                }
                return false;
            }
            if (response == null)
            {
                errInfo += "请求方式" + method + "不支持";
                return false;
            }
            responseCode = Convert.ToInt32(response.StatusCode);
            return true;
        }


        /// <summary>
        /// Posts UTF-8 text with no content type, or sends a GET with no body when postData is null
        /// or empty; method is not consulted. There is no unsupported-method branch, so when the
        /// try block completes, response has always been assigned.
        /// </summary>
        public Boolean callYL(String url, String postData)
        {
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeOut * 1000;
                if (!string.IsNullOrEmpty(postData))
                {
                    byte[] data = Encoding.UTF8.GetBytes(postData);
                    request.Method = "POST";
                    request.ContentLength = data.Length;
                    Stream outstream = request.GetRequestStream();
                    outstream.Write(data, 0, data.Length);
                    outstream.Close();
                }
                response = (HttpWebResponse)request.GetResponse();
                sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);

                resContent = sr.ReadToEnd();

                sr.Close();
                response.Close();

            }
            catch (Exception e)
            {
                errInfo += e.Message;
                response = response ?? (e as WebException)?.Response as HttpWebResponse;
                if (response != null)
                {
                    responseCode = Convert.ToInt32(response.StatusCode);
                }
                return false;
            }
            responseCode = Convert.ToInt32(response.StatusCode);
            return true;
        }

        /// <summary>
        /// Works like callYL but sets the User-Agent header and sends the body as text/xml, waiting
        /// 10 s at the default timeOut.
        /// </summary>
        public Boolean callJs(String url, String USER_AGENT, String postData)
        {
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            try
            {

                request = (HttpWebRequest)WebRequest.Create(url);
                // Set before any body is written, because headers cannot change after
                // GetRequestStream.
                request.UserAgent = USER_AGENT;
                request.Timeout = timeOut * 10000;
                if (!string.IsNullOrEmpty(postData))
                {
                    byte[] data = Encoding.UTF8.GetBytes(postData);
                    request.Method = "POST";
                    request.ContentType = "text/xml";
                    request.ContentLength = data.Length;
                    Stream outstream = request.GetRequestStream();
                    outstream.Write(data, 0, data.Length);
                    outstream.Close();
                }
                response = (HttpWebResponse)request.GetResponse();
                sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);

                resContent = sr.ReadToEnd();

                sr.Close();
                response.Close();

            }
            catch (Exception e)
            {
                errInfo += e.Message;
                response = response ?? (e as WebException)?.Response as HttpWebResponse;
                if (response != null)
                {
                    responseCode = Convert.ToInt32(response.StatusCode);
                }
                return false;
            }
            responseCode = Convert.ToInt32(response.StatusCode);
            return true;
        }

        /// <summary>
        /// Writes the header into the collection's non-public InnerCollection, found by reflection,
        /// and replaces any existing value for name. If the running framework has no such property,
        /// nothing happens.
        /// </summary>
        private void SetHeaderValue(WebHeaderCollection header, string name, string value)
        {
            var property = typeof(WebHeaderCollection).GetProperty("InnerCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (property != null)
            {
                var collection = property.GetValue(header, null) as NameValueCollection;
                collection[name] = value;
            }
        }

        /// <summary>
        /// Sends postData as UTF-8 JSON with signStr placed unchanged in the Authorization header.
        /// An empty postData turns the request into a GET with no body that still carries the
        /// header.
        /// </summary>
        public Boolean callYLPOST(String url, String postData, String signStr)
        {
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                // Added before GetRequestStream, since headers are fixed once the body stream is
                // opened.
                request.Headers.Add("Authorization", signStr);
                request.Timeout = timeOut * 1000;
                if (!string.IsNullOrEmpty(postData))
                {
                    byte[] data = Encoding.UTF8.GetBytes(postData);
                    request.Method = "POST";
 
                    request.ContentLength = data.Length;
                    // Setting ContentType after ContentLength is fine, because both come before
                    // GetRequestStream.
                    request.ContentType="application/json";
                    Stream outstream = request.GetRequestStream();
                    outstream.Write(data, 0, data.Length);
                    outstream.Close();                    
                }
                response = (HttpWebResponse)request.GetResponse();

                sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);

                resContent = sr.ReadToEnd();

                sr.Close();
                response.Close();

            }
            catch (Exception e)
            {
                errInfo += e.Message;
                response = response ?? (e as WebException)?.Response as HttpWebResponse;
                if (response != null)
                {
                    responseCode = Convert.ToInt32(response.StatusCode);
                }
                return false;
            }
            responseCode = Convert.ToInt32(response.StatusCode);
            return true;
        }

    }
}
