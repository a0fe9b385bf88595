namespace NetServer
{
	/// <summary>
	/// 服务端响应类
	/// </summary>
	public class ServerResponse
	{
		/// <summary>
		/// 传输成功为true 失败为false
		/// </summary>
		public bool IsSuccessed = false;

		/// <summary>
		/// 错误原因 可以传给客户端
		/// </summary>
		public string Error;

		/// <summary>
		/// 反映的实际数据内容（数据请求）
		/// </summary>
		public object Content;

		/// <summary>
		/// 已经完成的请求URL（长数据请求）
		/// </summary>
		public string RequestURL;
	}
}
