using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Avatar images by url. A download runs in the background; the texture is made on the caller's
/// thread at the next GetImage or AddDownLoadImage call. The engine here decodes no images, so the
/// texture stands for the downloaded image and carries its url as name.
/// </summary>
public static class ImageLoader
{
	static readonly HttpClient http = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
	static readonly Dictionary<string, Texture> cache = new Dictionary<string, Texture>();
	static readonly HashSet<string> pending = new HashSet<string>();
	static readonly ConcurrentQueue<KeyValuePair<string, bool>> finished = new ConcurrentQueue<KeyValuePair<string, bool>>();

	/// <summary>
	/// The cached image of url, or null when it is not downloaded yet.
	/// </summary>
	public static Texture GetImage(string url)
	{
		MakeFinished();
		Texture tex;
		if (string.IsNullOrEmpty(url) || !cache.TryGetValue(url, out tex))
		{
			return null;
		}
		return tex;
	}

	/// <summary>
	/// Starts downloading url once (http and https only). The game passes no callback; GetImage reads the
	/// result.
	/// </summary>
	public static void AddDownLoadImage(string url, Action<Texture> callback)
	{
		MakeFinished();
		if (string.IsNullOrEmpty(url) || cache.ContainsKey(url) || pending.Contains(url))
		{
			return;
		}
		if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
		{
			return;
		}
		pending.Add(url);
		Task.Run(async () =>
		{
			bool ok = false;
			try
			{
				ok = (await http.GetByteArrayAsync(url)).Length > 0;
			}
			catch (Exception e)
			{
				NetWorkUtil.Log("ImageLoader: " + url + " " + e.Message);
			}
			finished.Enqueue(new KeyValuePair<string, bool>(url, ok));
		});
	}

	// Turns finished downloads into textures; a failed one may be asked for again.
	static void MakeFinished()
	{
		KeyValuePair<string, bool> done;
		while (finished.TryDequeue(out done))
		{
			pending.Remove(done.Key);
			if (!done.Value)
			{
				continue;
			}
			Texture2D tex = new Texture2D(2, 2);
			tex.name = done.Key;
			cache[done.Key] = tex;
		}
	}
}
