/*
 * Describes a single-file request: its type and address are fixed constants, while the caller sets
 * the Parameter map and the UploadName string.
 */
using System.Collections.Generic;

namespace NetServer.RequestModules
{
	internal class Request_SingleFile : ISingleFileRequestModule
	{

		#region 模块接口基本信息
		public WebResquestType RequestType
		{
			get
			{
				return WebResquestType.SingleFile;
			}
		}

		public string RequestURL
		{
			get
			{
				return RequestConstant.URL_SINGLE_FILE;
			}
		}

		public Dictionary<string, string> Parameter { get; set; }

		public string UploadName { get; set; }
		#endregion
	}
}
