/*
 * Exception raised when the key service answers 406 NotAcceptable. It keeps the full IRestResponse
 * so callers can inspect it, takes its message from the response's ErrorMessage, and exposes the
 * status through StatusCode. For serialization the response is stored as a JSON string under
 * "Response".
 */
using System;
using Newtonsoft.Json;
using RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.Activation
{
	[Serializable]
	public class UnacceptableKeyException : Exception
	{
        public UnacceptableKeyException()
        {

        }

	    public UnacceptableKeyException(string message)
	        : base(message)
	    {

	    }

	    public UnacceptableKeyException(string message, Exception inner)
	        : base(message, inner)
	    {
	    }
		
		public UnacceptableKeyException(IRestResponse response) : base(response.ErrorMessage)
		{
			Response = response;
		}
		
		public UnacceptableKeyException(IRestResponse response, Exception inner) : base(response.ErrorMessage, inner)
		{
			Response = response;
		}
		
		#region Serialization
		protected UnacceptableKeyException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info,context)
		{
            Response = JsonConvert.DeserializeObject<IRestResponse>(info.GetString("Response"));
		}

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
            info.AddValue("Response", JsonConvert.SerializeObject(Response));
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Reads through Response, so it throws NullReferenceException when the exception was built
		/// with a constructor that takes no IRestResponse.
		/// </summary>
		public System.Net.HttpStatusCode StatusCode
		{
			get { return Response.StatusCode; }
		}
		
		public IRestResponse Response { get; private set; }
		#endregion
	}
}
