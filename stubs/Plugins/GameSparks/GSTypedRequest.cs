// Stand-in for GameSparks (the game's server SDK): typed requests and responses. No server is there, so
// Send calls back on a later frame with an error response (HasErrors true, Errors saying the server is unavailable).
using System;
using PluginStandIns;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse
	{
		protected GSRequestData request;

		protected GSTypedRequest(string requestType)
		{
			request = new GSRequestData();
			request.AddString("@class", "." + requestType);
		}

		protected abstract GSTypedResponse BuildResponse(GSObject response);

		public void Send(Action<TResponse> callback)
		{
			string requestType = request.GetString("@class") ?? string.Empty;
			string responseType = requestType.EndsWith("Request", StringComparison.Ordinal)
				? requestType.Substring(0, requestType.Length - "Request".Length) + "Response"
				: requestType + "Response";
			GSObject reply = GS.UnavailableReply(responseType);
			PluginsRunner.Post(() =>
			{
				TResponse response = (TResponse)BuildResponse(reply);
				if (callback != null)
				{
					callback(response);
				}
			});
		}
	}

	public class GSTypedResponse
	{
		protected GSData response;

		public GSTypedResponse(GSData response)
		{
			this.response = response ?? new GSData();
		}

		public GSData BaseData
		{
			get { return response; }
		}

		public string JSONString
		{
			get { return response.JSON; }
		}

		public bool HasErrors
		{
			get { return response.ContainsKey("error"); }
		}

		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}
	}
}
