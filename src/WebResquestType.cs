namespace NetServer
{
	/// <summary>
	/// 请求类型。没有在URL管理模块域！！！
	/// </summary>
	public enum WebResquestType
	{
		/// <summary>
		/// 测试
		/// </summary>
		Test,

		/// <summary>
		/// 类型1的请求
		/// </summary>
		Type1,

		/// <summary>
		/// 单个文件请求
		/// </summary>
		SingleFile,

		/// <summary>
		/// 多个文件数据请求
		/// </summary>
		MultipleFiles,
	}
}
