namespace NetServer
{
	// URL管理模块
	internal class RequestConstant
	{
		#region URL管理
		// 测试链接
		internal const string URL_TEST = "";

		// 类型1链接
		internal const string URL_TYPE1 = @"/type1/";

		#endregion
	}
}
