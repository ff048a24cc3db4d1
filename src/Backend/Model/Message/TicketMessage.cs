/*
 * A Message subtype with no extra state; its constructor only forwards to the base.
 */
using GameSparks.Core;

namespace Backend.Model.Message
{
	public class TicketMessage : Message
	{
		public TicketMessage (string title, string subTitle, string message, GSData data) : base (title, subTitle, message, data)
		{

		}
	}
}
