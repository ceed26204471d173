using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
/// <summary>
/// Reads a server-sent event stream and raises one message per event block.
/// </summary>
internal sealed class SseClient : IDisposable
{
	private HttpClient client;
	private Stream stream;
	private CancellationTokenSource cancel;
	private EventHandler<SseMessageEventArgs> onMessageReceived = null;
	private EventHandler<Exception> onErrorReceived = null;
	private string authentication;
	private string authorization;

	public SseClient(bool hacked = false)
	{
		// iOS always takes the relaxed client setting, whatever the argument says.
		Boolean accepthacks = hacked || DeviceService.Current.Platform == MobileOS.iOS;
		this.client = HttpClientManager.Get(accepthacks, true, false, null, true);
		return;
	}
	
	public event EventHandler<SseMessageEventArgs> MessageReceived
	{
		add
		{
		EventHandler<SseMessageEventArgs> handler = value;
		var h = this.onMessageReceived;
		EventHandler<SseMessageEventArgs> h2;
		do
		{
			h2 = h;
			// Lock-free subscribe: retries until no other thread changed the list between the read
			// and the swap.
			h = System.Threading.Interlocked.CompareExchange(ref this.onMessageReceived, (EventHandler<SseMessageEventArgs>)Delegate.Combine(h2, handler), h2);
		} while (h != h2);
		}
		remove
		{
		EventHandler<SseMessageEventArgs> handler = value;
		var h = this.onMessageReceived;
		EventHandler<SseMessageEventArgs> h2;
		do
		{
			h2 = h;
			h = System.Threading.Interlocked.CompareExchange(ref this.onMessageReceived, (EventHandler<SseMessageEventArgs>)Delegate.Remove(h2, handler), h2);
		} while (h != h2);
		}
	}

	public event EventHandler<Exception> Error
	{
		add
		{
		EventHandler<Exception> handler = value;
		var h = this.onErrorReceived;
		EventHandler<Exception> h2;
		do
		{
			h2 = h;
			h = System.Threading.Interlocked.CompareExchange(ref this.onErrorReceived, (EventHandler<Exception>)Delegate.Combine(h2, handler), h2);
		} while (h != h2);
		}
		remove
		{
		EventHandler<Exception> handler = value;
		var h = this.onErrorReceived;
		EventHandler<Exception> h2;
		do
		{
			h2 = h;
			h = System.Threading.Interlocked.CompareExchange(ref this.onErrorReceived, (EventHandler<Exception>)Delegate.Remove(h2, handler), h2);
		} while (h != h2);
		}
	}

	public bool IsRunning
	{
		get
		{
		try
		{
			// Connected means a receive loop is live and has not been cancelled.
			return cancel != null && !cancel.IsCancellationRequested;
		}
		catch
		{
			return false;
		}
		}
	}

	public string GetAuthentication()
	{
		return this.authentication;
	}

	public void SetAuthentication(string value)
	{
		this.authentication = value;
	}

	public string GetAuthorization()
	{
		return this.authorization;
	}

	public void SetAuthorization(string value)
	{
		this.authorization = value;
	}

	private void OnErrorRaised(Exception ex)
	{
		var handler = this.onErrorReceived;
		if (handler != null)
			handler(this, ex);
	}

	private void OnMessageReceived(SseMessageEventArgs msg)
	{
		var handler = this.onMessageReceived;
		if (handler != null)
			handler(this, msg);
	}

	public async Task Start(string url, CancellationToken token)
	{
		// Any earlier stream is closed before a new request goes out.
		Stop();

		using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url))
		{
			if (!string.IsNullOrEmpty(this.GetAuthentication()))
				httpRequest.Headers.Add("Authentication", this.GetAuthentication());
			if (!string.IsNullOrEmpty(this.GetAuthorization()))
				httpRequest.Headers.Add("Authorization", this.GetAuthorization());
			// Returns once headers arrive, so the body can be read as an endless stream.
			var response = await client.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, token);
			response.EnsureSuccessStatusCode();
			var Stream = await response.Content.ReadAsStreamAsync();
			Connect(Stream);
		}
	}

	private void Connect(Stream stream)
	{
		Stop();
		cancel = new CancellationTokenSource();
		this.stream = stream;
		// Not awaited: the loop runs in the background and reports only through the events.
		ReceiveAll(cancel.Token);
	}

	/// <summary>
	/// Async void, so any exception must be caught here; nothing else could observe it.
	/// </summary>
	private async void ReceiveAll(CancellationToken token)
	{
		try
		{
			while (!token.IsCancellationRequested)
			{
				// A blank line ends an event, so each read returns one or more whole events.
				var lines = await this.stream.ReadMessages("\n\n", token);

				// After Stop the loop ends without reporting an error.
				if (token.IsCancellationRequested) 
					continue;
				
				// Null means the server closed the stream, which is treated as an error.
				if (lines == null)
					throw new Exception("No data to read");

				foreach (var l in lines.Select(l => l.Trim()))
				{
					if (!string.IsNullOrEmpty(l))
					{
						var id = string.Empty;
						var data = new StringBuilder();
						var e = string.Empty;

						foreach (var p in l.Split('\n'))
						{
							var sep = p.IndexOf(':');
							// Lines with no colon, or one in first place (comments), are skipped.
							if (sep > 0)
							{
								// Drops one space after the colon, so "data: x" and "data:x" both
								// give "x".
								var value = p.Length > sep + 1 && p[sep + 1] == ' ' ? p.Substring(sep + 2) : p.Substring(sep + 1);
								switch (p.Substring(0, sep))
								{
									case "retry":
										break;
									case "id":
										id = value;
										break;
									case "event":
										e = value;
										break;
									case "data":
										// Each data line gets its own newline, so multi-line data
										// keeps its breaks.
										data.AppendLine(value);
										break;
								}
							}
						}
						var msg = new SseMessageEventArgs();
						msg.Id = id;
						msg.EventType = e;
						msg.Data = data.ToString();
						this.OnMessageReceived(msg);
					}
				}
			}
		}
		catch (Exception ex)
		{
			// An error caused by our own cancellation is not reported.
			if (!token.IsCancellationRequested)
				this.OnErrorRaised(ex);
		}
		finally
		{
			// On an unexpected end the client cleans itself up, so IsConnected then returns false.
			if (!token.IsCancellationRequested)
				this.Stop();
		}
	}

	public void Stop()
	{
		if (cancel != null)
		{
			// Cleanup ignores failures, so calling it twice or on a broken stream is harmless.
			try { cancel.Cancel(); } catch { }
			try { cancel.Dispose(); } catch { }
			cancel = null;
		}

		if (stream != null)
		{
			try { stream.Dispose(); } catch { }
			stream = null;
		}
	}

	#region IDisposable

	public void Dispose()
	{

	}

	#endregion
}
}
