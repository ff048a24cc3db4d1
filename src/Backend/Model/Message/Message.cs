/*
 * Base notification holding a title, subtitle, text and raw GSData payload, each assigned once by
 * the constructor and reassignable only through protected setters.
 */
using GameSparks.Core;

namespace Backend.Model.Message
{
	public class Message
	{
		public Message(string title, string subTitle, string message, GSData data) {
			this.title = title;
			this.subTitle = subTitle;
			this.message = message;
			this.data = data;
		}

		public string title { get; protected set; }
		public string subTitle { get; protected set; }
		public string message { get; protected set; }
		public GSData data { get; protected set; }


	}
}
