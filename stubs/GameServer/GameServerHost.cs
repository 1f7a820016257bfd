// Stand-in for the game's server: HTTP on a free 127.0.0.1 port, POST /System/<any>/<Endpoint>.php with form bodies, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class GameServerHost
	{
		readonly HttpListener listener = new HttpListener();
		readonly GameState state = new GameState();
		public string Url { get; private set; }

		public static GameServerHost Start()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var host = new GameServerHost { Url = "http://127.0.0.1:" + port };
			host.listener.Prefixes.Add(host.Url + "/");
			host.listener.Start();
			new Thread(host.Loop) { IsBackground = true }.Start();
			return host;
		}

		public void Stop()
		{
			listener.Close();
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			try
			{
				string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				string reply = null;
				if (path.Length == 3 && path[0] == "System" && path[2].EndsWith(".php"))
					reply = state.Answer(path[2].Substring(0, path[2].Length - 4), ParseForm(body));
				if (reply == null)
					context.Response.StatusCode = 404;
				else
				{
					byte[] bytes = Encoding.UTF8.GetBytes(reply);
					context.Response.ContentType = "text/plain; charset=utf-8";
					context.Response.ContentLength64 = bytes.Length;
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}
	}
}
