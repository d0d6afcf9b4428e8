/*
 * Compares lobby session ids field by field so they can key hashed collections. The hash uses only
 * lobbyId_, which equal ids always share.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	internal class LobbySessionIdEqualityComparer : IEqualityComparer<LobbySessionId> {
		public LobbySessionIdEqualityComparer()
		{
		}
		public bool Equals(LobbySessionId s1, LobbySessionId s2)
		{
			if( s1.anonymous_ != s2.anonymous_ )
				return false;
			if( s1.usn_ != s2.usn_ )
				return false;
			if( s1.lobbyId_ != s2.lobbyId_ )
				return false;
			return true;
		}
		public int GetHashCode(LobbySessionId s)
		{
			return (int)s.lobbyId_;
		}
	}
}
