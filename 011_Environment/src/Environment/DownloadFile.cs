/*
 * Streams the body of an HTTP GET response into a local file, reading headers first so the content
 * is copied in chunks rather than held whole in memory.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Environment
{
	public static class DownloadFile
	{
		public static async Task DownloadFileAsync(Uri uri, string filename)
		{
			HttpClient client;
			client = new HttpClient();
			try
			{
				// ResponseHeadersRead returns once headers arrive, so the copy below reads the
				// body from the network while it writes.
				HttpResponseMessage responseMessage = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
				try
				{
					// A failed status throws here, before the target file is created or truncated.
					responseMessage.EnsureSuccessStatusCode();
					Stream providedStream = await responseMessage.Content.ReadAsStreamAsync();
					FileStream fileStream = null;
					try
					{
						// FileMode.Create overwrites an existing file, and FileShare.None keeps
						// other readers and writers out until the stream is disposed.
						fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None, 8192, useAsync: true);
						await providedStream.CopyToAsync(fileStream);
					}
					finally
					{
						if (fileStream != null)
						{
							((IDisposable)fileStream).Dispose();
						}
						if (providedStream != null)
						{
							((IDisposable)providedStream).Dispose();
						}
					}
				}
				finally
				{
					if (responseMessage != null)
						((IDisposable)responseMessage).Dispose();
				}
			}
			catch(Exception)
            {
				throw;
            }
		}
	}
}
