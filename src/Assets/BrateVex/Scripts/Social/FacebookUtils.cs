using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Assets.BrateVex.Scripts.Social
{
	public static class FacebookUtils
	{
		/// <summary>
		/// Graph query for a user's picture; with redirect=false the answer holds the picture's URL
		/// instead of the image. Width, height and type are added only when given.
		/// </summary>
		public static string GetPictureURL(string facebookId, int? width = null, int? height = null, string type = null)
		{
			var parameters = new List<string>();

			if (width != null) parameters.Add("width=" + width);
			if (height != null) parameters.Add("height=" + height);
			if (type != null) parameters.Add("type=" + type);
			parameters.Add("redirect=false");

			return string.Format("/{0}/picture?{1}", facebookId, string.Join("&", parameters.ToArray()));
		}

		/// <summary>
		/// Reads data.url from the picture query's answer; throws when the answer has no such entry.
		/// </summary>
		public static string DeserializePictureURLString(string response)
		{
			var responseDict = (Dictionary<string, object>)Json.Deserialize(response);
			var data = (Dictionary<string, object>)responseDict["data"];

			return (string)data["url"];
		}
	}
}
