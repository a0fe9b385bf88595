/*
 * Describes a multiple-files request: its type and address are fixed constants, while the caller
 * fills in two name-to-value maps, Parameter and File.
 */
using System.Collections.Generic;

namespace NetServer.RequestModules
{
	internal class Request_MultipleFiles : IMultipleFilesRequestModule
	{

		#region 模块接口基本信息
		public WebResquestType RequestType
		{
			get
			{
				return WebResquestType.MultipleFiles;
			}
		}

		public string RequestURL
		{
			get
			{
				return RequestConstant.URL_MULTIPLE_FILES;
			}
		}

		public Dictionary<string, string> Parameter { get; set; }

		public Dictionary<string, string> File { get; set; }
		#endregion
	}
}
