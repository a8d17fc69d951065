// Stand-in for the game's own server, not its code: on 127.0.0.1, it answers a GET with the file of
// that path in its folder, the query left aside, and 404 where there is none.
// Usage: AppServer PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Threading;

public static class AppServer {
	public static HttpListener Start(int port, string folder) {
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext c;
				try { c = listener.GetContext(); } catch (HttpListenerException) { return; }
				string path = Path.Combine(folder, c.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(path)) c.Response.OutputStream.Write(File.ReadAllBytes(path));
				else c.Response.StatusCode = 404;
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	public static void Main(string[] args) {
		Start(int.Parse(args[0]), args[1]);
		Console.WriteLine("serving " + args[1] + " on 127.0.0.1:" + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}
}
