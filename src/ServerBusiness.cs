using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NetServer
{
	public static class ServerBusiness
	{
		#region 初始设置

		/// <summary>
		/// 设置服务器URL。程序获得Session后，要执行该命令，给定一个新服务器的URL
		/// </summary>
		/// <param name="strUrl">需要设置的地址。可为NULL</param>
		public static void SetServer(string strUrl)
		{
			// The value becomes the prefix of every request address, with each module's RequestURL
			// appended directly after it.
			ServerControl.Url = strUrl;
		}

		#endregion

		public static async Task<ServerResponse> Test()
		{
			// 获得功能模块
			IDataRequestModule module = ModuleReflector.GetRequestModule<IDataRequestModule>(WebResquestType.Test);
			// The module is null when the one registered for Test does not implement
			// IDataRequestModule.
			if (module != null)
			{
				return await ServerControl.DataRequest(module);
			}
			else
			{
				return new ServerResponse { Error = "未找到请求" };
			}
		}

		/// <summary>
		/// 类型1的请求（长数据请求）。字段作为multipart正文的各个部分上传
		/// </summary>
		/// <param name="dicPara">字段集合</param>
		public static async Task<ServerResponse> Type1(Dictionary<string, string> dicPara)
		{
			// 获得功能模块
			ILongDataRequestModule module = ModuleReflector.GetRequestModule<ILongDataRequestModule>(WebResquestType.Type1);
			if (module != null)
			{
				module.Parameter = dicPara;
				return await ServerControl.LongDataRequest(module);
			}
			else
			{
				return new ServerResponse { Error = "未找到请求" };
			}
		}
	}
}
