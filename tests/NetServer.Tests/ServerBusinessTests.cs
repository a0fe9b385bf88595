/*
 * xUnit tests that run each library call against a one-shot HttpListener on a free loopback port
 * and check both what was sent (method, path, query, multipart body) and how the answer became a
 * ServerResponse. Exchange starts the listener before SetServer and the request, so the server is
 * already listening when the call goes out. Parts splits a captured multipart body so that the
 * assertions can check each field or file separately.
 */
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
		private record Seen(string Address, string Method, string RawUrl, string ContentType, string Body);

		/// <summary>
		/// 在127.0.0.1的空闲端口上启动服务器，把库指向它，发出请求；服务器记下收到的请求并以给定的状态和内容回答
		/// </summary>
		private static async Task<(ServerResponse Response, Seen Seen)> Exchange(Func<Task<ServerResponse>> request, string strAnswer, int nStatus = 200)
		{
			// Binding to port 0 makes the OS pick a free port; the probe is stopped straight away
			// so that HttpListener can bind the same number.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string strAddress = "http://127.0.0.1:" + nPort;

			using HttpListener listener = new HttpListener();
			// HttpListener prefixes must end with '/', otherwise Add throws.
			listener.Prefixes.Add(strAddress + "/");
			listener.Start();
			// The task serves exactly one request, so each Exchange covers a single library call;
			// the whole body is read before the answer is written.
			Task<Seen> server = Task.Run(async () =>
			{
				HttpListenerContext context = await listener.GetContextAsync();
				string strBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				// The status code has to be set before the body is written, because the first
				// write sends the headers.
				context.Response.StatusCode = nStatus;
				byte[] btAnswer = Encoding.UTF8.GetBytes(strAnswer);
				context.Response.OutputStream.Write(btAnswer, 0, btAnswer.Length);
				context.Response.Close();
				return new Seen(strAddress, context.Request.HttpMethod, context.Request.RawUrl, context.Request.ContentType, strBody);
			});

			ServerBusiness.SetServer(strAddress);
			ServerResponse response = await request();
			// The library's response is awaited first, so an exception from the request (such as
			// on status 500) propagates before the server task is awaited, and the using statement
			// still disposes the listener.
			return (response, await server);
		}

		/// <summary>
		/// 按Content-Type中的分界符拆分multipart正文，返回各部分的（头部，内容）；分界符必须以结束符关闭正文
		/// </summary>
		private static List<(string Header, string Content)> Parts(Seen seen)
		{
			Assert.StartsWith("multipart/form-data; boundary=", seen.ContentType);
			string strBoundary = seen.ContentType.Substring("multipart/form-data; boundary=".Length);
			// Prefixing "\r\n" makes the first delimiter match the same pattern as the rest; e.g.
			// "--B\r\nH\r\n\r\nLi\r\n--B--\r\n" splits into "", "\r\nH\r\n\r\nLi" and "--\r\n".
			string[] arrSegment = ("\r\n" + seen.Body).Split("\r\n--" + strBoundary);
			// The final segment must be exactly "--\r\n", i.e. a closing delimiter followed by
			// CRLF with nothing after it.
			Assert.Equal("--\r\n", arrSegment[arrSegment.Length - 1]);
			return arrSegment.Skip(1).SkipLast(1).Select(p =>
			{
				// The first blank line separates headers from content, so in "\r\nH\r\n\r\nLi" the
				// header is "\r\nH" and the content "Li"; later blank lines stay in the content,
				// and a part with no blank line makes Substring throw.
				int nIndex = p.IndexOf("\r\n\r\n");
				return (p.Substring(0, nIndex), p.Substring(nIndex + 4));
			}).ToList();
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
			// A 200 answer with an empty body is expected to count as a failure with this fixed
			// message, whereas a 500 status is expected to throw WebException instead of returning
			// a failed response.
			var (response, _) = await Exchange(ServerBusiness.Test, "");
			Assert.False(response.IsSuccessed);
			Assert.Equal("服务器地址无效，请重新输入", response.Error);

			await Assert.ThrowsAsync<WebException>(() => Exchange(ServerBusiness.Test, "broken", 500));
		}

		[Fact]
		public async Task Type1_SendsEachFieldAsAMultipartPart()
		{
			var (response, seen) = await Exchange(() => ServerBusiness.Type1(new Dictionary<string, string> { { "user", "Li" }, { "id", "7" } }), "ok");

			Assert.Equal("POST /type1/", seen.Method + " " + seen.RawUrl);
			var parts = Parts(seen);
			// Parts are expected in the dictionary's insertion order, one per field.
			Assert.Equal(2, parts.Count);
			Assert.Contains("name=\"user\"", parts[0].Header);
			Assert.Equal("Li", parts[0].Content);
			Assert.Contains("name=\"id\"", parts[1].Header);
			Assert.Equal("7", parts[1].Content);
			Assert.True(response.IsSuccessed);
			Assert.Equal("ok", response.Content);
			Assert.Equal(seen.Address + "/type1/", response.RequestURL);
		}

		[Fact]
		public async Task SingleFile_SendsTheParametersInTheAddressAndTheFileAsOnePart()
		{
			string strPath = Path.GetTempFileName();
			File.WriteAllText(strPath, "file bytes");
			try
			{
				var dicPara = new Dictionary<string, string> { { "file", strPath }, { "a", "1" }, { "b", "Li & Wang" } };
				var (response, seen) = await Exchange(() => ServerBusiness.SingleFile("file", dicPara), "ok");

				// The upload key is removed from the parameters, and the rest are form-encoded
				// into the query string: the space becomes '+' and '&' becomes %26.
				Assert.Equal("POST /singlefile/?a=1&b=Li+%26+Wang", seen.Method + " " + seen.RawUrl);
				var part = Assert.Single(Parts(seen));
				Assert.Contains("name=\"file\"; filename=\"" + Path.GetFileName(strPath) + "\"", part.Header);
				Assert.Equal("file bytes", part.Content);
				// Only the file name goes into the part header; the full temp path must not appear
				// anywhere in the body.
				Assert.DoesNotContain(Path.GetTempPath(), seen.Body);
				Assert.True(response.IsSuccessed);
				Assert.Equal("ok", response.Content);
				// 上传后文件已关闭，可以独占打开
				new FileStream(strPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			}
			finally
			{
				File.Delete(strPath);
			}

			// 没有文件路径：不发送正文，仍返回响应
			var (noFile, seenNoFile) = await Exchange(() => ServerBusiness.SingleFile("file", new Dictionary<string, string> { { "a", "1" } }), "ok");
			Assert.Equal("/singlefile/?a=1", seenNoFile.RawUrl);
			Assert.Equal("", seenNoFile.Body);
			Assert.True(noFile.IsSuccessed);
			Assert.Equal("ok", noFile.Content);
		}

		[Fact]
		public async Task MultipleFiles_SendsFieldsAndFilesAsPartsAndSkipsEmptyPaths()
		{
			string strFirst = Path.GetTempFileName(), strSecond = Path.GetTempFileName();
			File.WriteAllText(strFirst, "first");
			File.WriteAllText(strSecond, "second");
			try
			{
				// The entry with an empty path is expected to be skipped, so one field plus two
				// real files gives three parts, not four.
				var dicFile = new Dictionary<string, string> { { "file1", strFirst }, { "empty", "" }, { "file2", strSecond } };
				var (response, seen) = await Exchange(() => ServerBusiness.MultipleFiles(new Dictionary<string, string> { { "user", "Li" } }, dicFile), "ok");

				Assert.Equal("POST /multiplefiles/", seen.Method + " " + seen.RawUrl);
				var parts = Parts(seen);
				Assert.Equal(3, parts.Count);
				Assert.Contains("name=\"user\"", parts[0].Header);
				Assert.Equal("Li", parts[0].Content);
				Assert.Contains("name=\"file1\"", parts[1].Header);
				Assert.Equal("first", parts[1].Content);
				Assert.Contains("name=\"file2\"", parts[2].Header);
				Assert.Equal("second", parts[2].Content);
				Assert.True(response.IsSuccessed);
				Assert.Equal("ok", response.Content);
			}
			finally
			{
				File.Delete(strFirst);
				File.Delete(strSecond);
			}
		}
	}
}
