/*
 * Holds a token reply's fields as strings, so expires_in must be parsed before doing time
 * arithmetic.
 */
namespace BaseLibrary.MELI
{
	public sealed class MELIAccessTokenResponse
	{
		public MELIAccessTokenResponse()
		{
		}

		public string access_token { get; set; }
		
		public string token_type { get; set; }
		
		public string expires_in { get; set; }
		
		public string scope { get; set; }
	}
}
