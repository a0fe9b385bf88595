/*
 * Public entry points of the library. Each request method looks up the shared module for its
 * request type, copies its arguments onto that module and hands it to the matching ServerControl
 * method. If no module can be cast to the needed interface, a response with a not-found error is
 * returned and no network call is made. SetServer changes the base address that every later
 * request uses.
 */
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
			// No separator is added when this is joined with a module's RequestURL, so together
			// they must form one absolute URI for new Uri to accept it.
			ServerControl.Url = strUrl;
		}

		#endregion

		public static async Task<ServerResponse> Test()
		{
			// 获得功能模块
			IDataRequestModule module = ModuleReflector.GetRequestModule<IDataRequestModule>(WebResquestType.Test);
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
				// Parameter is set on the one shared module instance and stays there until the
				// next call replaces it.
				module.Parameter = dicPara;
				return await ServerControl.LongDataRequest(module);
			}
			else
			{
				return new ServerResponse { Error = "未找到请求" };
			}
		}

		/// <summary>
		/// 单个文件请求。文件路径在参数集合中以上传标识为键，其余参数拼接在URL中
		/// </summary>
		/// <param name="strUploadName">文件用于上传的唯一标识</param>
		/// <param name="dicPara">参数集合（含文件路径）</param>
		public static async Task<ServerResponse> SingleFile(string strUploadName, Dictionary<string, string> dicPara)
		{
			// 获得功能模块
			ISingleFileRequestModule module = ModuleReflector.GetRequestModule<ISingleFileRequestModule>(WebResquestType.SingleFile);
			if (module != null)
			{
				// SingleFileRequest removes the UploadName entry from this same dictionary, so the
				// caller's dicPara no longer holds the file path afterwards.
				module.UploadName = strUploadName;
				module.Parameter = dicPara;
				return await ServerControl.SingleFileRequest(module);
			}
			else
			{
				return new ServerResponse { Error = "未找到请求" };
			}
		}

		/// <summary>
		/// 多个文件请求。字段与文件作为multipart正文的各个部分上传
		/// </summary>
		/// <param name="dicPara">字段集合</param>
		/// <param name="dicFile">文件集合。键为上传到服务器识别的字段，值为文件地址</param>
		public static async Task<ServerResponse> MultipleFiles(Dictionary<string, string> dicPara, Dictionary<string, string> dicFile)
		{
			// 获得功能模块
			IMultipleFilesRequestModule module = ModuleReflector.GetRequestModule<IMultipleFilesRequestModule>(WebResquestType.MultipleFiles);
			if (module != null)
			{
				module.Parameter = dicPara;
				// An empty dicFile means MultiFilesRequest writes no body, so dicPara is not sent
				// either.
				module.File = dicFile;
				return await ServerControl.MultiFilesRequest(module);
			}
			else
			{
				return new ServerResponse { Error = "未找到请求" };
			}
		}
	}
}
