/*
 * Performs the HTTP exchanges for the request modules with HttpWebRequest, one method per module
 * interface. Each method first checks that a network interface is up, builds the target from the
 * shared Url plus the module's RequestURL, sends a POST and reads the reply as UTF-8 text.
 * DataRequest and SingleFileRequest put parameters in the query string through GetParaString,
 * while LongDataRequest and MultiFilesRequest write them as multipart form-data parts through
 * UploadHeader. File parts are built with GetRequestHeader and UploadFile, and any multipart body
 * that is written ends with the closing boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace NetServer
{
	/// <summary>
	/// 服务器控制
	/// 1. 封装HttpRequest、HttpResponse中繁琐和复杂的操作
	/// 2. 统一处理网络出错
	/// </summary>
	internal static class ServerControl
	{
		#region 基本信息

		// 服务器URL
		internal static string Url = @"http://www.baidu.com/";

		#endregion

		#region 错误信息
		// 当前网络不可用
		private const string ERROR_NETWORK_CONNECT = "您的网络环境不可使用，请您检查您的网络设置";

		// 错误的服务器地址设置
		private const string ERROR_SERVER_INVALID = "服务器地址无效，请重新输入";
		#endregion

		#region 数据请求处理
		/// <summary>
		/// 单纯的数据请求。不会上传多媒体等信息
		/// </summary>
		/// <param name="request">请求模式</param>
		/// <returns>响应对象</returns>
		internal static async Task<ServerResponse> DataRequest(IDataRequestModule request)
		{
			// 设置响应对象
			ServerResponse serverResponse = new ServerResponse();

			// 判断无线网络是否可用
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				// With no interface up, no request is created; the caller gets IsSuccessed false
				// and only this error text.
				serverResponse.Error = ERROR_NETWORK_CONNECT;
				return serverResponse;
			}

			// 拼接URL。
			string strURL = Url + request.RequestURL + GetParaString(request.Parameter);

			#region Web请求设置与响应判断
			// 设置HTTP环境
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(strURL));
			webRequest.ContentType = "text/html; charset=utf-8";
			webRequest.Method = "POST";
			// Timeout is in milliseconds, five seconds here against sixty for the file uploads. A
			// timeout or HTTP error status makes GetResponseAsync throw WebException, which
			// nothing here catches, so it reaches the ServerBusiness caller.
			webRequest.Timeout = 5000;

			// 并不设置请求流。所有的参数均包含在URL中了

			// 执行WEB请求
			using (WebResponse webResponse = await webRequest.GetResponseAsync())
			{
				// 获得回应流。由于我们默认的回应形式是文本，所以把回应流转换为字符串
				StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(),
					Encoding.GetEncoding("utf-8"));
				string strResponse = streamReader.ReadToEnd();

				// 若响应流有数据 则调用响应流理
				if (!strResponse.Equals(string.Empty))
				{
					// Non-empty text goes to the module's own GetResponseAsync, which decides the
					// final response.
					return await request.GetResponseAsync(new ServerResponse
					{
						Content = strResponse,
						IsSuccessed = true
					});
				}
				else
				{
					// An empty reply is reported as a bad server address and the module is not
					// consulted.
					serverResponse.Error = ERROR_SERVER_INVALID;
					return serverResponse;
				}
			}
			#endregion

		}
		#endregion

		#region 多媒体请求
		/// <summary>
		/// 长数据请求。（PHP第一种类型，形式依然为Http://xxx/xxx.php/xxx/para1/para2/para3）
		/// </summary>
		/// <param name="request">需要上传的数据</param>
		/// <returns>异步响应对象</returns>
		internal static async Task<ServerResponse> LongDataRequest(ILongDataRequestModule request)
		{
			// 设置响应对象
			ServerResponse serverResponse = new ServerResponse();

			// 判断无线网络是否可用
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				serverResponse.Error = ERROR_NETWORK_CONNECT;
				return serverResponse;
			}

			#region 拼接URL，设定请求头部边界符
			//根据uri创建HttpWebRequest对象
			string strBoundary = "----------" + DateTime.Now.Ticks.ToString("x");
			// The boundary is ten dashes plus the current tick count in hex, so ticks of 255 would
			// give "----------ff". btBoundary is the closing delimiter, "\r\n--" + boundary +
			// "--\r\n".
			byte[] btBoundary = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");

			// Parameters are not added to the URL here; they travel in the body, and this URL is
			// echoed back in RequestURL.
			string strURL = Url + request.RequestURL;
			#endregion

			#region WEB请求创建
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(strURL));
			webRequest.ContentType = "multipart/form-data; boundary=" + strBoundary;
			webRequest.Method = "POST";
			webRequest.Timeout = 5000;

			// 获得请求流，并且把头部写进去。在这之前 Web头部已经写好
			Stream requestStream = webRequest.GetRequestStream();
			UploadHeader(ref requestStream, request.Parameter, strBoundary);

			// 两个'-'加分界符再加两个'-'表示结束。结尾ASCII命令（回车，换行）
			requestStream.Write(btBoundary, 0, btBoundary.Length);
			// Closing the stream completes the body before the response is requested.
			requestStream.Close();
			#endregion

			#region 读取服务器响应文件
			// 获得请求响应对象并读取内容
			using (WebResponse webResponse = await webRequest.GetResponseAsync())
			{
				// 若写入流后发送请求，则读取请求对象得到流
				StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding("utf-8"));
				string strResponse = streamReader.ReadToEnd();

				// Any reply counts as success here, even an empty one, unlike in DataRequest.
				return new ServerResponse
				{
					Content = strResponse,
					RequestURL = strURL,
					IsSuccessed = true
				};
			}
			#endregion
		}

		/// <summary>
		/// 单文件请求
		/// </summary>
		/// <param name="request">本地数据与服务器交互类</param>
		/// <returns>服务器响应</returns>
		internal static async Task<ServerResponse> SingleFileRequest(ISingleFileRequestModule request)
		{
			// 设置响应对象
			ServerResponse serverResponse = new ServerResponse();

			// 判断无线网络是否可用
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				serverResponse.Error = ERROR_NETWORK_CONNECT;
				return serverResponse;
			}

			// 获得文件路径，并与参数表移除路径
			string strFilePath = request.Parameter.ContainsKey(request.UploadName)
					? request.Parameter[request.UploadName]
					: string.Empty;
			// A missing key leaves strFilePath empty and Remove does nothing. The remaining pairs
			// become the query string below.
			request.Parameter.Remove(request.UploadName);

			#region URL拼接
			// 构建Http请求头部分界符（表示HTTP请求参数与HTTP文件的界线）
			string strBoundary = "----------" + DateTime.Now.Ticks.ToString("x");
			byte[] btBoundary = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");

			// 设置HTTP服务器的URL
			HttpWebRequest webRequest =
				(HttpWebRequest)WebRequest.Create(new Uri(Url + request.RequestURL + GetParaString(request.Parameter)));
			webRequest.ContentType = "multipart/form-data; boundary=" + strBoundary;
			webRequest.Method = "POST";
			webRequest.Timeout = 60000;
			#endregion

			// 有文件需要上传
			if (!string.IsNullOrEmpty(strFilePath))
			{
				// 写入HTTP消息体。（请求中的文件数据）
				Stream requestStream = webRequest.GetRequestStream();
				// The first part has no leading CRLF because nothing precedes it in the body.
				string strHeader = "--" + strBoundary + "\r\n" + GetRequestHeader(request.UploadName, strFilePath);
				byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strHeader);
				requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

				// 写入文件
				UploadFile(ref requestStream, strFilePath);

				// 以分界符结束（终止）
				requestStream.Write(btBoundary, 0, btBoundary.Length);
				requestStream.Close();
			}

			#region 处理响应
			// 发送文件（一般是头像）
			using (WebResponse webResponse = await webRequest.GetResponseAsync())
			{
				// Reached with or without a body; with no file path the POST carries only the
				// query string.
				StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(),
					Encoding.GetEncoding("utf-8"));
				string strResponse = streamReader.ReadToEnd();
				return new ServerResponse
				{
					Content = strResponse,
					IsSuccessed = true
				};
			}
			#endregion
		}

		/// <summary>
		/// 多文件请求
		/// </summary>
		/// <param name="request">本地数据与服务器交互类</param>
		/// <returns>服务器响应</returns>
		internal static async Task<ServerResponse> MultiFilesRequest(IMultipleFilesRequestModule request)
		{
			// 设置响应对象
			ServerResponse serverResponse = new ServerResponse();

			// 判断无线网络是否可用
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				serverResponse.Error = ERROR_NETWORK_CONNECT;
				return serverResponse;
			}

			#region URL拼接与Web请求创建
			// 构建Http请求头部分界符（表示HTTP请求参数与HTTP文件的界线）
			string strBoundary = "----------" + DateTime.Now.Ticks.ToString("x");
			byte[] btBoundary = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");

			// 设置HTTP服务器的URL
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(Url + request.RequestURL));
			webRequest.ContentType = "multipart/form-data; boundary=" + strBoundary;
			webRequest.Method = "POST";
			webRequest.Timeout = 60000;
			#endregion


			// 有文件需要上传
			if (request.File.Count > 0)
			{
				// 写入HTTP消息体。（请求中的文件数据）
				Stream requestStream = webRequest.GetRequestStream();
				// Parameter parts are written before any file part, all in one body.
				UploadHeader(ref requestStream, request.Parameter, strBoundary);

				foreach (string strUploadName in request.File.Keys)
				{
					// Entries with a null or empty path add no part.
					if (string.IsNullOrEmpty(request.File[strUploadName]))
					{
						continue;
					}
					// The leading CRLF also ends the data of the previous part.
					string strHeader = "\r\n--" + strBoundary + "\r\n" +
									   GetRequestHeader(strUploadName, request.File[strUploadName]);
					byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strHeader);
					requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

					// 写入文件
					UploadFile(ref requestStream, request.File[strUploadName]);
				}

				requestStream.Write(btBoundary, 0, btBoundary.Length);
				requestStream.Close();
			}

			#region 发送文件
			// 发送头像（一般是头像）
			using (WebResponse webResponse = await webRequest.GetResponseAsync())
			{
				// 若写入流后发送请求，则读取请求对象得到流
				StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(),
					Encoding.GetEncoding("utf-8"));
				string strResponse = streamReader.ReadToEnd();
				return new ServerResponse
				{
					Content = strResponse,
					IsSuccessed = true
				};
			}
			#endregion
		}
		#endregion

		#region 私有方法

		/// <summary>
		/// 为URL添加参数
		/// </summary>
		/// <param name="dicPara">参数集合</param>
		/// <returns>接入URL后的字符串</returns>
		private static string GetParaString(Dictionary<string, string> dicPara)
		{
			// 若参数集合为空或参数集合为空 则直接返回
			if (dicPara == null || dicPara.Count == 0)
			{
				return string.Empty;
			}

			// 把参数集合转化为字符串
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in dicPara)
			{
				// Pairs are joined in dictionary order, with keys and values URL-encoded.
				sb.Append("&");
				sb.Append(WebUtility.UrlEncode(pair.Key));
				sb.Append("=");
				sb.Append(WebUtility.UrlEncode(pair.Value));
			}
			// The query separator "?" takes the place of the leading "&". For example, {a=1, b=2}
			// builds "&a=1&b=2" and returns "?a=1&b=2".
			return "?" + sb.ToString().Substring(1);
		}

		/// <summary>
		/// 请求Web请求头部
		/// </summary>
		/// <param name="strUploadName">唯一web表单Key值</param>
		/// <param name="strFilePath">文件地址</param>
		/// <returns>Web请求头</returns>
		private static string GetRequestHeader(string strUploadName, string strFilePath)
		{
			// For name "avatar" and path "img/a.png" this gives a Content-Disposition line with
			// name="avatar" and filename="a.png", then an octet-stream Content-Type line and the
			// blank line that starts the file data; only the file name, never the directory, is
			// sent.
			StringBuilder postHeader = new StringBuilder();
			postHeader.Append(@"Content-Disposition: ");
			postHeader.Append(@"form-data; name=""");
			postHeader.Append(strUploadName);
			postHeader.Append(@"""; filename=""");
			postHeader.Append(Path.GetFileName(strFilePath));
			postHeader.Append(@"""");
			postHeader.Append("\r\n");
			postHeader.Append(@"Content-Type: ");
			postHeader.Append("application/octet-stream");
			postHeader.Append("\r\n");
			postHeader.Append("\r\n");
			return postHeader.ToString();
		}

		/// <summary>
		/// 上传HTTP头部
		/// </summary>
		/// <param name="requestStream">请求流</param>
		/// <param name="dicPara">参数集合</param>
		/// <param name="strBoundary">分界符</param>
		private static void UploadHeader(ref Stream requestStream, Dictionary<string, string> dicPara, string strBoundary)
		{
			// Each part begins with CRLF, two dashes and the boundary, then a name header and a
			// blank line before the raw value. For {id=7}, the part is "\r\n--" + boundary +
			// "\r\nContent-Disposition: form-data; name="id";\r\n\r\n7". Pairs are written in
			// dictionary order.
			string strformdataTemplate = "\r\n--" + strBoundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
			foreach (KeyValuePair<string, string> pair in dicPara)
			{
				string formitem = string.Format(strformdataTemplate, pair.Key, pair.Value);
				byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
				requestStream.Write(formitembytes, 0, formitembytes.Length);
			}
		}

		/// <summary>
		/// 上传文件流
		/// </summary>
		/// <param name="requestStream">客户端请求流</param>
		/// <param name="strFilePath">文件地址</param>
		private static void UploadFile(ref Stream requestStream, string strFilePath)
		{
			// The buffer holds at most 4096 bytes and is smaller for smaller files; an empty file
			// gives a zero-length buffer, so the first Read returns 0 and nothing is written.
			try
			{
				using FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);

				// 循环读取全部文件
				byte[] byteBuffer = new byte[Math.Min(4096, (int)fs.Length)];
				int nRealRead = 0;
				while ((nRealRead = fs.Read(byteBuffer, 0, byteBuffer.Length)) != 0)
				{
					requestStream.Write(byteBuffer, 0, nRealRead);
				}
			}
			catch (Exception ex)
			{
				// 上传失败时关闭请求流，不再占用连接资源
				requestStream.Close();
				// The request stream is closed before the exception goes on, so the body never
				// gets its closing boundary.
				throw ex;
			}
		}


		#endregion
	}
}
