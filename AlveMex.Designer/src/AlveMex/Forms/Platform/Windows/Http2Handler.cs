/*
 * An HttpClientHandler that sets each outgoing request's version to HTTP/2 before passing it to
 * the base handler, using one shared Version instance.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Forms.Platform.Windows
{
	internal class Http2Handler : HttpClientHandler
	{
		private static readonly Version Version20 = new Version(2, 0);

		 protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
			 CancellationToken cancellationToken)
		 {
			request.Version = Version20;
			return base.SendAsync(request, cancellationToken);
		 }
	}
}
