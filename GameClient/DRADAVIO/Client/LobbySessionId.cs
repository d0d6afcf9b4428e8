/*
 * Identifies a lobby session by usn_ and lobbyId_, or by lobbyId_ alone for anonymous sessions,
 * where usn_ is 0.
 */
using System;

namespace DRADAVIO.Client
{
	class LobbySessionId
	{
		public bool anonymous_;
		public UInt64 usn_;
		public UInt32 lobbyId_;
		
		public LobbySessionId(UInt64 usn, UInt32 lobbyId)
		{
			anonymous_ = false;
			usn_ = usn;
			lobbyId_ = lobbyId;
		}
		
		public LobbySessionId(UInt32 lobbyId)
		{
			anonymous_ = true;
			usn_ = 0;
			lobbyId_ = lobbyId;
		}
		
	}
}
