// 后端Web服务器的替身（stand-in）：真正的后端服务器在此无法获得。
// 它监听给定的地址，对每个请求回答其方法与原始地址（如 POST /type1/），下一行起是收到的请求体。
using System;
using System.IO;
using System.Net;
using System.Text;

namespace BackEnd
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			string strPrefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(strPrefix);
			listener.Start();
			Console.WriteLine("Stand-in back-end server listening on " + strPrefix);

			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				MemoryStream body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);

				// 第一行：方法与原始地址；其后：收到的请求体
				byte[] btLine = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.RawUrl + "\n");
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(btLine, 0, btLine.Length);
				body.WriteTo(context.Response.OutputStream);
				context.Response.Close();
			}
		}
	}
}
