/*
 * Makes WebClient requests accept gzip and deflate responses and decompress them automatically, so
 * callers read plain content.
 */
using System.Net;

namespace AlbeLix.Components.Net
{
    public class WebClientGzip : WebClient
    {
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            WebRequest baseRequest = base.GetWebRequest(address);
            HttpWebRequest request = baseRequest as HttpWebRequest;
            // Non-HTTP requests lack AutomaticDecompression, so they pass through unchanged.
            if (request == null)
            {
                return baseRequest;
            }
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return request;
        }
    }
}
