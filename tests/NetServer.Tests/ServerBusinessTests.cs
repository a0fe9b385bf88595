using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using NetServer;
using Xunit;

// 服务器地址与模块都是静态的，测试不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetServer.Tests
{
	public class ServerBusinessTests
	{
		#region 测试服务器
		/// <summary>
		/// 服务器收到的请求
		/// </summary>
		private record Seen(string Method, string RawUrl, string ContentType, string Body);

		/// <summary>
		/// 在127.0.0.1的空闲端口上启动服务器，把库指向它，发出请求；服务器记下收到的请求并以给定的状态和内容回答
		/// </summary>
		private static async Task<(ServerResponse Response, Seen Seen)> Exchange(Func<Task<ServerResponse>> request, string strAnswer, int nStatus = 200)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			using HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
			listener.Start();
			Task<Seen> server = Task.Run(async () =>
			{
				HttpListenerContext context = await listener.GetContextAsync();
				string strBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				context.Response.StatusCode = nStatus;
				byte[] btAnswer = Encoding.UTF8.GetBytes(strAnswer);
				context.Response.OutputStream.Write(btAnswer, 0, btAnswer.Length);
				context.Response.Close();
				return new Seen(context.Request.HttpMethod, context.Request.RawUrl, context.Request.ContentType, strBody);
			});

			ServerBusiness.SetServer("http://127.0.0.1:" + nPort);
			ServerResponse response = await request();
			return (response, await server);
		}
		#endregion

		[Fact]
		public async Task Test_ReturnsTheServersAnswerAfterAPostToTheRoot()
		{
			var (response, seen) = await Exchange(ServerBusiness.Test, "pong");

			Assert.Equal("POST /", seen.Method + " " + seen.RawUrl);
			Assert.True(response.IsSuccessed);
			Assert.Equal("pong", response.Content);
		}

		[Fact]
		public async Task Test_EmptyAnswerAndErrorStatusFail()
		{
			var (response, _) = await Exchange(ServerBusiness.Test, "");
			Assert.False(response.IsSuccessed);
			Assert.Equal("服务器地址无效，请重新输入", response.Error);

			await Assert.ThrowsAsync<WebException>(() => Exchange(ServerBusiness.Test, "broken", 500));
		}
	}
}
