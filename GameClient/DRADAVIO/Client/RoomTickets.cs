namespace DRADAVIO.Client
{
	/// <summary>
	/// A ticket the lobby server hands out to create a room on the room server it names.
	/// </summary>
	internal sealed class CreateRoomTicket : ICreateRoomTicket
	{
		public readonly string xpnAddr_;
		public readonly string ticket_;

		public CreateRoomTicket(string xpnAddr, string ticket)
		{
			xpnAddr_ = xpnAddr;
			ticket_ = ticket;
		}
	}

	/// <summary>
	/// A ticket to join one room on the room server it names.
	/// </summary>
	internal sealed class JoinRoomTicket : IJoinRoomTicket
	{
		public readonly string xpnAddr_;
		public readonly uint roomId_;
		public readonly uint roomNo_;
		public readonly string ticket_;

		public JoinRoomTicket(string xpnAddr, uint roomId, uint roomNo, string ticket)
		{
			xpnAddr_ = xpnAddr;
			roomId_ = roomId;
			roomNo_ = roomNo;
			ticket_ = ticket;
		}
	}
}
