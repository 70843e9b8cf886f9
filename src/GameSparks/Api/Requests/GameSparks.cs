/*
 * Defines two GameSparks requests that both turn the server reply into an AuthenticationResponse.
 * Each one passes a request type name to the base class, and setParam adds string fields to the
 * outgoing request. setParam returns the same object so several calls can be chained before the
 * request is sent.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	public class GoogleConnectRequest : GSTypedRequest<GoogleConnectRequest, AuthenticationResponse>
	{
		/// <summary>
		/// The string passed to the base constructor is the GameSparks request type that gets sent.
		/// </summary>
		public GoogleConnectRequest() : base( "GooglePlusConnectRequest" ) {}
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			return new AuthenticationResponse((GSData)response);
		}

		/// <summary>
		/// Adding the same param name again goes through request.AddString; the call returns this
		/// so calls can be chained.
		/// </summary>
		public GoogleConnectRequest setParam( string param, string val )
		{
			request.AddString( param, val );
			return this;
		}
	}

	public class DeviceConnectRequestWithCustomDeviceID : GSTypedRequest<GoogleConnectRequest, AuthenticationResponse>
	{
		/// <summary>
		/// This class sends DeviceAuthenticationRequest, but its generic arguments name
		/// GoogleConnectRequest as the request type.
		/// </summary>
		public DeviceConnectRequestWithCustomDeviceID() : base( "DeviceAuthenticationRequest" ) {}
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			return new AuthenticationResponse((GSData)response);
		}

		public DeviceConnectRequestWithCustomDeviceID setParam( string param, string val )
		{
			request.AddString( param, val );
			return this;
		}
	}
}
