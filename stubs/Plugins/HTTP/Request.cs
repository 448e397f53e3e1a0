// Stand-in for the game's HTTP library (namespace HTTP): requests over HttpClient sharing one static cookie jar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] Bytes = new byte[0];

		public string Text
		{
			get { return Encoding.UTF8.GetString(Bytes); }
		}
	}

	/// <summary>
	/// Set bytes (and headers["Content-Type"]) for a body, then yield Send() in a coroutine; when
	/// it is done, either exception or response is set. Cookies go to and come from Request.cookies.
	/// </summary>
	public class Request
	{
		public static CookieContainer cookies = new CookieContainer();
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

		public string method;
		public Uri uri;
		public byte[] bytes;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public Response response;
		public Exception exception;
		volatile bool done;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		/// <summary>Starts the request; the returned enumerator yields null each frame until it is done.</summary>
		public IEnumerator Send()
		{
			done = false;
			response = null;
			exception = null;
			Task.Run(Run);
			return Wait();
		}

		IEnumerator Wait()
		{
			while (!done)
				yield return null;
		}

		async Task Run()
		{
			try {
				var msg = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
				if (bytes != null)
					msg.Content = new ByteArrayContent(bytes);
				foreach (KeyValuePair<string, string> h in headers) {
					if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
						msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				CookieContainer jar = cookies;
				string cookie = jar.GetCookieHeader(uri);
				if (cookie.Length > 0)
					msg.Headers.TryAddWithoutValidation("Cookie", cookie);
				using (HttpResponseMessage res = await client.SendAsync(msg)) {
					var r = new Response();
					r.status = (int)res.StatusCode;
					r.Bytes = await res.Content.ReadAsByteArrayAsync();
					IEnumerable<string> setCookies;
					if (res.Headers.TryGetValues("Set-Cookie", out setCookies)) {
						foreach (string c in setCookies)
							jar.SetCookies(uri, c);
					}
					response = r;
				}
			}
			catch (Exception e) {
				exception = e;
			}
			done = true;
		}
	}
}
