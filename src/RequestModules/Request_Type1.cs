/*
 * Describes a Type1 request whose type and address are fixed constants; the caller sets only its
 * Parameter map.
 */
using System.Collections.Generic;

namespace NetServer.RequestModules
{
	internal class Request_Type1 : ILongDataRequestModule
	{

		#region 模块接口基本信息
		public WebResquestType RequestType
		{
			get
			{
				return WebResquestType.Type1;
			}
		}

		public string RequestURL
		{
			get
			{
				return RequestConstant.URL_TYPE1;
			}
		}

		public Dictionary<string, string> Parameter { get; set; }
		#endregion
	}
}
