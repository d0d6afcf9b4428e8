// The room server part of the XPN host stand-in: the rooms of each lobby, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;

namespace Servers
{
	public sealed partial class XpnHost
	{
		sealed class RoomMember
		{
			public UserRow user;
			public Conn conn;
		}

		sealed class RoomRow
		{
			public uint roomId;
			public uint roomNo;
			public uint lobbyId;
			public string title = "";
			public string password = "";
			public uint maxUsers;
			public ROOMSTATE roomState;
			public GAMESTATE gameState;
			public int creationTime;
			public List<RoomMember> members = new List<RoomMember>();

			public uint Count(byte gender) { return (uint)members.Count(m => m.user.gender == gender); }

			public string Snapshot()
			{
				return string.Join("|", title, password, maxUsers, roomState, gameState, members.Count, Count(0), Count(2));
			}
		}

		readonly List<RoomRow> rooms_ = new List<RoomRow>();

		static ReqArg_XL_OnRoomInfo_1 RoomArg(uint viewId, uint position, RoomRow room)
		{
			return new ReqArg_XL_OnRoomInfo_1 {
				viewId = viewId, position = position, roomId = room.roomId, roomNo = room.roomNo, title = room.title,
				hasPassword = room.password != "", curUsers = (uint)room.members.Count, curMales = room.Count(0), curFemales = room.Count(2),
				maxUsers = room.maxUsers, roomState = (uint)room.roomState, gameState = (uint)room.gameState, creationTime = room.creationTime };
		}

		/// <summary>
		/// The lobby's rooms as a list shows them: filtered by their state, password and free
		/// places, ordered by number or creation time.
		/// </summary>
		List<Tuple<ulong, string, object>> Rooms(uint lobbyId, ReqArg_XL_RealtimeRoomInfoList_1 arg)
		{
			IEnumerable<RoomRow> rooms = rooms_.Where(r => r.lobbyId == lobbyId && Match(arg, flag => {
				switch ((RoomInfoFilter)flag) {
					case RoomInfoFilter.RIF_OPEN: return r.roomState == ROOMSTATE.RS_OPEN;
					case RoomInfoFilter.RIF_CLOSE: return r.roomState == ROOMSTATE.RS_CLOSE;
					case RoomInfoFilter.RIF_STANDBY: return r.gameState == GAMESTATE.GS_STANDBY;
					case RoomInfoFilter.RIF_RUNNING: return r.gameState == GAMESTATE.GS_RUNNING;
					case RoomInfoFilter.RIF_HASPASSWORD: return r.password != "";
					case RoomInfoFilter.RIF_NON_HASPASSWORD: return r.password == "";
					case RoomInfoFilter.RIF_AVAILABLETOJOIN: return r.roomState == ROOMSTATE.RS_OPEN && r.members.Count < r.maxUsers;
					default: return true;
				}
			}, flag => 0));
			switch ((RoomInfoSort)arg.sortFlag) {
				case RoomInfoSort.RIS_ROOMNO_DESCEND: rooms = rooms.OrderByDescending(r => r.roomNo); break;
				case RoomInfoSort.RIS_CREATETIME_ASCEND: rooms = rooms.OrderBy(r => r.creationTime).ThenBy(r => r.roomId); break;
				case RoomInfoSort.RIS_CREATETIME_DESCEND: rooms = rooms.OrderByDescending(r => r.creationTime).ThenByDescending(r => r.roomId); break;
				default: rooms = rooms.OrderBy(r => r.roomNo); break;
			}
			return Window(rooms, arg).Select(r => Tuple.Create((ulong)r.roomId, r.Snapshot(), (object)r)).ToList();
		}

		/// <summary>
		/// The rooms the user is still a member of, for the answer to a lobby restore.
		/// </summary>
		void RestoreRooms(ulong usn, AnsArg_XL_JoinLobbyTicket_1 ans)
		{
			foreach (RoomRow room in rooms_.Where(r => r.members.Any(m => m.user.usn == usn))) {
				ans.roomIdList.Add(room.roomId);
				ans.xpnAddrList.Add(XpnAddress());
				ans.sessionTypeList.Add(0);
			}
		}

		string XpnAddress()
		{
			return "XPN:/p=XTCP;ip=" + Address + ";port=" + Port;
		}
	}
}
