/*
 * Defines the ids and the data carriers for every event the client queues, in three bands: lobby
 * manager ids from 1, lobby ids from 100 and room ids from 200. Each concrete event class writes
 * its own id in its constructor, so a consumer can either switch on id or test the type.
 * EventHandler.Dispatch routes by the three abstract bases, EVT_LOBBYMANAGER, EVT_LOBBY and
 * EVT_ROOM. The internal EVTIMPL_ subclasses add a pre-lobby or pre-room reference that only
 * internal code can reach. Answers carry an error code and the caller's context. Most events also
 * carry a payload array with its size.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	/// <summary>
	/// Ids of every event the client queues. DRADAVIOEvent and DradavioConstants name the same
	/// values, so one event always carries one id.
	/// </summary>
	public enum EVENTMSG_ID
	{
		// LobbyManager
		EVTID_ANS_GET_LOBBYINFOLIST = 1,
		/// <summary>
		/// Members without an initializer continue from the one before, so this is 2, JOIN_LOBBY is
		/// 3 and RESTORE_LOBBY is 4. Inserting a member in the middle of a band shifts every later
		/// value in that band.
		/// </summary>
		EVTID_ANS_JOIN_LOBBY_ANONYMOUS,
		EVTID_ANS_JOIN_LOBBY,
		EVTID_ANS_RESTORE_LOBBY,

		// Lobby
		EVTID_ON_RECEIVED_FROMLOBBY = 100,
		/// <summary>
		/// Counting on from 100, this is 101, and the band ends at EVTID_ON_REMOVE_LOBBYUSER = 125.
		/// The 26 lobby ids stay below the room band at 200.
		/// </summary>
		EVTID_ON_RECEIVED_FROMLOBBYUSER,
		EVTID_ON_INVITE,
		EVTID_ON_INVITE_FROMOTHERLOBBY,
		EVTID_ANS_LEAVE_LOBBY,
		EVTID_ANS_GET_TOTALROOMINFOCOUNT,
		EVTID_ANS_REALTIME_ROOMINFOLIST,
		EVTID_ANS_GET_ROOMINFOLIST,
		EVTID_ANS_GET_TOTALLOBBYUSERCOUNT,
		EVTID_ANS_REALTIME_LOBBYUSERLIST,
		EVTID_ANS_GET_LOBBYUSERLIST,
		EVTID_ANS_GET_TICKET_TO_CREATEROOM,
		EVTID_ANS_GET_TICKET_TO_JOINROOM,
		EVTID_ANS_GET_TICKET_TO_JOINROOMAUTO,
		EVTID_ANS_CREATE_ROOM,
		EVTID_ANS_JOIN_ROOM,
		EVTID_ANS_RESTORE_ROOM,
		EVTID_ON_LOBBY_DISCONNECTED,
		EVTID_ON_LOBBY_KICKED,
		EVTID_ON_LOBBY_NOTICE,
		EVTID_ON_ADD_ROOMINFO,
		EVTID_ON_UPDATE_ROOMINFO,
		EVTID_ON_REMOVE_ROOMINFO,
		EVTID_ON_ADD_LOBBYUSER,
		EVTID_ON_UPDATE_LOBBYUSER,
		EVTID_ON_REMOVE_LOBBYUSER,

		// Room
		EVTID_ON_RECEIVED_FROMROOM = 200,
		/// <summary>
		/// Counting on from 200, this is 201, and the band ends at EVTID_ON_NOTIFY_NETWORKSTATUS =
		/// 212.
		/// </summary>
		EVTID_ON_RECEIVED_FROMUSER,
		EVTID_ANS_LEAVEROOM,
		EVTID_ANS_GET_ROOMUSERLIST,
		EVTID_ANS_SET_ROOMPROPERTY,
		EVTID_ANS_SET_ROOMPASSWORD,
		EVTID_ON_DISCONNECTED,
		EVTID_ON_KICKED,
		EVTID_ON_JOINROOMUSER,
		EVTID_ON_LEAVEROOMUSER,
		EVTID_ON_UPDATE_ROOMPROPERTY,
		EVTID_ON_NOTICE,
		EVTID_ON_NOTIFY_NETWORKSTATUS,
	}

	/// <summary>
	/// The lobby event ids under the names LobbyDispatcher reads.
	/// </summary>
	public enum DRADAVIOEvent
	{
		/// <summary>
		/// Each member takes its value from EVENTMSG_ID by name, so this one is 100, and
		/// renumbering EVENTMSG_ID carries over here. The names do not always match.
		/// DRADAVIO_EVENT_LOBBY_ON_RECEIVED_FROMUSER on the next line is
		/// EVTID_ON_RECEIVED_FROMLOBBYUSER (101), not the room id EVTID_ON_RECEIVED_FROMUSER (201).
		/// </summary>
		DRADAVIO_EVENT_LOBBY_ON_RECEIVED_FROMLOBBY = EVENTMSG_ID.EVTID_ON_RECEIVED_FROMLOBBY,
		DRADAVIO_EVENT_LOBBY_ON_RECEIVED_FROMUSER = EVENTMSG_ID.EVTID_ON_RECEIVED_FROMLOBBYUSER,
		DRADAVIO_EVENT_LOBBY_ON_INVITE = EVENTMSG_ID.EVTID_ON_INVITE,
		DRADAVIO_EVENT_LOBBY_ON_INVITE_FROMOTHERLOBBY = EVENTMSG_ID.EVTID_ON_INVITE_FROMOTHERLOBBY,
		DRADAVIO_EVENT_LOBBY_ANS_LEAVE_LOBBY = EVENTMSG_ID.EVTID_ANS_LEAVE_LOBBY,
		DRADAVIO_EVENT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT = EVENTMSG_ID.EVTID_ANS_GET_TOTALROOMINFOCOUNT,
		DRADAVIO_EVENT_LOBBY_ANS_REALTIME_ROOMINFOLIST = EVENTMSG_ID.EVTID_ANS_REALTIME_ROOMINFOLIST,
		DRADAVIO_EVENT_LOBBY_ANS_GET_ROOMINFOLIST = EVENTMSG_ID.EVTID_ANS_GET_ROOMINFOLIST,
		DRADAVIO_EVENT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT = EVENTMSG_ID.EVTID_ANS_GET_TOTALLOBBYUSERCOUNT,
		DRADAVIO_EVENT_LOBBY_ANS_REALTIME_LOBBYUSERLIST = EVENTMSG_ID.EVTID_ANS_REALTIME_LOBBYUSERLIST,
		DRADAVIO_EVENT_LOBBY_ANS_GET_LOBBYUSERLIST = EVENTMSG_ID.EVTID_ANS_GET_LOBBYUSERLIST,
		DRADAVIO_EVENT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM = EVENTMSG_ID.EVTID_ANS_GET_TICKET_TO_CREATEROOM,
		DRADAVIO_EVENT_LOBBY_ANS_GET_TICKET_TO_JOINROOM = EVENTMSG_ID.EVTID_ANS_GET_TICKET_TO_JOINROOM,
		DRADAVIO_EVENT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO = EVENTMSG_ID.EVTID_ANS_GET_TICKET_TO_JOINROOMAUTO,
		DRADAVIO_EVENT_LOBBY_ANS_CREATE_ROOM = EVENTMSG_ID.EVTID_ANS_CREATE_ROOM,
		DRADAVIO_EVENT_LOBBY_ANS_JOIN_ROOM = EVENTMSG_ID.EVTID_ANS_JOIN_ROOM,
		DRADAVIO_EVENT_LOBBY_ANS_RESTORE_ROOM = EVENTMSG_ID.EVTID_ANS_RESTORE_ROOM,
		/// <summary>
		/// The lobby disconnect, kick and notice names map to the EVTID_ON_LOBBY_ ids (117, 118,
		/// 119), not to the room ids EVTID_ON_DISCONNECTED, EVTID_ON_KICKED and EVTID_ON_NOTICE
		/// (206, 207, 211).
		/// </summary>
		DRADAVIO_EVENT_LOBBY_ON_DISCONNECTED = EVENTMSG_ID.EVTID_ON_LOBBY_DISCONNECTED,
		DRADAVIO_EVENT_LOBBY_ON_KICKED = EVENTMSG_ID.EVTID_ON_LOBBY_KICKED,
		DRADAVIO_EVENT_LOBBY_ON_NOTICE = EVENTMSG_ID.EVTID_ON_LOBBY_NOTICE,
		DRADAVIO_EVENT_LOBBY_ON_ADD_ROOMINFO = EVENTMSG_ID.EVTID_ON_ADD_ROOMINFO,
		DRADAVIO_EVENT_LOBBY_ON_UPDATE_ROOMINFO = EVENTMSG_ID.EVTID_ON_UPDATE_ROOMINFO,
		DRADAVIO_EVENT_LOBBY_ON_REMOVE_ROOMINFO = EVENTMSG_ID.EVTID_ON_REMOVE_ROOMINFO,
		DRADAVIO_EVENT_LOBBY_ON_ADD_LOBBYUSER = EVENTMSG_ID.EVTID_ON_ADD_LOBBYUSER,
		DRADAVIO_EVENT_LOBBY_ON_UPDATE_LOBBYUSER = EVENTMSG_ID.EVTID_ON_UPDATE_LOBBYUSER,
		DRADAVIO_EVENT_LOBBY_ON_REMOVE_LOBBYUSER = EVENTMSG_ID.EVTID_ON_REMOVE_LOBBYUSER,
	}

	/// <summary>
	/// The lobby manager event ids under the names LobbyManagerDispatcher reads.
	/// </summary>
	public static class DradavioConstants
	{
		/// <summary>
		/// These are const ints cast from the enum, so they are compile-time constants. They can be
		/// compared directly with EventMsg.id and used as case labels. Their values are 1 to 4.
		/// </summary>
		public const int DRADAVIO_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST = (int)EVENTMSG_ID.EVTID_ANS_GET_LOBBYINFOLIST;
		public const int DRADAVIO_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS = (int)EVENTMSG_ID.EVTID_ANS_JOIN_LOBBY_ANONYMOUS;
		public const int DRADAVIO_LOBBYMANAGER_ANS_JOIN_LOBBY = (int)EVENTMSG_ID.EVTID_ANS_JOIN_LOBBY;
		public const int DRADAVIO_LOBBYMANAGER_ANS_RESTORE_LOBBY = (int)EVENTMSG_ID.EVTID_ANS_RESTORE_LOBBY;
	}

	/// <summary>
	/// One queued event: its id, the error code of the answer and the context of the request.
	/// </summary>
	public abstract class EventMsg
	{
		/// <summary>
		/// Set once by the concrete class's constructor. It holds the EVENTMSG_ID value as an int.
		/// </summary>
		public int id;
		/// <summary>
		/// The code that fills these events writes the transport error when it is nonzero and the
		/// server's errCode otherwise. So 0 means both the call and the answer succeeded.
		/// </summary>
		public int errorCode;
		/// <summary>
		/// Lobby copies the caller's context object into answer events. It leaves the field null on
		/// events built from server pushes.
		/// </summary>
		public object context;
	}

	/// <summary>
	/// EventHandler.Dispatch sends every event of this type to LobbyManagerDispatcher. The
	/// lobbyManager field says which manager raised it.
	/// </summary>
	public abstract class EVT_LOBBYMANAGER : EventMsg
	{
		public ILobbyManager lobbyManager;
	}

	/// <summary>
	/// EventHandler.Dispatch sends every event of this type to LobbyDispatcher. Lobby.Queue sets
	/// the lobby field before queueing.
	/// </summary>
	public abstract class EVT_LOBBY : EventMsg
	{
		public ILobby lobby;
	}

	/// <summary>
	/// EventHandler.Dispatch sends every event of this type to RoomDispatcher.
	/// </summary>
	public abstract class EVT_ROOM : EventMsg
	{
		public IRoom room;
	}

	// LobbyManager
	public sealed class EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST : EVT_LOBBYMANAGER
	{
		public ILobbyInfoList lobbyInfoList;
		public EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST() { id = (int)EVENTMSG_ID.EVTID_ANS_GET_LOBBYINFOLIST; }
	}

	/// <summary>
	/// Left unsealed so that the internal EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY can extend it. The
	/// game reads only these public fields.
	/// </summary>
	public class EVT_LOBBYMANAGER_ANS_JOIN_LOBBY : EVT_LOBBYMANAGER
	{
		public ILobby lobby;
		public byte[] payload;
		/// <summary>
		/// Where Lobby fills payload and payloadSize, the size is the byte count of the list the
		/// array was copied from, so it equals payload.Length.
		/// </summary>
		public int payloadSize;
		public EVT_LOBBYMANAGER_ANS_JOIN_LOBBY() { id = (int)EVENTMSG_ID.EVTID_ANS_JOIN_LOBBY; }
	}

	class EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY : EVT_LOBBYMANAGER_ANS_JOIN_LOBBY
	{
		/// <summary>
		/// The pre-lobby reference is internal, so game code sees only the public lobby field.
		/// </summary>
		internal Lobby prelobby_;
	}

	public class EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY : EVT_LOBBYMANAGER
	{
		public ILobby lobby;
		/// <summary>
		/// Built from the restore answer's room id, address and session type lists.
		/// </summary>
		public IRestoreRoomTicketList restoreRoomTicketList;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY() { id = (int)EVENTMSG_ID.EVTID_ANS_RESTORE_LOBBY; }
	}

	/// <summary>
	/// Same internal extension as the join answer, for the restore path.
	/// </summary>
	class EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY : EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY
	{
		internal Lobby prelobby_;
	}

	// Lobby
	public sealed class EVT_LOBBY_ON_RECEIVED_FROMLOBBY : EVT_LOBBY
	{
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_RECEIVED_FROMLOBBY() { id = (int)EVENTMSG_ID.EVTID_ON_RECEIVED_FROMLOBBY; }
	}

	public sealed class EVT_LOBBY_ON_RECEIVED_FROMUSER : EVT_LOBBY
	{
		public ILobbyUser sender;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_RECEIVED_FROMUSER() { id = (int)EVENTMSG_ID.EVTID_ON_RECEIVED_FROMLOBBYUSER; }
	}

	public sealed class EVT_LOBBY_ON_INVITE : EVT_LOBBY
	{
		public ILobbyUser invitor;
		public IRoomInfo roomInfo;
		public string roomPassword;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_INVITE() { id = (int)EVENTMSG_ID.EVTID_ON_INVITE; }
	}

	public sealed class EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY : EVT_LOBBY
	{
		public ILobbyUser invitor;
		/// <summary>
		/// Filled only when the invite names a lobby other than the receiving one; Lobby.OnInvite
		/// picks between this class and EVT_LOBBY_ON_INVITE.
		/// </summary>
		public uint lobbyId;
		public uint lobbyType;
		public long gameNo;
		public long channelGroupId;
		public IRoomInfo roomInfo;
		public string roomPassword;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY() { id = (int)EVENTMSG_ID.EVTID_ON_INVITE_FROMOTHERLOBBY; }
	}

	public sealed class EVT_LOBBY_ANS_LEAVE_LOBBY : EVT_LOBBY
	{
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_LEAVE_LOBBY() { id = (int)EVENTMSG_ID.EVTID_ANS_LEAVE_LOBBY; }
	}

	public sealed class EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST : EVT_LOBBY
	{
		/// <summary>
		/// Null when errorCode is nonzero. On success, the same list object is kept by the lobby
		/// and later changed in place by add, update and remove pushes.
		/// </summary>
		public IRoomInfoList roomInfoList;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST() { id = (int)EVENTMSG_ID.EVTID_ANS_REALTIME_ROOMINFOLIST; }
	}

	public sealed class EVT_LOBBY_ANS_GET_ROOMINFOLIST : EVT_LOBBY
	{
		/// <summary>
		/// Null on error. A one-off list that the lobby does not keep, so pushes never change it.
		/// </summary>
		public IRoomInfoList roomInfoList;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_GET_ROOMINFOLIST() { id = (int)EVENTMSG_ID.EVTID_ANS_GET_ROOMINFOLIST; }
	}

	public sealed class EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST : EVT_LOBBY
	{
		public ILobbyUserList lobbyUserList;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST() { id = (int)EVENTMSG_ID.EVTID_ANS_REALTIME_LOBBYUSERLIST; }
	}

	public sealed class EVT_LOBBY_ANS_GET_LOBBYUSERLIST : EVT_LOBBY
	{
		public ILobbyUserList lobbyUserList;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_GET_LOBBYUSERLIST() { id = (int)EVENTMSG_ID.EVTID_ANS_GET_LOBBYUSERLIST; }
	}

	public sealed class EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM : EVT_LOBBY
	{
		public ICreateRoomTicket createRoomTicket;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM() { id = (int)EVENTMSG_ID.EVTID_ANS_GET_TICKET_TO_CREATEROOM; }
	}

	public sealed class EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM : EVT_LOBBY
	{
		public IJoinRoomTicket joinRoomTicket;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM() { id = (int)EVENTMSG_ID.EVTID_ANS_GET_TICKET_TO_JOINROOM; }
	}

	public sealed class EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO : EVT_LOBBY
	{
		public IJoinRoomTicket joinRoomTicket;
		/// <summary>
		/// The flag the caller passed with the request, copied back unchanged.
		/// </summary>
		public bool matchMaking;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO() { id = (int)EVENTMSG_ID.EVTID_ANS_GET_TICKET_TO_JOINROOMAUTO; }
	}

	/// <summary>
	/// Unsealed so that EVTIMPL_LOBBY_ANS_CREATE_ROOM can add the pre-room. The answer carries a
	/// join ticket, not a room; the creator enters the room with a separate join request.
	/// </summary>
	public class EVT_LOBBY_ANS_CREATE_ROOM : EVT_LOBBY
	{
		public IJoinRoomTicket joinRoomTicket;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_CREATE_ROOM() { id = (int)EVENTMSG_ID.EVTID_ANS_CREATE_ROOM; }
	}

	class EVTIMPL_LOBBY_ANS_CREATE_ROOM : EVT_LOBBY_ANS_CREATE_ROOM
	{
		/// <summary>
		/// Set through PreRoom's out parameter while the create call runs, and reset to null by the
		/// answer handler.
		/// </summary>
		internal Room preroom_;
	}

	public class EVT_LOBBY_ANS_JOIN_ROOM : EVT_LOBBY
	{
		public IRoom room;
		/// <summary>
		/// Both room and userlist are null when the join failed.
		/// </summary>
		public IRoomUserList userlist;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_JOIN_ROOM() { id = (int)EVENTMSG_ID.EVTID_ANS_JOIN_ROOM; }
	}

	class EVTIMPL_LOBBY_ANS_JOIN_ROOM : EVT_LOBBY_ANS_JOIN_ROOM
	{
		internal Room preroom_;
	}

	public class EVT_LOBBY_ANS_RESTORE_ROOM : EVT_LOBBY
	{
		/// <summary>
		/// Null when the restore failed, as with the join answer.
		/// </summary>
		public IRoom room;
		public IRoomUserList userlist;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ANS_RESTORE_ROOM() { id = (int)EVENTMSG_ID.EVTID_ANS_RESTORE_ROOM; }
	}

	class EVTIMPL_LOBBY_ANS_RESTORE_ROOM : EVT_LOBBY_ANS_RESTORE_ROOM
	{
		internal Room preroom_;
	}

	public sealed class EVT_LOBBY_ON_DISCONNECTED : EVT_LOBBY
	{
		/// <summary>
		/// Carries only the lobby and the error code passed to the disconnect handler.
		/// </summary>
		public EVT_LOBBY_ON_DISCONNECTED() { id = (int)EVENTMSG_ID.EVTID_ON_LOBBY_DISCONNECTED; }
	}

	public sealed class EVT_LOBBY_ON_KICKED : EVT_LOBBY
	{
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_KICKED() { id = (int)EVENTMSG_ID.EVTID_ON_LOBBY_KICKED; }
	}

	public sealed class EVT_LOBBY_ON_NOTICE : EVT_LOBBY
	{
		public string noticeMsg;
		public EVT_LOBBY_ON_NOTICE() { id = (int)EVENTMSG_ID.EVTID_ON_LOBBY_NOTICE; }
	}

	public sealed class EVT_LOBBY_ON_ADD_ROOMINFO : EVT_LOBBY
	{
		/// <summary>
		/// listId is the id of the realtime list the push belongs to. position is the index the
		/// entry was inserted or updated at.
		/// </summary>
		public uint listId;
		public uint position;
		public IRoomInfo roomInfo;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_ADD_ROOMINFO() { id = (int)EVENTMSG_ID.EVTID_ON_ADD_ROOMINFO; }
	}

	public sealed class EVT_LOBBY_ON_UPDATE_ROOMINFO : EVT_LOBBY
	{
		public uint listId;
		public uint position;
		public IRoomInfo roomInfo;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_UPDATE_ROOMINFO() { id = (int)EVENTMSG_ID.EVTID_ON_UPDATE_ROOMINFO; }
	}

	public sealed class EVT_LOBBY_ON_REMOVE_ROOMINFO : EVT_LOBBY
	{
		/// <summary>
		/// A remove carries no position, because the entry is taken out by room number.
		/// </summary>
		public uint listId;
		public IRoomInfo roomInfo;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_REMOVE_ROOMINFO() { id = (int)EVENTMSG_ID.EVTID_ON_REMOVE_ROOMINFO; }
	}

	public sealed class EVT_LOBBY_ON_ADD_LOBBYUSER : EVT_LOBBY
	{
		public uint listId;
		public uint position;
		public ILobbyUser lobbyUser;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_ADD_LOBBYUSER() { id = (int)EVENTMSG_ID.EVTID_ON_ADD_LOBBYUSER; }
	}

	public sealed class EVT_LOBBY_ON_UPDATE_LOBBYUSER : EVT_LOBBY
	{
		public uint listId;
		public uint position;
		public ILobbyUser lobbyUser;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_UPDATE_LOBBYUSER() { id = (int)EVENTMSG_ID.EVTID_ON_UPDATE_LOBBYUSER; }
	}

	public sealed class EVT_LOBBY_ON_REMOVE_LOBBYUSER : EVT_LOBBY
	{
		/// <summary>
		/// A remove carries no position, because the entry is taken out by user number.
		/// </summary>
		public uint listId;
		public ILobbyUser lobbyUser;
		public byte[] payload;
		public int payloadSize;
		public EVT_LOBBY_ON_REMOVE_LOBBYUSER() { id = (int)EVENTMSG_ID.EVTID_ON_REMOVE_LOBBYUSER; }
	}

	// Room
	public sealed class EVT_ROOM_ON_RECEIVED_FROMROOM : EVT_ROOM
	{
		public byte[] payload;
		public int payloadSize;
		public EVT_ROOM_ON_RECEIVED_FROMROOM() { id = (int)EVENTMSG_ID.EVTID_ON_RECEIVED_FROMROOM; }
	}

	public sealed class EVT_ROOM_ON_RECEIVED_FROMUSER : EVT_ROOM
	{
		public IRoomUser roomUser;
		public byte[] payload;
		public int payloadSize;
		public EVT_ROOM_ON_RECEIVED_FROMUSER() { id = (int)EVENTMSG_ID.EVTID_ON_RECEIVED_FROMUSER; }
	}

	public sealed class EVT_ROOM_ANS_LEAVE_ROOM : EVT_ROOM
	{
		public byte[] payload;
		public int payloadSize;
		public EVT_ROOM_ANS_LEAVE_ROOM() { id = (int)EVENTMSG_ID.EVTID_ANS_LEAVEROOM; }
	}

	public sealed class EVT_ROOM_ON_DISCONNECTED : EVT_ROOM
	{
		/// <summary>
		/// The ticket to pass back to the lobby's restore-room request.
		/// </summary>
		public IRestoreRoomTicket restoreRoomTicket;
		public EVT_ROOM_ON_DISCONNECTED() { id = (int)EVENTMSG_ID.EVTID_ON_DISCONNECTED; }
	}

	public sealed class EVT_ROOM_ON_KICKED : EVT_ROOM
	{
		public byte[] payload;
		public int payloadSize;
		public EVT_ROOM_ON_KICKED() { id = (int)EVENTMSG_ID.EVTID_ON_KICKED; }
	}

	public sealed class EVT_ROOM_ON_JOINROOMUSER : EVT_ROOM
	{
		public IRoomUser roomUser;
		public byte[] payload;
		public int payloadSize;
		public EVT_ROOM_ON_JOINROOMUSER() { id = (int)EVENTMSG_ID.EVTID_ON_JOINROOMUSER; }
	}

	public sealed class EVT_ROOM_ON_LEAVEROOMUSER : EVT_ROOM
	{
		public IRoomUser roomUser;
		public byte[] payload;
		public int payloadSize;
		public EVT_ROOM_ON_LEAVEROOMUSER() { id = (int)EVENTMSG_ID.EVTID_ON_LEAVEROOMUSER; }
	}

	public sealed class EVT_ROOM_ON_UPDATE_ROOMPROPERTY : EVT_ROOM
	{
		/// <summary>
		/// Carries no fields beyond the room and the base values.
		/// </summary>
		public EVT_ROOM_ON_UPDATE_ROOMPROPERTY() { id = (int)EVENTMSG_ID.EVTID_ON_UPDATE_ROOMPROPERTY; }
	}

	public sealed class EVT_ROOM_ON_NOTICE : EVT_ROOM
	{
		public string noticeMsg;
		public EVT_ROOM_ON_NOTICE() { id = (int)EVENTMSG_ID.EVTID_ON_NOTICE; }
	}

	public sealed class EVT_ROOM_ON_NOTIFY_NETWORKSTATUS : EVT_ROOM
	{
		public Dictionary<ulong, int> networkStatusList;
		public EVT_ROOM_ON_NOTIFY_NETWORKSTATUS() { id = (int)EVENTMSG_ID.EVTID_ON_NOTIFY_NETWORKSTATUS; }
	}

	/// <summary>
	/// Tickets handed out by ILobby and handed back to it to create, join or restore a room.
	/// </summary>
	public interface ICreateRoomTicket
	{
	}

	/// <summary>
	/// The ticket interfaces have no members. Lobby casts each one back to its concrete class, and
	/// answers DRADAVIO_CE_INVALID_PARAM for null or for any other implementation.
	/// </summary>
	public interface IJoinRoomTicket
	{
	}

	/// <summary>
	/// A restore ticket is also checked with IsValid. A successful restore marks it invalid, so the
	/// same ticket restores a room only once.
	/// </summary>
	public interface IRestoreRoomTicket
	{
	}
}

namespace Common
{
	/// <summary>
	/// Error codes the client reports itself, taken from DRADAVIO.Client.ErrorCode.
	/// </summary>
	public enum ERROR_CODE
	{
		/// <summary>
		/// Because the values are taken from ErrorCode, these compare equal to the codes the client
		/// puts into events and hands to callbacks.
		/// </summary>
		COMMON_TIMEOUT = DRADAVIO.Client.ErrorCode.DRADAVIO_CE_REQUEST_TIMEOUT,
		SDK_COMMON_CLOSED = DRADAVIO.Client.ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_DISCONNECTED,
	}
}
