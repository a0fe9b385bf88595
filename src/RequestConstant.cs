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

		// 单个文件链接
		internal const string URL_SINGLE_FILE = @"/singlefile/";

		// 多个文件链接
		internal const string URL_MULTIPLE_FILES = @"/multiplefiles/";

		#endregion
	}
}
