using System.Collections.Generic;

namespace NetServer
{
	/// <summary>
	/// 请求模块接口
	/// </summary>
	internal interface IRequestModule
	{
		/// <summary>
		/// 请求类型
		/// </summary>
		WebResquestType RequestType { get; }

		/// <summary>
		/// 请求UrL。拼装方式一般固定，如/xxx/type1/1/2/
		/// </summary>
		string RequestURL { get; }

		/// <summary>
		/// 请求参数
		/// </summary>
		Dictionary<string, string> Parameter { get; set; }
	}

	/// <summary>
	/// 数据请求模块接口
	/// </summary>
	internal interface IDataRequestModule : IRequestModule
	{
		/// <summary>
		/// 获得服务器响应。在异步方法中调用，立刻返回，不会阻塞线程
		/// </summary>
		System.Threading.Tasks.Task<ServerResponse> GetResponseAsync(ServerResponse response);
	}

	/// <summary>
	/// 长数据请求模块接口
	/// </summary>
	internal interface ILongDataRequestModule : IRequestModule
	{
	}

	/// <summary>
	/// 单个文件请求
	/// </summary>
	internal interface ISingleFileRequestModule : IRequestModule
	{
		/// <summary>
		/// 文件用于上传时间的唯一标识
		/// </summary>
		string UploadName { get; set; }
	}

	/// <summary>
	/// 多个文件数据请求
	/// </summary>
	internal interface IMultipleFilesRequestModule : IRequestModule
	{
		/// <summary>
		/// 文件集合。键为上传到服务器识别的字段，值为文件地址
		/// </summary>
		Dictionary<string, string> File { get; set; }
	}
}
