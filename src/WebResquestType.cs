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
	}
}
