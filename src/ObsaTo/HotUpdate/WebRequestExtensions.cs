/*
 * Turn a WebException into a normal return when the exception carries a server response, so
 * callers can read status codes such as 304 or 404; failures with no response, such as DNS errors,
 * are rethrown.
 */
using System;
using System.Net;

namespace ObsaTo.HotUpdate
{
    public static class WebRequestExtensions
    {
        public static WebResponse BetterEndGetResponse(this WebRequest request, IAsyncResult asyncResult)
        {
            try
            {
                return request.EndGetResponse(asyncResult);
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    return ex.Response;
                }

                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        public static WebResponse BetterGetResponse(this WebRequest request)
        {
            try
            {
                return request.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    return ex.Response;
                }

                throw;
            }
        }
    }
}
