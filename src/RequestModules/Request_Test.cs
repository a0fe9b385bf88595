/*
 * Handles the Test request type: its RequestURL is empty and ServerBusiness.Test never sets
 * Parameter, so ServerControl posts to the bare server URL and passes the reply text here.
 */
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

		public async Task<ServerResponse> GetResponseAsync(ServerResponse response)
		{
			return await Task.Run(() => GetResult(response));
		}

		private ServerResponse GetResult(ServerResponse serverResponse)
		{
            // The same object comes back either way; a failed response only has its flag set to
            // false again.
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
