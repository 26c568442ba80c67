// Stands in for the studio's promo and ad-settings server, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Usage: PromoServer &lt;settings.json&gt; [--port N]
/// HEAD/GET of any non-image path: 200 text (the game's connection check, DockyardAdSettings.TEST_URL).
/// POST of any path: the settings file, read fresh each time, with every {server} replaced by this
/// server's base URL (DockyardAdSettings.URL). GET /promo.png and /close.png: the blank placeholders.
/// </summary>
static class Program
{
	static readonly string[] s_images = { "promo.png", "close.png" };
	static string s_settings;
	static string s_base;

	static int Main(string[] args)
	{
		int port = 8765;
		string settings = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port) && port > 0 && port < 65536) i++;
			else if (settings == null && !args[i].StartsWith("--")) settings = args[i];
			else return Usage("Unexpected or bad argument: " + args[i]);
		}
		if (settings == null) return Usage("No settings file given.");
		s_settings = Path.GetFullPath(settings);
		if (!File.Exists(s_settings)) return Usage("Settings file not found: " + s_settings);
		s_base = "http://127.0.0.1:" + port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(s_base);
		try { listener.Start(); }
		catch (HttpListenerException e) { Console.Error.WriteLine("Cannot listen on " + s_base + ": " + e.Message); return 1; }
		Console.WriteLine("Promo server listening on " + s_base);
		Console.Out.Flush();
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			Task.Run(() => Handle(context));
		}
	}

	static int Usage(string problem)
	{
		Console.Error.WriteLine(problem);
		Console.Error.WriteLine("Usage: PromoServer <settings.json> [--port N]   (default port 8765)");
		return 2;
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string path = request.Url.AbsolutePath;
		string line = request.HttpMethod + " " + path;
		try
		{
			int status = 200;
			string type = "text/plain; charset=utf-8";
			byte[] body;
			if (request.HttpMethod == "POST")
			{
				string form;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
				line += " " + DescribeForm(form);
				type = "application/json; charset=utf-8";
				body = Encoding.UTF8.GetBytes(File.ReadAllText(s_settings).Replace("{server}", s_base));
			}
			else if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
			{
				string name = path.TrimStart('/');
				string file = Path.Combine(AppContext.BaseDirectory, name);
				if (Array.IndexOf(s_images, name) >= 0 && File.Exists(file)) { type = "image/png"; body = File.ReadAllBytes(file); }
				else { status = 404; body = Encoding.UTF8.GetBytes("Not found: " + path + "\n"); }
			}
			else body = Encoding.UTF8.GetBytes("Promo server stand-in is up.\n");
			line += " -> " + status;
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			if (request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
		}
		catch (Exception e)
		{
			line += " -> 500 " + e.Message;
			try { response.StatusCode = 500; } catch (InvalidOperationException) { }
		}
		finally
		{
			try { response.Close(); } catch (Exception) { }
			Console.WriteLine(line);
			Console.Out.Flush();
		}
	}

	static string DescribeForm(string form)
	{
		List<string> fields = new List<string>();
		foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			fields.Add(key + "=" + value);
		}
		return "{" + string.Join(", ", fields) + "}";
	}
}
