/*
 * Static helpers send a GET or POST through HttpClient and return the reply body as a string.
 * CreateHttpClient parses the URL, loads optional cookies for it and, for https addresses,
 * registers a certificate check. Post and Get then block on the async call. The body is returned
 * whatever the status code, so an error page comes back as ordinary text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace BelreTra.Util
{
    /// <summary>
    /// Synchronous wrappers over HttpClient. Each call builds a new client and handler and disposes
    /// them when the reply is read.
    /// </summary>
    public class HttpMethods
    {
        static RemoteCertificateValidationCallback certificateValidationCallback;

        public static HttpClient CreateHttpClient(string url, IDictionary<string, string> cookies = null)
        {
            HttpClient httpClient;
            HttpClientHandler handler = new HttpClientHandler();

            // The URL is parsed first, so a malformed url throws UriFormatException before any
            // cookie is set.
            Uri uri = new Uri(url);
            if (cookies != null)
            {
                foreach (var key in cookies.Keys)
                {
                    // Each pair becomes one "name=value" string, and SetCookies ties that cookie
                    // to uri.
                    var cookie = key + "=" + cookies[key];
                    handler.CookieContainer.SetCookies(uri, cookie);
                }
            }

            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // Adds a handler to the process-wide callback that accepts a certificate only when
                // there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                httpClient = new HttpClient(handler);
            }
            else
            {
                httpClient = new HttpClient(handler);
            }

            return httpClient;
        }

        public static string Post(string url, string jsonData)
        {
            using (HttpClient httpClient = CreateHttpClient(url))
            {
                var body = new StringContent(jsonData);
                // StringContent defaults to text/plain in UTF-8; this keeps the UTF-8 bytes but
                // replaces the type with application/json, dropping the charset parameter.
                body.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
                // Blocking on Result wraps any failure in an AggregateException.
                return httpClient.PostAsync(url, body).Result.Content.ReadAsStringAsync().Result;
            }
        }
        public static string Post(string url, byte[] req)
        {
            using (HttpClient httpClient = CreateHttpClient(url))
            {
                var body = new ByteArrayContent(req);
                return httpClient.PostAsync(url, body).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public static string Get(string url)
        {
            using (HttpClient httpClient = CreateHttpClient(url))
            {
                return httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
