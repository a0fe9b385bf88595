using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NetServer.RequestModules
{
	internal class Request_Test : IDataRequestModule
	{

		#region 模块接口基本信息
		public WebResquestType RequestType
		{
			get
			{
				return WebResquestType.Test;
			}
		}

		public string RequestURL
		{
			get
			{
				return RequestConstant.URL_TEST;
			}
		}

		public Dictionary<string, string> Parameter { get; set; }
		#endregion

		/// <summary>
		/// The response is passed to GetResult through this field. The same instance is shared from
		/// the module table, so overlapping calls overwrite each other's response.
		/// </summary>
		private ServerResponse serverResponse;

		public async Task<ServerResponse> GetResponseAsync(ServerResponse response)
		{
			serverResponse = response;
			return await Task.Run<ServerResponse>(new Func<ServerResponse>(GetResult));
		}

		private ServerResponse GetResult()
		{
            // Both branches return the response passed in. A successful response keeps its flag,
            // and any other response stays marked as failed.
            if (serverResponse.IsSuccessed)
            {
                return serverResponse;
            }
            else
            {
				serverResponse.IsSuccessed = false;
				return serverResponse;
			}
		}
	}
}
