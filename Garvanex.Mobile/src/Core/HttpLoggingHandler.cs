/*
 * Sits in an HttpClient handler chain and, for each call, builds one text block describing the
 * outgoing request and the incoming response, then writes it to the debug output. SendAsync
 * appends the request line, headers and, when allowed, the body to a StringBuilder, then passes
 * the request to the inner handler. It then appends the status line, headers, body and elapsed
 * time. ShouldSkipContentLogging and IsTextBasedContentType decide whether bodies are read as
 * strings. Exceptions are reported to App Center Crashes and rethrown, and the block is written in
 * the finally step, so a failed call still logs what had been gathered.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace Garvanex.Mobile.Core
{
    /// <summary>
    /// The http logging handler.
    /// </summary>
    public class HttpLoggingHandler : System.Net.Http.DelegatingHandler
    {
        /// <summary>
        /// Compared whole against Uri.AbsolutePath, case-sensitively and without the query, so a
        /// path such as "/images/add/" or "/Images/add" is not skipped.
        /// </summary>
        private readonly string[] pathsToSkipContentLogging = new[] { "/images/add", "/user/avatar/replace" };

        /// <summary>
        /// Substrings searched for in the lowercased Content-Type value; for example
        /// "application/json; charset=utf-8" contains "json" and counts as text, while "image/jpeg"
        /// matches none of them.
        /// </summary>
        private readonly string[] types = { "html", "text", "xml", "json", "txt", "x-www-form-urlencoded" };

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpLoggingHandler"/> class.
        /// </summary>
        public HttpLoggingHandler()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpLoggingHandler"/> class.
        /// </summary>
        /// <param name="innerHandler">The inner handler.</param>
        public HttpLoggingHandler(System.Net.Http.HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        /// <summary>
        /// Returns true only when the request path exactly equals an entry of
        /// pathsToSkipContentLogging; the one result governs both the request body and the response
        /// body.
        /// </summary>
        private bool ShouldSkipContentLogging(Uri uri)
        {
            if (pathsToSkipContentLogging.Contains(uri.AbsolutePath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The send async.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        protected override async Task<System.Net.Http.HttpResponseMessage> SendAsync(
            System.Net.Http.HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            var watch = Stopwatch.StartNew();
            var builder = new StringBuilder();
            string requestIdentifier = string.Empty;

            try
            {
                // Awaiting a one-millisecond delay with the token makes an already cancelled token
                // throw here, before anything is logged; that exception reaches the catch block
                // while the identifier is still empty.
                await Task.Delay(1, cancellationToken).ConfigureAwait(false);
                DateTime start = DateTime.Now;

                // Every log line carries this prefix, so the lines of one call can be picked out
                // when calls overlap in the debug output.
                requestIdentifier = "[HttpLoggingHandler " + request.RequestUri.PathAndQuery + " - Request]";

                var skipContentLogging = ShouldSkipContentLogging(request.RequestUri);

                builder.AppendLine(requestIdentifier + "========Request Start==========");
                // Produces a line such as "GET /sites?x=1 https/1.1" after the prefix; the scheme
                // stays lower case here, unlike the upper-cased scheme on the response status
                // line.
                builder.AppendLine(string.Format("{0} {1} {2} {3}/{4}", requestIdentifier, request.Method, request.RequestUri.PathAndQuery, request.RequestUri.Scheme, request.Version));
                builder.AppendLine(requestIdentifier + " Host: " + request.RequestUri.Scheme + "://" + request.RequestUri.Host);

                foreach (var header in request.Headers)
                {
                    builder.AppendLine(requestIdentifier + " " + header.Key + ": " + string.Join(", ", header.Value));
                }

                if (request.Content != null)
                {
                    foreach (var header in request.Content.Headers)
                    {
                        builder.AppendLine(requestIdentifier + " " + header.Key + ": " + string.Join(", ", header.Value));
                    }

                    builder.AppendLine(requestIdentifier + " Content:");

                    // Nothing is read on the paths to skip. Elsewhere StringContent is read
                    // whatever its headers say; other content is read only when a Content-Type
                    // header names a text type, so binary uploads are not turned into strings.
                    if (!skipContentLogging && (request.Content is System.Net.Http.StringContent || this.IsTextBasedContentType(request.Headers) || this.IsTextBasedContentType(request.Content.Headers)))
                    {
                        var result = await request.Content.ReadAsStringAsync();

                        builder.AppendLine(requestIdentifier + " " + result);
                    }
                }

                // Only here is the request passed to the inner handler; everything appended before
                // describes the request, everything after describes the response.
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                builder.AppendLine(requestIdentifier + "==========Request End==========");

                // The prefix is rebuilt with a Response suffix only after the inner handler
                // returns, so an exception thrown by that handler is still labelled Request.
                requestIdentifier = "[HttpLoggingHandler " + request.RequestUri.PathAndQuery + " - Response]";
                builder.AppendLine(requestIdentifier + "=========Response Start=========");

                builder.AppendLine(
                    string.Format(
                        "{0} {1}/{2} {3} {4}",
                        requestIdentifier,
                        request.RequestUri.Scheme.ToUpper(),
                        response.Version,
                        (int)response.StatusCode,
                        response.ReasonPhrase));

                foreach (var header in response.Headers)
                {
                    builder.AppendLine(requestIdentifier + " " + header.Key + ": " + string.Join(", ", header.Value));
                }

                if (response.Content != null)
                {
                    foreach (var header in response.Content.Headers)
                    {
                        builder.AppendLine(requestIdentifier + " " + header.Key + ": " + string.Join(", ", header.Value));
                    }

                    builder.AppendLine(requestIdentifier + " Content:");

                    // As for the request, skipped paths never log the response body; other
                    // responses are read as a string only when the content is StringContent or the
                    // headers declare a text type.
                    if (!skipContentLogging && (response.Content is System.Net.Http.StringContent || this.IsTextBasedContentType(response.Headers) || this.IsTextBasedContentType(response.Content.Headers)))
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        builder.AppendLine(requestIdentifier + " " + result);
                    }
                }

                // Elapsed time runs from start, taken just after the delay, to after the response
                // body was read, and prints as a TimeSpan such as 00:00:00.2500000.
                builder.AppendLine(string.Format("{0} Duration: {1}", requestIdentifier, DateTime.Now - start));

                watch.Stop();
                builder.AppendLine(requestIdentifier + "==========Response End==========");

                return response;
            }
            catch (Exception exp)
            {
                // The error goes to App Center first; the bare throw then rethrows it with its
                // original stack trace.
                Crashes.TrackError(exp);
                builder.AppendLine(requestIdentifier + " EXCEPTION OCCURED: " + exp.Message);

                throw;
            }
            finally
            {
                watch.Stop();
                // Runs after success, failure and cancellation alike and writes the whole block in
                // one call, so after a failure the output ends with the EXCEPTION line.
                Debug.WriteLine(builder.ToString());
            }
        }

        /// <summary>
        /// Joins all Content-Type values with spaces, lowercases them and returns true if any entry
        /// of types appears as a substring; when the header is absent it returns false.
        /// </summary>
        private bool IsTextBasedContentType(HttpHeaders headers)
        {
            System.Collections.Generic.IEnumerable<string> values;
            if (!headers.TryGetValues("Content-Type", out values))
            {
                return false;
            }

            var header = string.Join(" ", values).ToLowerInvariant();

            return this.types.Any(t => header.Contains(t));
        }
    }
}
