/*
 * Keeps an ordered list of lobby users built from parallel per-field lists. Callers can read a
 * user by position, insert at a position, and find or remove the first user with a given user
 * number.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	internal sealed class LobbyUserList :ILobbyUserList{
		private uint listId_;
		private uint fromIndex_;
		private List<LobbyUser> lobbyUserList_;

		public LobbyUserList()
		{
			listId_ = 0;
			fromIndex_ = 0;
			lobbyUserList_ = new List<LobbyUser>();
		}
		/// <summary>
		/// usnList's count drives the loop, so each other list needs at least that many entries or
		/// indexing throws; age and gender bytes widen to uint.
		/// </summary>
		public LobbyUserList(uint listId, uint fromIndex, List<ulong> usnList, List<string> userIdList, List<string> nickList, List<byte> ageList, List<byte> genderList, List<string> avatarIdList)
		{
			lobbyUserList_ = new List<LobbyUser>();
			listId_ = listId;
			fromIndex_ = fromIndex;
			int nCount = usnList.Count;
			for( int i = 0; i < nCount; i++) {
				lobbyUserList_.Add(new LobbyUser(usnList[i],userIdList[i],nickList[i],ageList[i],genderList[i], avatarIdList[i]));
			}
		}

		public ILobbyUser At(int index)
		{
			// An index at or past the end gives null rather than an exception.
			if( lobbyUserList_.Count <= index )
				return null;

			return lobbyUserList_[index];
		}

		public int GetCount()
		{
			return lobbyUserList_.Count;
		}

		/// <summary>
		/// Returns false only when index lies past the end, but the user is still appended, so with
		/// 3 users index 5 puts it at position 3.
		/// </summary>
		public bool Insert(int index,LobbyUser lobbyUser)
		{
			if( lobbyUserList_.Count == index ) {
				lobbyUserList_.Add(lobbyUser);
				return true;
			}
			else if( lobbyUserList_.Count < index ) {
				lobbyUserList_.Add(lobbyUser);
				return false;
			}
			else {
				lobbyUserList_.Insert( index, lobbyUser );
				return true;
			}
		}
		public LobbyUser Find(ulong userNo)
		{
			LobbyUser lobbyUser = null;
			int nCount = lobbyUserList_.Count;
			for( int i = 0; i < nCount; i++) {
				if( userNo == lobbyUserList_[i].GetUserNo() ) {
					lobbyUser = lobbyUserList_[i];
					break;
				}
			}
			return lobbyUser;
		}
		public LobbyUser Remove(ulong userNo)
		{
			LobbyUser lobbyUser = null;
			int nCount = lobbyUserList_.Count;
			for( int i = 0; i < nCount; i++) {
				if( userNo == lobbyUserList_[i].GetUserNo() ) {
					lobbyUser = lobbyUserList_[i];
					lobbyUserList_.RemoveAt(i);
					break;
				}
			}
			return lobbyUser;
		}
		public bool RemoveLobbyUser(LobbyUser lobbyUser)
		{
			return lobbyUserList_.Remove(lobbyUser);
		}
	}
}
