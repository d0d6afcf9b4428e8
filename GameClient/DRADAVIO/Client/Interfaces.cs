/*
 * Defines packed status codes, plus the enums and interfaces a client uses to drive lobbies and
 * rooms. Parameter types chain the calls together. An ILobbyInfo from Ans_GetLobbyInfoList goes
 * into Req_JoinLobbyTicket_Timeout, and Ans_JoinLobby yields an ILobby. On that lobby, the ticket
 * from Ans_GetTicketToCreateRoom feeds Req_CreateRoom_Timeout, Ans_CreateRoom returns an
 * IJoinRoomTicket for Req_JoinRoom_Timeout, and Ans_JoinRoom yields the IRoom. Every Req_ method
 * returns an int, and most take an object context that a context parameter on the corresponding
 * Ans_ callback matches.
 */
using System;
using System.Collections.Generic;
using XPN;

namespace DRADAVIO.Client
{
	#region ErrorCode
	/// <summary>
	/// Every code in this class is built as a 16-bit project prefix in the upper half and a
	/// category in bits 12-15. DRADAVIO codes use prefix 0x0011, so DRADAVIO_ERROR is 0x110000 (1114112).
	/// </summary>
	public sealed class ErrorCode {
		/// <summary>
		/// DRADAVIO_ERROR and DRADAVIO_COMMON_ERROR are both 0x110000. Common codes therefore start at +1, so
		/// the bare prefix is never itself a common error.
		/// </summary>
		public const int DRADAVIO_ERROR = (0x0011 << 16);

		/// <summary>
		/// Because this shares 0x110000 with DRADAVIO_ERROR, it is both the project base and the
		/// common category, whose category nibble (bits 12-15) is 0. The common codes below
		/// therefore run from 0x110001 to 0x110009.
		/// </summary>
		public const int DRADAVIO_COMMON_ERROR = (0x0011 << 16);

		/// <summary>
		/// The lobby category is 0x111000 (1118208), and lobby codes are added as small offsets to
		/// it. DRADAVIO_LE_LOBBYID_MISMATCH is 0x111001.
		/// </summary>
		public const int DRADAVIO_LOBBY_ERROR = (0x0011 << 16) + (1 << 12);
		/// <summary>
		/// This adds 0x1F00 rather than a whole category, giving 0x111F00. Its nibble is still 1,
		/// so it sits inside the lobby category, well above the lobby codes listed here, whose
		/// largest is +33, 0x111021.
		/// </summary>
		public const int DRADAVIO_LOBBY_CONTENT_ERROR = (0x0011 << 16) + (0x1F << 8);

		/// <summary>
		/// The room category has nibble 2: 0x112000 (1122304). Room codes below are +1 through +23,
		/// so DRADAVIO_RE_ROOM_DESTROYED is 0x112017.
		/// </summary>
		public const int DRADAVIO_ROOM_ERROR = (0x0011 << 16) + (2 << 12);
		/// <summary>
		/// Built the same way as the lobby content base: 0x110000 + 0x2F00 = 0x112F00. That is
		/// inside the room category and above every room code listed.
		/// </summary>
		public const int DRADAVIO_ROOM_CONTENT_ERROR = (0x0011 << 16) + (0x2F << 8);


		/// <summary>
		/// The client category has nibble 3: 0x113000 (1126400). The LLS entries below use offsets
		/// 0x101-0x104, the lobby entries 0x201-0x210, and the room entries 0x031-0x033.
		/// </summary>
		public const int DRADAVIO_CLIENT_ERROR = (0x0011 << 16) + (3 << 12);


		/// <summary>
		/// Success and failure sit outside the packed scheme. 0 has prefix 0, and -1 as an int has
		/// every bit set, so its upper 16 bits read 0xFFFF and match no project.
		/// </summary>
		public const int DRADAVIO_SUCCESS = 0;
		/// <summary>
		/// A packed error such as 0x110001 is neither 0 nor -1, so a success test must compare
		/// against DRADAVIO_SUCCESS; checking only for DRADAVIO_FAILED would let real errors pass.
		/// </summary>
		public const int DRADAVIO_FAILED = -1;

	// COMMON
		public const int DRADAVIO_INVALID_PARAMETER = (DRADAVIO_COMMON_ERROR) + 1;
		/// <summary>
		/// INVALID_PARAMETER through CREATE_FAILED use the same offsets, +1 to +7, as the XRPC
		/// common list. For example, 0x110001 and 0x100001 differ only in the prefix.
		/// </summary>
		public const int DRADAVIO_NOT_ENOUGH_MEMORY = (DRADAVIO_COMMON_ERROR) + 2;
		public const int DRADAVIO_INVALID_EVENT_CALLBACK = (DRADAVIO_COMMON_ERROR) + 3;
		public const int DRADAVIO_INVALID_HANDLE = (DRADAVIO_COMMON_ERROR) + 4;
		public const int DRADAVIO_NOT_IMPLEMENTED = (DRADAVIO_COMMON_ERROR) + 5;
		public const int DRADAVIO_BUFFER_OVERFLOW = (DRADAVIO_COMMON_ERROR) + 6;
		public const int DRADAVIO_CREATE_FAILED = (DRADAVIO_COMMON_ERROR) + 7;
		/// <summary>
		/// This is offset +8 here, while XRPC_NOT_PROPER_OP uses +12, so the two NOT_PROPER_OP
		/// codes cannot be mapped onto each other by swapping prefixes alone.
		/// </summary>
		public const int DRADAVIO_NOT_PROPER_OP = (DRADAVIO_COMMON_ERROR) + 8;
		public const int DRADAVIO_IO_ON_VIRTUAL_SESSION = (DRADAVIO_COMMON_ERROR) + 9;

	// LOBBY
		// AUTH
		public const int DRADAVIO_LE_LOBBYID_MISMATCH = (DRADAVIO_LOBBY_ERROR) + 1;
		/// <summary>
		/// Lobby codes are the lobby base plus n. For example, CANNOT_FIND_ROOMSERVER is 0x111000 +
		/// 3 = 0x111003 (1118211).
		/// </summary>
		public const int DRADAVIO_LE_CANNOT_FIND_USER = (DRADAVIO_LOBBY_ERROR) + 2;
		public const int DRADAVIO_LE_CANNOT_FIND_ROOMSERVER = (DRADAVIO_LOBBY_ERROR) + 3;

		public const int DRADAVIO_LE_ANONYMOUS_JOINROOM = (DRADAVIO_LOBBY_ERROR) + 4;
		public const int DRADAVIO_LE_ANONYMOUS_CREATEROOM = (DRADAVIO_LOBBY_ERROR) + 5;

		public const int DRADAVIO_LE_INVALID_LOBBY_USER_TOKEN = (DRADAVIO_LOBBY_ERROR) + 6;

		public const int DRADAVIO_LE__FAIL_TO_GET_XRPC_CONTEXT = (DRADAVIO_LOBBY_ERROR) + 7;
		public const int DRADAVIO_LE_INVALID_ROOMNUMBER = (DRADAVIO_LOBBY_ERROR) + 8;
		public const int DRADAVIO_LE_CANNOT_FIND_ROOM = (DRADAVIO_LOBBY_ERROR) + 9;
		public const int DRADAVIO_LE_UNAUTHORIZED = (DRADAVIO_LOBBY_ERROR) + 10;
		public const int DRADAVIO_LE_FORBIDDEN = (DRADAVIO_LOBBY_ERROR) + 11;
		public const int DRADAVIO_LE_SERVICE_FAILURE = (DRADAVIO_LOBBY_ERROR) + 12;
		public const int DRADAVIO_LE_SERVICE_TIMEOUT = (DRADAVIO_LOBBY_ERROR) + 13;
		public const int DRADAVIO_LE_INVALID_USER_ID = (DRADAVIO_LOBBY_ERROR) + 14;
		public const int DRADAVIO_LE_ROOM_IS_NOT_AVAILABLE = (DRADAVIO_LOBBY_ERROR) + 15;
		public const int DRADAVIO_LE_ROOM_CLOSE_STATE = (DRADAVIO_LOBBY_ERROR) + 16;
		public const int DRADAVIO_LE_INVALID_TICKET = (DRADAVIO_LOBBY_ERROR) + 17;

		/// <summary>
		/// Offsets +18 to +25 give 0x111012 through 0x111019.
		/// </summary>
		public const int DRADAVIO_LE_NOMORE_SUBSCRIPTION = (DRADAVIO_LOBBY_ERROR) + 18;
		public const int DRADAVIO_LE_NO_AVAILABLE_USERSLOT = (DRADAVIO_LOBBY_ERROR) + 19;
		public const int DRADAVIO_LE_EXPIRED_LOBBY_USER_TOKEN = (DRADAVIO_LOBBY_ERROR) + 20;
		public const int DRADAVIO_LE_ORPHAN_LOBBY_USER_TOKEN = (DRADAVIO_LOBBY_ERROR) + 21;
		public const int DRADAVIO_LE_BANISH_USER = (DRADAVIO_LOBBY_ERROR) + 22;
		public const int DRADAVIO_LE_FILTER_MISMATCH = (DRADAVIO_LOBBY_ERROR) + 23;
		public const int DRADAVIO_LE_USER_ALREADY_EXIST = (DRADAVIO_LOBBY_ERROR) + 24;
		public const int DRADAVIO_LE_JOINED_BY_OTHERUSER = (DRADAVIO_LOBBY_ERROR) + 25;
		/// <summary>
		/// The offsets are decimal, so +32 becomes 0x111020 and the next line's +33 becomes
		/// 0x111021. Compare codes through these named constants, not through hex literals guessed
		/// from the offset digits.
		/// </summary>
		public const int DRADAVIO_LE_RESTORED_BY_OTHERUSER = (DRADAVIO_LOBBY_ERROR) + 32;
		public const int DRADAVIO_LE_JOINROOMAUTO_FAILED = (DRADAVIO_LOBBY_ERROR) + 33;

		// ROOM
		public const int DRADAVIO_RE_CANNOT_FIND_USER = (DRADAVIO_ROOM_ERROR) + 1;
		/// <summary>
		/// Room codes count up from the room base without gaps, +1 to +23; CANNOT_FIND_ROOM, for
		/// example, is 0x112002. Several names repeat lobby ones with different values, so the
		/// category nibble, 1 or 2, tells which side reported them.
		/// </summary>
		public const int DRADAVIO_RE_CANNOT_FIND_ROOM = (DRADAVIO_ROOM_ERROR) + 2;
		public const int DRADAVIO_RE_INVALID_USERTOKEN = (DRADAVIO_ROOM_ERROR) + 3;
		public const int DRADAVIO_RE_INVALID_ROOMPASSWORD = (DRADAVIO_ROOM_ERROR) + 4;
		public const int DRADAVIO_RE_NO_AVAILABLE_ROOM = (DRADAVIO_ROOM_ERROR) + 5;
		public const int DRADAVIO_RE_INTERNAL_ERROR = (DRADAVIO_ROOM_ERROR) + 6;
		/// <summary>
		/// This is 0x112007, while the lobby's DRADAVIO_LE_ROOM_CLOSE_STATE is 0x111010 (+16).
		/// </summary>
		public const int DRADAVIO_RE_ROOM_CLOSE_STATE = (DRADAVIO_ROOM_ERROR) + 7;
		public const int DRADAVIO_RE_NO_AVAILABLE_USERSLOT = (DRADAVIO_ROOM_ERROR) + 8;
		public const int DRADAVIO_RE_NO_AUTHORIZATION = (DRADAVIO_ROOM_ERROR) + 9;
		public const int DRADAVIO_RE_REJECTED_BY_CONTENT = (DRADAVIO_ROOM_ERROR) + 10;
		public const int DRADAVIO_RE_LOGIN_TIMEOUT = (DRADAVIO_ROOM_ERROR) + 11;
		public const int DRADAVIO_RE_FORBIDDEN = (DRADAVIO_ROOM_ERROR) + 12;
		public const int DRADAVIO_RE_CANNOT_FIND_ROOMCONTENT = (DRADAVIO_ROOM_ERROR) + 13;
		public const int DRADAVIO_RE_CONTENT_INTERNAL_ERROR = (DRADAVIO_ROOM_ERROR) + 14;
		public const int DRADAVIO_RE_ALREADY_DESTROYED = (DRADAVIO_ROOM_ERROR) + 15;
		public const int DRADAVIO_RE_SERVICE_FAILURE = (DRADAVIO_ROOM_ERROR) + 16;
		/// <summary>
		/// This is 0x112011 (+17); the lobby's SERVICE_TIMEOUT is 0x11100D (+13).
		/// </summary>
		public const int DRADAVIO_RE_SERVICE_TIMEOUT = (DRADAVIO_ROOM_ERROR) + 17;
		public const int DRADAVIO_RE_INVALID_VIRTUALSESSION = (DRADAVIO_ROOM_ERROR) + 18;
		public const int DRADAVIO_RE_CANNOT_FIND_VIRTUALSESSION = (DRADAVIO_ROOM_ERROR) + 19;
		public const int DRADAVIO_RE_INVALID_ROOMIID = (DRADAVIO_ROOM_ERROR) + 20;
		/// <summary>
		/// +21 gives 0x112015; the lobby's JOINED_BY_OTHERUSER, at +25, is 0x111019.
		/// </summary>
		public const int DRADAVIO_RE_JOINED_BY_OTHERUSER = (DRADAVIO_ROOM_ERROR) + 21;
		public const int DRADAVIO_RE_REJECTED_RESTORE_SESSION = (DRADAVIO_ROOM_ERROR) + 22;
		/// <summary>
		/// This is +23 = 0x112017, a separate value from ALREADY_DESTROYED at +15 (0x11200F).
		/// </summary>
		public const int DRADAVIO_RE_ROOM_DESTROYED = (DRADAVIO_ROOM_ERROR) + 23;

	// CLIENT
		public const int DRADAVIO_CE_INVALID_PARAM = (DRADAVIO_CLIENT_ERROR) + 1;
		/// <summary>
		/// Client codes are the client base plus n. REQUEST_TIMEOUT, for example, is 0x113000 + 2 =
		/// 0x113002 (1126402).
		/// </summary>
		public const int DRADAVIO_CE_REQUEST_TIMEOUT = (DRADAVIO_CLIENT_ERROR) + 2;
		public const int DRADAVIO_CE_INVALID_EVENTMSG = (DRADAVIO_CLIENT_ERROR) + 3;
		public const int DRADAVIO_CE_RPC_CALL_FAIL = (DRADAVIO_CLIENT_ERROR) + 4;
		/// <summary>
		/// +257 is 0x101, so LLS_CONNECT_FAIL is 0x113101.
		/// </summary>
		public const int DRADAVIO_CE_LLS_CONNECT_FAIL = (DRADAVIO_CLIENT_ERROR) + 257;
		public const int DRADAVIO_CE_LLS_SEND_FAIL = (DRADAVIO_CLIENT_ERROR) + 258;
		public const int DRADAVIO_CE_LLS_OVERLAPPED_REQUEST = (DRADAVIO_CLIENT_ERROR) + 260;
		/// <summary>
		/// +513 is 0x201, so LOBBY_CONNECT_FAIL is 0x113201.
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_CONNECT_FAIL = (DRADAVIO_CLIENT_ERROR) + 513;
		public const int DRADAVIO_CE_LOBBY_NOT_CONNECTED = (DRADAVIO_CLIENT_ERROR) + 514;
		public const int DRADAVIO_CE_LOBBY_ASSERT = (DRADAVIO_CLIENT_ERROR) + 515;
		public const int DRADAVIO_CE_LOBBY_ROOMINFOLIST_NOT_FOUND = (DRADAVIO_CLIENT_ERROR) + 516;
		public const int DRADAVIO_CE_LOBBY_ROOMINFO_NOT_FOUND = (DRADAVIO_CLIENT_ERROR) + 517;
		public const int DRADAVIO_CE_LOBBY_LOBBYUSERLIST_NOT_FOUND = (DRADAVIO_CLIENT_ERROR) + 518;
		public const int DRADAVIO_CE_LOBBY_LOBBYUSER_NOT_FOUND = (DRADAVIO_CLIENT_ERROR) + 519;
		public const int DRADAVIO_CE_LOBBY_INVALID_INDEX = (DRADAVIO_CLIENT_ERROR) + 520;
		public const int DRADAVIO_CE_LOBBY_INVALID_SESSIONTYPE = (DRADAVIO_CLIENT_ERROR) + 521;
		/// <summary>
		/// +528 is 0x210, giving 0x113210. That is the largest plain client offset, still below the
		/// interrupted range that starts at 0x113F00.
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_INVALID_ROOMSERVERTICKET = (DRADAVIO_CLIENT_ERROR) + 528;
		/// <summary>
		/// Room client codes are numerically below the lobby ones. +49 is 0x031, so
		/// ROOM_CONNECT_FAIL is 0x113031 while LOBBY_CONNECT_FAIL is 0x113201; ordering by value
		/// does not follow declaration order.
		/// </summary>
		public const int DRADAVIO_CE_ROOM_CONNECT_FAIL = (DRADAVIO_CLIENT_ERROR) + 49;
		public const int DRADAVIO_CE_ROOM_NOT_CONNECTED = (DRADAVIO_CLIENT_ERROR) + 50;
		public const int DRADAVIO_CE_ROOM_ASSERT = (DRADAVIO_CLIENT_ERROR) + 51;

		// RPC Call INTERRUPTED
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED = (0x0011 << 16) + (0x3F << 8);
		/// <summary>
		/// Interrupted reasons are the base 0x113F00, the prefix plus 0x3F &lt;&lt; 8, plus 1 to
		/// 12; DISCONNECTED, for example, is 0x113F06. The base's nibble is 3, so these fall inside
		/// the client category next to the codes above.
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_UNKNOWN = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 1;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 2;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_KEEPALIVEREQUESTTIMEOUT = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 3;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_LEAVE = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 4;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_KICKED = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 5;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_DISCONNECTED = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 6;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_SHUTDOWN = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 7;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_USERCALLDISCONNECT = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 8;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_XPNHANDSHAKINGFAILED = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 9;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_SENDFAILED = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 10;
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_READSTREAMCLOSED = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 11;
		/// <summary>
		/// SOCKETDISPOSED is 0x113F0C, the highest here. The range 0x113F01-0x113F0C overlaps no
		/// other client code, whose largest is 0x113210.
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_SOCKETDISPOSED = (DRADAVIO_CE_RPC_CALL_INTERRUPTED) + 12;

	#region ErrorCode for XRPC
		/// <summary>
		/// XRPC codes reuse the same layout with prefix 0x0010, giving 0x100000. A code's upper 16
		/// bits tell XRPC (0x10), DRADAVIO (0x11) and XPN (0x0F) apart.
		/// </summary>
		public const int XRPC_ERROR = (0x0010 << 16);

		/// <summary>
		/// This shares 0x100000 with XRPC_ERROR, so, as with DRADAVIO, the common category has
		/// nibble 0 and its codes begin at +1.
		/// </summary>
		public const int XRPC_COMMON_ERROR = (0x0010 << 16);
		/// <summary>
		/// The call category is 0x101000. XRPC_TIMEOUT below uses offset 0, so unlike the DRADAVIO
		/// categories this base value is itself a named code.
		/// </summary>
		public const int XRPC_CALL_ERROR = (0x0010 << 16) + (1 << 12);
		/// <summary>
		/// The core category is 0x102000, which XRPC_ASSEMBLE_HEADER_FAILED equals exactly.
		/// </summary>
		public const int XRPC_CORE_ERROR = (0x0010 << 16) + (2 << 12);
		/// <summary>
		/// The encoding-rules category is 0x103000, equal to XRPC_SERIALIZE_FAILED. Its nibble 3
		/// matches DRADAVIO's client nibble, and 0x103000 differs from 0x113000 only in the prefix,
		/// so both prefix and nibble are needed to identify a code.
		/// </summary>
		public const int XRPC_ENCODINGRULES_ERROR = (0x0010 << 16) + (3 << 12);

		/// <summary>
		/// XRPC reuses 0 and -1, the same values as DRADAVIO_SUCCESS and DRADAVIO_FAILED, so a 0 or
		/// -1 result carries no hint of which layer produced it.
		/// </summary>
		public const int XRPC_SUCCESS = 0;
		public const int XRPC_FAILED = -1;

	// COMMON
		public const int XRPC_INVALID_PARAMETER = (XRPC_COMMON_ERROR) + 1;
		public const int XRPC_NOT_ENOUGH_MEMORY = (XRPC_COMMON_ERROR) + 2;
		public const int XRPC_INVALID_EVENT_CALLBACK = (XRPC_COMMON_ERROR) + 3;
		public const int XRPC_INVALID_HANDLE = (XRPC_COMMON_ERROR) + 4;
		public const int XRPC_CALL_NOT_IMPLEMENTED = (XRPC_COMMON_ERROR) + 5;
		public const int XRPC_BUFFER_OVERFLOW = (XRPC_COMMON_ERROR) + 6;
		public const int XRPC_CREATE_FAILED = (XRPC_COMMON_ERROR) + 7;
		/// <summary>
		/// NOT_PROPER_OP is 0x10000C and NOT_INITED is 0x10000D; both come after CREATE_FAILED at
		/// 0x100007.
		/// </summary>
		public const int XRPC_NOT_PROPER_OP = (XRPC_COMMON_ERROR) + 12;
		public const int XRPC_NOT_INITED = (XRPC_COMMON_ERROR) + 13;

	// CALL
		public const int XRPC_TIMEOUT = (XRPC_CALL_ERROR) + (0x00);
		/// <summary>
		/// Call codes are 0x101000 plus n, so CALL_FAILED is 0x101001 and XPN_LINK_CLOSED is
		/// 0x101009.
		/// </summary>
		public const int XRPC_CALL_FAILED = (XRPC_CALL_ERROR) + 1;
		public const int XRPC_CHECKSUM_ERROR = (XRPC_CALL_ERROR) + 2;
		public const int XRPC_HOST_ONLY_ERROR = (XRPC_CALL_ERROR) + 3;
		public const int XRPC_PROXY_SEND_FAILED = (XRPC_CALL_ERROR) + 4;
		public const int XRPC_INVALID_RPCINFO = (XRPC_CALL_ERROR) + 5;
		public const int XRPC_DESERIALIZE_FAILED = (XRPC_CALL_ERROR) + 6;
		public const int XRPC_ALREADY_REGISTERED = (XRPC_CALL_ERROR) + 7;
		public const int XRPC_INVALID_HANDLER_ID = (XRPC_CALL_ERROR) + 8;
		public const int XRPC_XPN_LINK_CLOSED = (XRPC_CALL_ERROR) + 9;

	// CORE
		public const int XRPC_ASSEMBLE_HEADER_FAILED = (XRPC_CORE_ERROR) + 0;
		/// <summary>
		/// Core codes start at offset 0: DISASSEMBLE_HEADER_FAILED is 0x102001 and
		/// WAITPOOL_ALLOC_FAILED is 0x102002.
		/// </summary>
		public const int XRPC_DISASSEMBLE_HEADER_FAILED = (XRPC_CORE_ERROR) + 1;
		public const int XRPC_WAITPOOL_ALLOC_FAILED = (XRPC_CORE_ERROR) + 2;

	// ENCODINGRULES
		public const int XRPC_SERIALIZE_FAILED = (XRPC_ENCODINGRULES_ERROR) + 0;
	#endregion

	#region ErrorCode for XPN

		/// <summary>
		/// XPN uses prefix 0x000F, giving 0xF0000 (983040). Its category order differs from the
		/// other two projects: session is nibble 1, transport 2 and common 3, whereas DRADAVIO and
		/// XRPC put common at 0.
		/// </summary>
		public const int XPN_PROJECT_ID = (0x000f << 16);
		public const int XPN_SESSION_ERROR_PREFIX	= (0x000f << 16) + (1 << 12);
		public const int XPN_TRANSPORT_ERROR_PREFIX	= (0x000f << 16) + (2 << 12);
		/// <summary>
		/// Common errors start at 0xF3000 (995328). XPNCE codes are therefore numerically higher
		/// than XPNSE (0xF1000) and XPNTE (0xF2000) codes, even though they are declared first.
		/// </summary>
		public const int XPN_COMMON_ERROR_PREFIX	= (0x000f << 16) + (3 << 12);

		// XPN Common Error
		public const int XPNCE_MEMORY_FAILED			= XPN_COMMON_ERROR_PREFIX + 0x0001;
		/// <summary>
		/// The XPN offsets are written in hex, so they read straight off the result;
		/// XPNCE_TOO_SMALL_BUFFER, 0x000a, is 0xF300A.
		/// </summary>
		public const int XPNCE_ALREADY_INITED			= XPN_COMMON_ERROR_PREFIX + 0x0002;
		public const int XPNCE_NOT_SUPPORTED_FUNCTION		= XPN_COMMON_ERROR_PREFIX + 0x0003;
		public const int XPNCE_INVALID_PARAMETER			= XPN_COMMON_ERROR_PREFIX + 0x0004;
		public const int XPNCE_LOGGER_NOT_INITED			= XPN_COMMON_ERROR_PREFIX + 0x0005;
		public const int XPNCE_MODULE_INIT_FAILED		= XPN_COMMON_ERROR_PREFIX + 0x0006;
		public const int XPNCE_MODULE_UNINIT_FAILED		= XPN_COMMON_ERROR_PREFIX + 0x0007;
		public const int XPNCE_UDPLISTENER_ERROR			= XPN_COMMON_ERROR_PREFIX + 0x0008;
		public const int XPNCE_TIMER_ERROR				= XPN_COMMON_ERROR_PREFIX + 0x0009;
		public const int XPNCE_TOO_SMALL_BUFFER			= XPN_COMMON_ERROR_PREFIX + 0x000a;
		/// <summary>
		/// XPNCE_TIMEOUT is 0xF300B, a separate value from XPNTE_CONNECT_TIMEOUT (0xF200D) and
		/// XPNSE_HANDSHAKING_TIMEOUT (0xF1019), so each timeout must be matched individually.
		/// </summary>
		public const int XPNCE_TIMEOUT					= XPN_COMMON_ERROR_PREFIX + 0x000b;
		public const int XPNCE_NO_MORE_ITEM				= XPN_COMMON_ERROR_PREFIX + 0x000c;
		public const int XPNCE_NOT_EXIST_PLUGIN			= XPN_COMMON_ERROR_PREFIX + 0x000d;

		// XPN Session Error
		public const int XPNSE_NOT_EXIST_GROUP			= XPN_SESSION_ERROR_PREFIX + 0x0001;
		/// <summary>
		/// Session codes run upward from 0xF1001; XPNSE_IS_NOT_HOST, for example, is 0xF1009.
		/// </summary>
		public const int XPNSE_NOT_SESSION_JOINED		= XPN_SESSION_ERROR_PREFIX + 0x0002;
		public const int XPNSE_TOO_MANY_GROUP			= XPN_SESSION_ERROR_PREFIX + 0x0003;
		public const int XPNSE_ALREADY_JOINED_PLAYER		= XPN_SESSION_ERROR_PREFIX + 0x0004;
		public const int XPNSE_SEND_ROUTING				= XPN_SESSION_ERROR_PREFIX + 0x0005;
		public const int XPNSE_PROTOCOL_FAILED			= XPN_SESSION_ERROR_PREFIX + 0x0006;
		public const int XPNSE_NOT_EXIST_PLAYER			= XPN_SESSION_ERROR_PREFIX + 0x0007;
		public const int XPNSE_LINK_ERROR				= XPN_SESSION_ERROR_PREFIX + 0x0008;
		public const int XPNSE_IS_NOT_HOST				= XPN_SESSION_ERROR_PREFIX + 0x0009;
		public const int XPNSE_IS_NOT_PEER				= XPN_SESSION_ERROR_PREFIX + 0x000A;
		public const int XPNSE_PLAYER_LEAVE				= XPN_SESSION_ERROR_PREFIX + 0x000B;
		public const int XPNSE_SESSION_JOIN_REJECTED		= XPN_SESSION_ERROR_PREFIX + 0x000C;
		public const int XPNSE_LOOP_BACK_IGNORED			= XPN_SESSION_ERROR_PREFIX + 0x000D;
		/// <summary>
		/// This is 0xF100E; the transport constant of the same name,
		/// XPNTE_NOT_COMPLETED_HANDSHAKING, is 0xF2007.
		/// </summary>
		public const int XPNSE_NOT_COMPLETED_HANDSHAKING	= XPN_SESSION_ERROR_PREFIX + 0x000E;
		public const int XPNSE_NOT_GROUP_XPNID			= XPN_SESSION_ERROR_PREFIX + 0x000F;
		public const int XPNSE_NOT_PLAYER_XPNID			= XPN_SESSION_ERROR_PREFIX + 0x0010;
		public const int XPNSE_INVALID_HOST_MIGRATION		= XPN_SESSION_ERROR_PREFIX + 0x0011;
		/// <summary>
		/// HANDSHAKING_FAILED is 0xF1012 here and 0xF2008 under the transport prefix.
		/// </summary>
		public const int XPNSE_HANDSHAKING_FAILED		= XPN_SESSION_ERROR_PREFIX + 0x0012;
		public const int XPNSE_TOO_MANY_PLAYER			= XPN_SESSION_ERROR_PREFIX + 0x0013;
		public const int XPNSE_FAILED_ADD_MESH_PEER		= XPN_SESSION_ERROR_PREFIX + 0x0013;
		public const int XPNSE_FAILED_DEL_MESH_PEER		= XPN_SESSION_ERROR_PREFIX + 0x0014;
		public const int XPNSE_ALREADY_HOST				= XPN_SESSION_ERROR_PREFIX + 0x0015;
		public const int XPNSE_CORRUPTED_GROUP_INFO		= XPN_SESSION_ERROR_PREFIX + 0x0016;
		public const int XPNSE_GRACEFUL_SESSION_CLOSE	= XPN_SESSION_ERROR_PREFIX + 0x0017;
		public const int XPNSE_PLAYER_KICKED_BY_HOST	= XPN_SESSION_ERROR_PREFIX + 0x0018;
		public const int XPNSE_HANDSHAKING_TIMEOUT		= XPN_SESSION_ERROR_PREFIX + 0x0019;

		// XPN Transport Error
		public const int XPNTE_TRANSPORT_NOT_INITED		= XPN_TRANSPORT_ERROR_PREFIX + 0x0001;
		/// <summary>
		/// Transport codes are 0xF2000 plus n; BIND_FAILED, for example, is 0xF2002.
		/// </summary>
		public const int XPNTE_BIND_FAILED				= XPN_TRANSPORT_ERROR_PREFIX + 0x0002;
		public const int XPNTE_DICONNECTED_FORCELY		= XPN_TRANSPORT_ERROR_PREFIX + 0x0003;
		public const int XPNTE_SEQUENCE_ERROR			= XPN_TRANSPORT_ERROR_PREFIX + 0x0004;
		public const int XPNTE_SECURITY_ERROR			= XPN_TRANSPORT_ERROR_PREFIX + 0x0005;
		public const int XPNTE_TOO_LARGE_PACKET			= XPN_TRANSPORT_ERROR_PREFIX + 0x0006;
		public const int XPNTE_NOT_COMPLETED_HANDSHAKING = XPN_TRANSPORT_ERROR_PREFIX + 0x0007;
		public const int XPNTE_HANDSHAKING_FAILED		= XPN_TRANSPORT_ERROR_PREFIX + 0x0008;
		public const int XPNTE_NOT_CONNECTED			= XPN_TRANSPORT_ERROR_PREFIX + 0x0009;
		public const int XPNTE_KEY_ALREADY_SHARED		= XPN_TRANSPORT_ERROR_PREFIX + 0x000A;
		public const int XPNTE_SECURITY_NOT_SUPPORTED	= XPN_TRANSPORT_ERROR_PREFIX + 0x000B;
		public const int XPNTE_HANDSHAKING_TIMEOUT		= XPN_TRANSPORT_ERROR_PREFIX + 0x000C;
		public const int XPNTE_CONNECT_TIMEOUT			= XPN_TRANSPORT_ERROR_PREFIX + 0x000D;
		public const int XPNTE_SEND_FAILED				= XPN_TRANSPORT_ERROR_PREFIX + 0x000E;
		public const int XPNTE_CONNECT_FAILED			= XPN_TRANSPORT_ERROR_PREFIX + 0x000F;
		public const int XPNTE_DISCONNECT_FAILED		= XPN_TRANSPORT_ERROR_PREFIX + 0x0010;
		public const int XPNTE_ACCEPT_FAILED			= XPN_TRANSPORT_ERROR_PREFIX + 0x0011;
		public const int XPNTE_PROTOCOL_FAILED			= XPN_TRANSPORT_ERROR_PREFIX + 0x0012;
		public const int XPNTE_NOT_COMPLETED_NAT_CHECK	= XPN_TRANSPORT_ERROR_PREFIX + 0x0013;
		public const int XPNTE_SEND_BUFFER_FULL			= XPN_TRANSPORT_ERROR_PREFIX + 0x0014;
		public const int XPNTE_PROTOCOL_TIMEOUT			= XPN_TRANSPORT_ERROR_PREFIX + 0x0015;
		/// <summary>
		/// This is 0xF2016, the last transport code. Every transport code stays below the common
		/// prefix 0xF3000.
		/// </summary>
		public const int XPNTE_PROTOCOL_HEARTBEAT_FAILED	= XPN_TRANSPORT_ERROR_PREFIX + 0x0016;
	#endregion
	}
	#endregion
	#region Constant Variables
	// DRADAVIO 서비스에 대한 공유되는 데이터의 정의
	public enum ROOMSTATE
	{
		/// <summary>
		/// RS_CLOSE is 0, so a default-initialised ROOMSTATE field reads as closed.
		/// </summary>
		RS_CLOSE	= 0,
		RS_OPEN		= 1,
	}
	/// <summary>
	/// GS_STANDBY is 0, so default(GAMESTATE) is standby. IRoomInfo.GetGameState and
	/// IRoom.GetGameState both return this type.
	/// </summary>
	public enum GAMESTATE
	{
		GS_STANDBY	= 0,
		GS_RUNNING	= 1,
	}

	// 로비, 로비유저, 대기실
	////////////////////////////////////////////////////////////////////////////////////
	public enum RoomInfoComparison
	{
		/// <summary>
		/// 0 is the enum's default value, so a comparison left uninitialised is RIC_DONOTUSE rather
		/// than any operator.
		/// </summary>
		RIC_DONOTUSE				= 0,
		RIC_GREATER					= 1,	// >
		RIC_GREATER_AND_EQUAL		= 2,	// >=
		RIC_EQUAL					= 3,	// ==
		RIC_LESS_AND_EQUAL			= 4,	// <=
		RIC_LESS					= 5,	// <
		RIC_NOT_EQUAL				= 6,	// !=
	};

	/// <summary>
	/// Passed as the first argument of IRoomInfoFilterList.AddFilter, together with a
	/// RoomInfoComparison and a long value. RIF_OPEN is 0 and therefore the default.
	/// </summary>
	public enum RoomInfoFilter
	{
		RIF_OPEN			=  0,
		RIF_CLOSE			=  1,
		RIF_STANDBY			=  2,
		RIF_RUNNING			=  3,
		RIF_HASPASSWORD		=  4,
		RIF_NON_HASPASSWORD	=  5,
		RIF_AVAILABLETOJOIN	=  6,
		/// <summary>
		/// At 10000 this sits far outside the 0-6 run, so members added after RIF_AVAILABLETOJOIN
		/// would not reach its value.
		/// </summary>
		RIF_COMPOSITE		= 10000,
	};

	/// <summary>
	/// Taken as the sortFlag of ILobby.Req_RealtimeRoomInfoList and Req_GetRoomInfoList. Ascending
	/// and descending pairs use adjacent values, 0/1 and 2/3.
	/// </summary>
	public enum RoomInfoSort
	{
		RIS_ROOMNO_ASCEND		=  0,
		RIS_ROOMNO_DESCEND		=  1,
		RIS_CREATETIME_ASCEND	=  2,
		RIS_CREATETIME_DESCEND	=  3,
		RIS_MATCH_QUALITY		=  4,
		RIS_COMPOSITE			= 10000,
	};

	/// <summary>
	/// Uses the same numbering as RoomInfoComparison, 0 through 6, so a given integer means the
	/// same operator in either enum. The two C# types are still distinct, and converting between
	/// them needs a cast.
	/// </summary>
	public enum LobbyUserComparison
	{
		LUC_DONOTUSE				= 0,
		LUC_GREATER					= 1,	// >
		LUC_GREATER_AND_EQUAL		= 2,	// >=
		LUC_EQUAL					= 3,	// ==
		LUC_LESS_AND_EQUAL			= 4,	// <=
		LUC_LESS					= 5,	// <
		LUC_NOT_EQUAL				= 6,	// !=
	};

	/// <summary>
	/// Used with ILobbyUserFilterList.AddFilter. For example, AddFilter(LobbyUserFilter.LUF_AGE,
	/// LobbyUserComparison.LUC_GREATER_AND_EQUAL, 20) passes filter 0, comparison 2 and value 20.
	/// </summary>
	public enum LobbyUserFilter
	{
		LUF_AGE				=  0,
		LUF_MALE			=  1,
		LUF_FEMALE			=  2,
		LUF_NORMALSESSION	=  3,
		LUF_VIRTUALSESSION	=  4,
		LUF_COMPOSITE		= 10000,
	}

	/// <summary>
	/// The sortFlag for Req_RealtimeLobbyUserList and Req_GetLobbyUserList; LUS_JOINTIME_ASCEND is
	/// 0 and therefore the default.
	/// </summary>
	public enum LobbyUserSort
	{
		LUS_JOINTIME_ASCEND		= 0,
		LUS_JOINTIME_DESCEND	= 1,
		LUS_COMPOSITE			= 10000
	};
	#endregion

	#region Interfaces
	// 내부 실제 클라이언트 객체에 대한 사용자 인터페이스
	public interface IObvoLin
	{
		/// <summary>
		/// PollEventMsg returns an EventMsg and DispatchMsg takes one and returns an int, so a
		/// caller can fetch a message and hand that object back for dispatch.
		/// </summary>
		EventMsg 			PollEventMsg();
		int					DispatchMsg(EventMsg eventMsg);

		/// <summary>
		/// This is the one member of IObvoLin that leads into the lobby interfaces; ILobby objects
		/// reach the caller through the returned manager's callback.
		/// </summary>
		ILobbyManager		GetLobbyManager();

		void				SetDebugOutputCallback(DebugOutput debugOutput, DebugOutput debugOutputLine);

		void				Init();
		void				Init(bool secure);
		void				Release();

		void 				DisableLock();
	}
	// 로비매니저, 로비, 대기실, 로비유저에 대한 사용자 인터페이스

	public interface ILobbyManager
	{
		// 현재 조인된 로비 리스트를 가져오는 함수, 현재 클라이언트에 접속된 로비에 대한 목록을 가져옴
		ILobbyList GetMyLobbyList();

		// 로비 리스트를 가져오는 함수
		int 		Req_GetLobbyInfoList_Timeout(
        						string ip
        						, uint port
        						, uint lobbyType
        						, long gameNo
        						, int cdsConnectTimeout
        						, object	context
    						);

		/// <summary>
		/// Takes an ILobbyInfo of the kind found in the list from Ans_GetLobbyInfoList, a ticket
		/// array and a payload array, each with its own int size.
		/// ILobbyManagerCallback.Ans_JoinLobby has the matching shape: an error code, an ILobby,
		/// the payload and the context.
		/// </summary>
		int 		Req_JoinLobbyTicket_Timeout(
        						ulong usn,
        						byte[] ticket,
        						int ticketSize,
                                ILobbyInfo lobbyInfo, 
                                int joinLobbyTimeout, 
                                byte[] payload, 
                                int payloadSize,
        						object context
    						);

        /// <summary>
        /// Takes the same parameters as Req_JoinLobbyTicket_Timeout. Its counterpart,
        /// Ans_RestoreLobby, also carries an IRestoreRoomTicketList, whose IRestoreRoomTicket
        /// entries are the input type of ILobby.Req_RestoreRoom_Timeout.
        /// </summary>
        int Req_RestoreLobbyTicket_Timeout(
                                ulong usn,
    							byte[] ticket,
    							int ticketSize,
                                ILobbyInfo lobbyInfo,
                                int joinLobbyTimeout,
    							byte[] payload,
    							int payloadSize,
                                object context
                            );

		// 이벤트 핸들러를 변경하고 싶을 때, 이 함수를 이용
		void				SetCallback(ILobbyManagerCallback callback);
	}

	/// <summary>
	/// Answers to ILobbyManager requests, registered through ILobbyManager.SetCallback. Every
	/// method here receives the issuing ILobbyManager and an int errorCode as its first two
	/// parameters.
	/// </summary>
	public interface ILobbyManagerCallback
	{
		void Ans_GetLobbyInfoList(
						        ILobbyManager lobbyManager, 
						        int errorCode, 
						        ILobbyInfoList lobbyInfoList,
						        object context
							);

		/// <summary>
		/// Has the same parameter list as Ans_JoinLobby, so one handler body can serve both.
		/// </summary>
		void 						Ans_JoinLobbyAnonymous(
						        	ILobbyManager lobbyManager, 
						        	int errorCode, 
						        	ILobby lobby,
        							byte[] payload,
    								int payloadSize,
						        	object context
        						);
		void 						Ans_JoinLobby(
						        	ILobbyManager lobbyManager, 
						        	int errorCode, 
						        	ILobby lobby,
        							byte[] payload,
    								int payloadSize,
						        	object context
        						);

        void                        Ans_RestoreLobby(
						        	ILobbyManager lobbyManager, 
						        	int errorCode, 
						        	ILobby lobby,
                                    IRestoreRoomTicketList restoreRoomTicketList, 
        							byte[] payload,
    								int payloadSize,
						        	object context
        						);
	}

	/// <summary>
	/// Room and user lists come in two kinds. Req_GetRoomInfoList and Req_GetLobbyUserList take no
	/// list id. Their realtime counterparts take a caller-supplied uint listId, the same value type
	/// used by GetRealtimeRoomInfoList, the Req_Release calls and the listId parameter of
	/// ILobbyCallback's add, update and remove callbacks. Filter lists for these requests come from
	/// CreateIRoomInfoFilterList and CreateILobbyUserFilterList. Req_RestoreRoom_Timeout takes the
	/// IRestoreRoomTicket that IRoomCallback.OnDisconnected provides.
	/// </summary>
	public interface ILobby
	{
		// 이 로비 객체에 대한 로비 아이디
		uint		GetLobbyId();
		
		// 이 로비 객체에 대한 로비 이름
		string 		GetLobbyName();
		
		// 실시간으로 변하는 방 리스트를 가져옴
		IRoomInfoList	GetRealtimeRoomInfoList(uint listId);
		
		// 현재 호스팅하거나 조인된 방들을 가져옴
		IRoomList	GetMyRoomList();
		
		// 이 클라이언트 자신에 대한 로비유저 인터페이스를 반환함.
		ILobbyUser	GetMyLobbyUser();
		

		// 사용자가 원하는 필터링 조건으로 방리스트를 가져오기 위한 편의함수로 탬플릿 인스턴스 생성
		IRoomInfoFilterList	CreateIRoomInfoFilterList();

		// 사용자가 원하는 필터링 조건으로 로비유저 리스트을 가져오기 위한 편의함수로 탬플릿 인스턴스 생성
		ILobbyUserFilterList CreateILobbyUserFilterList();

		// 로비에게 메시지를 브로드캐스팅하는 함수
		int Req_SendToLobby(byte[] payload, int payloadSize);

		// 특정 유저에게 Direct 메시지를 보내기 위한 함수
		int Req_SendToLobbyUser(ulong userNo, byte[] payload, int payloadSize);

		// 이전에 받았던 방리스트를 리소스 해제하기 위한 함수
		int Req_ReleaseRoomInfoList(uint listId);

		// 이전에 받았던 로비유저 리스트를 리소스 해제하기 위한 함수
		int Req_ReleaseLobbyUserList(uint listId);

		// 다른 로비에게 메시지를 보내기 위한 함수
		int Req_InviteToOtherLobbyUser(uint roomNo, ulong userNo, uint lobbyId, byte[] payload, int payloadSize);

		// 이 로비에서 나감에 따른 함수
		int Req_LeaveLobby(byte[] payload, int payloadSize, 
		    object		context
		);

		// 실시간으로 방리스트의 변화를 받길 원하는 함수
		int Req_RealtimeRoomInfoList(uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag,
		    IRoomInfoFilterList roomInfoFilterList,
		    object		context
		);

		// 일시적인 방리스트를 얻고 싶을 때, 이 함수를 사용
		int Req_GetRoomInfoList(uint fromIndex, uint count, RoomInfoSort sortFlag,
		    IRoomInfoFilterList roomInfoFilterList,
		    object		context
		);

		// 실시간으로 로비유저리스트의 변화를 받길 원하는 함수
		int Req_RealtimeLobbyUserList(uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag,
		    ILobbyUserFilterList lobbyUserFilterList,
		    object		context
		);

		// 일시적인 로비유저리스트을 얻고 싶을 때, 이 함수를 사용
		int Req_GetLobbyUserList(uint fromIndex, uint count, LobbyUserSort sortFlag,
		    ILobbyUserFilterList lobbyUserFilterList,
		    object		context
		);

		// 서버에게 방생성에 대한 요청, 방 생성이후 SetRoomProperty를 통해서 방 정보를 갱신해야 함.
		int Req_GetTicketToCreateRoom(byte[] payload, int payloadSize, 
		    object		context
		);

		// 서버에게 방참여에 대한 요청
		int Req_GetTicketToJoinRoom(uint roomNo, byte[] payload, int payloadSize, 
		    object		context
		);
	        	
        // 서버에게 방참여에 대한 빠른 요청
        int Req_GetTicketToJoinRoomAuto(IRoomInfoFilterList roomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize, 
            object		context
        );


        // 서버에게 timeout 옵션을 주면서 방생성에 대한 요청, 방 생성이후 SetRoomProperty를 통해서 방 정보를 갱신해야 함.
        int Req_CreateRoom_Timeout(
        				ICreateRoomTicket createRoomTicket,
				        string roomTitle,
        				uint maxUsers,
				        string roomPassword,
				        int createRoomTimeout,
        				byte[] payload,
        				int payloadSize,
        				object		context
				);

		// 서버에게 timeout 옵션을 주면서 방참여에 대한 요청
		int	Req_JoinRoom_Timeout(
		        IJoinRoomTicket joinRoomTicket,
		        string roomPassword,
		        int joinRoomTimeout,
		        byte[] payload,
		        int payloadSize,
		        object		context
        );

        // 네트워크 상황에 따른 방복원 재접속 요청.
        int Req_RestoreRoom_Timeout(
								IRestoreRoomTicket restoreRoomTicket,
                                int joinRoomTimeout,
								byte[] payload,
								int payloadSize,
								object		context
						);

		// 이벤트 핸들러를 변경하고 싶을 때, 이 함수를 이용
		void SetCallback(ILobbyCallback callback);

		// Room Keep Aliveinterval. Only CDS can change this value.
		void SetAliveInterval(int msec);
	}
	
	/// <summary>
	/// Every member takes the ILobby first. All Ans_ members then take an int errorCode and end
	/// with an object context, and all of them except Ans_GetTotalRoomInfoCount also pass payload
	/// bytes with a size.
	/// </summary>
	public interface ILobbyCallback
	{
		//	---------------------------------------------
		//	로비 메시지 
		void OnReceiveFromLobby(ILobby lobby, byte[] payload, int payloadSize);
		void OnReceiveFromUser(ILobby lobby, ILobbyUser sender, byte[] payload, int payloadSize);
		void OnInvite(ILobby lobby, ILobbyUser invitor, 
				IRoomInfo roomInfo, string roomPassword, 
				byte[] payload, int payloadSize);
		/// <summary>
		/// Beyond OnInvite's arguments, this adds lobbyId, lobbyType, gameNo and channelGroupId.
		/// lobbyType is a uint and gameNo a long, the same types that
		/// ILobbyManager.Req_GetLobbyInfoList_Timeout takes.
		/// </summary>
		void OnInviteFromOtherLobby(ILobby lobby, ILobbyUser invitor, uint lobbyId, uint lobbyType, long gameNo, long channelGroupId, 
				IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize);
		
		// 로비에서 완전히 나갔을 때, 사용할 
		void Ans_LeaveLobby(
				ILobby lobby, int errorCode,
				byte[] payload, int payloadSize,
				object		context
				);

		//	---------------------------------------------
		//	로비 질의 콜백
		void Ans_GetTotalRoomInfoCount(
				ILobby lobby, int errorCode, 
				int roomCount,
				object		context
				);

		/// <summary>
		/// Answers Req_RealtimeRoomInfoList. The OnAddRoomInfo, OnUpdateRoomInfo and
		/// OnRemoveRoomInfo callbacks below carry a uint listId, the same type that identifies the
		/// list in that request.
		/// </summary>
		void Ans_RealtimeRoomInfoList(
				ILobby lobby, int errorCode,
                IRoomInfoList roomInfoList,
				byte[] payload, int payloadSize,
				object		context
        );

		void Ans_GetRoomInfoList(
				ILobby lobby, int errorCode,
                IRoomInfoList roomInfoList,
				byte[] payload, int payloadSize,
				object		context
        );

		/// <summary>
		/// The count callbacks differ in type: the lobby user count is a uint, while
		/// Ans_GetTotalRoomInfoCount gives the room count as an int.
		/// </summary>
		void Ans_GetTotalLobbyUserCount(
				ILobby lobby, int errorCode,
				uint userCount,
				byte[] payload, int payloadSize,
				object		context
				);

		void Ans_GetLobbyUserList(
				ILobby lobby, int errorCode,
				ILobbyUserList lobbyUserList,
				byte[] payload, int payloadSize,
				object		context
				);

		void Ans_GetRealtimeLobbyUserList(
				ILobby lobby, int errorCode,
				ILobbyUserList lobbyUserList,
				byte[] payload, int payloadSize,
				object		context
				);

		//	---------------------------------------------
		//	방관련 콜백
		void Ans_GetTicketToCreateRoom(
				ILobby lobby, int errorCode,
				ICreateRoomTicket createRoomTicket,
				byte[] payload, int payloadSize,
				object		context
				);

		/// <summary>
		/// Delivers an IJoinRoomTicket, the input of Req_JoinRoom_Timeout.
		/// Ans_GetTicketToJoinRoomAuto delivers the same type plus the matchMaking flag, which is
		/// also a parameter of Req_GetTicketToJoinRoomAuto.
		/// </summary>
		void Ans_GetTicketToJoinRoom(
				ILobby lobby, int errorCode,
				IJoinRoomTicket joinRoomTicket,
				byte[] payload, int payloadSize,
				object		context
				);
		void Ans_GetTicketToJoinRoomAuto(
				ILobby lobby, int errorCode,
				IJoinRoomTicket joinRoomTicket, 
				bool			matchMaking,
				byte[] payload, int payloadSize,
				object		context
        		);
			        	        	
		void Ans_CreateRoom(
				ILobby lobby, int errorCode,
				IJoinRoomTicket joinRoomTicket,
				byte[] payload, int payloadSize,
				object		context
        		);

		/// <summary>
		/// Ans_JoinRoom and Ans_RestoreRoom share one signature, handing over the IRoom together
		/// with an IRoomUserList.
		/// </summary>
		void Ans_JoinRoom(
				ILobby lobby, int errorCode,
				IRoom room, IRoomUserList userlist,
				byte[] payload, int payloadSize,
				object		context
        		);

        void Ans_RestoreRoom(
				ILobby lobby, int errorCode,
				IRoom room, IRoomUserList userlist, 
                byte[] payload, int payloadSize,
				object		context
        		);

		//	---------------------------------------------
		//	로비정보 변경 통보
		void OnDisconnected(ILobby lobby);
		void OnKicked(ILobby lobby, int reason, byte[] payload, int payloadSize);
		void OnNotice(ILobby lobby, string noticeMsg);

		/// <summary>
		/// Add and update pass a uint position along with the listId; the remove callback has no
		/// position and identifies the entry only by its IRoomInfo.
		/// </summary>
		void OnAddRoomInfo(ILobby lobby, int errorCode,
				uint listId, uint position, 
				IRoomInfo roomInfo,  
				byte[] payload, int payloadSize);
				
		void OnUpdateRoomInfo(ILobby lobby, int errorCode, 
				uint listId, uint position, 
				IRoomInfo roomInfo,  
				byte[] payload, int payloadSize);

		void OnRemoveRoomInfo(ILobby lobby, int errorCode, 
				uint listId, IRoomInfo roomInfo,  
				byte[] payload, int payloadSize);

		/// <summary>
		/// The lobby-user list callbacks mirror the room-info ones parameter for parameter, with
		/// ILobbyUser in place of IRoomInfo.
		/// </summary>
		void OnAddLobbyUser(ILobby lobby, int errorCode,
				uint listId, uint position, 
				ILobbyUser lobbyUser,  
				byte[] payload, int payloadSize);
				
		void OnUpdateLobbyUser(ILobby lobby, int errorCode, 
				uint listId, uint position, 
				ILobbyUser lobbyUser,  
				byte[] payload, int payloadSize);

		void OnRemoveLobbyUser(ILobby lobby, int errorCode, 
				uint listId, ILobbyUser lobbyUser,  
				byte[] payload, int payloadSize);
	}
	
	/// <summary>
	/// The element type of ILobbyInfoList, and the type of the lobbyInfo argument of
	/// Req_JoinLobbyTicket_Timeout and Req_RestoreLobbyTicket_Timeout.
	/// </summary>
	public interface ILobbyInfo
	{
		uint GetLobbyID();
        string GetLobbyName();
        long GetChannelGroupId();
        string GetChannelGroupName();
        uint GetCurUserCount();
        uint GetMaxUserCount();
	};

	/// <summary>
	/// ILobbyInfoList, ILobbyList, ILobbyUserList, IRestoreRoomTicketList, IRoomUserList and
	/// IRoomList all pair At(int) with an int GetCount().
	/// </summary>
	public interface ILobbyInfoList
	{
		ILobbyInfo At(int index);
		int GetCount();
	};

	/// <summary>
	/// Returned by ILobbyManager.GetMyLobbyList; it holds full ILobby objects rather than
	/// ILobbyInfo summaries.
	/// </summary>
	public interface ILobbyList
	{
		ILobby At(int index);
		int GetCount();
	};

	/// <summary>
	/// Has the same members as IRoomUser. GetUserNo's ulong is the type that
	/// ILobby.Req_SendToLobbyUser and Req_InviteToOtherLobbyUser take as userNo.
	/// </summary>
	public interface ILobbyUser
	{
		ulong GetUserNo();

		string GetId();
        
		string GetNick();

		// 만나이로 계산
		uint GetAge();

		// 남성이면  0, 여성이면 2
		uint GetGender();
	};

	public interface ILobbyUserList
	{
		ILobbyUser At(int index);
		int GetCount();
	};

	public interface IRestoreRoomTicketList {
		IRestoreRoomTicket At(int index);
		int GetCount();
	};
	
 	/// <summary>
 	/// GetRoomNo returns a uint, the type of the roomNo taken by Req_GetTicketToJoinRoom and
 	/// Req_InviteToOtherLobbyUser.
 	/// </summary>
 	public interface IRoomInfo
	{
		uint GetRoomNo();
		string GetRoomTitle();
		GAMESTATE GetGameState();
	};
	public interface IRoomInfoList
	{
		IRoomInfo At(int index);
	};
	/// <summary>
	/// GetNetworkStatus returns a Dictionary keyed by ulong, the type of IRoomUser.GetUserNo, with
	/// an int per key. IRoomCallback.OnNofifyNetworkStatus delivers a dictionary of the same type.
	/// </summary>
	public interface IRoom
	{
		uint		GetRoomNo();
		string		GetRoomTitle();
		uint		GetMaxUsers();
		GAMESTATE GetGameState();
		
		// 대기실 인원들에게 메시지 전송
		int			Req_SendRoom(byte[] payload, int payloadSize);

		// 특정 유저 한명에게 메시지 전송
		int			Req_SendUser(IRoomUser roomUser, byte[] payload, int payloadSize);

		// 방을 나감
		int Req_LeaveRoom(byte[] payload, int payloadSize, 
		    object		context
		);

		// 이벤트 핸들러를 변경하고 싶을 때, 이 함수를 이용
		void SetCallback(IRoomCallback callback);

		// Room Keep Aliveinterval. Only CDS can change this value.
		void SetAliveInterval(int msec);

		// Room 내의 유저간 네트워크 상태를 dictionary로 반환함.
		Dictionary<ulong, int> GetNetworkStatus();
	};

	/// <summary>
	/// OnDisconnected hands over an IRestoreRoomTicket, which ILobby.Req_RestoreRoom_Timeout takes,
	/// so a restore goes through an ILobby call; IRoom declares no restore method.
	/// </summary>
	public interface IRoomCallback
	{
		void OnReceiveFromRoom(IRoom room, byte[] payload, int payloadSize);
		void OnReceiveFromUser(IRoom room, IRoomUser sender, byte[] payload, int payloadSize);

		// 방을 완전히 나갔을 때, 불리는 메시지
		void Ans_LeaveRoom(IRoom room, int errorCode, byte[] payload, int payloadSize,
		    object		context
		);
		void Ans_GetRoomUserList(IRoom room, int errorCode, IRoomUserList roomUserList, 
			byte[] payload, int payloadSize,
				object		context
		);
		void Ans_SetRoomProperty(IRoom room, int errorCode, byte[] payload, int payloadSize, object		context);

		void Ans_SetRoomPassword(IRoom room, int errorCode, byte[] payload, int payloadSize, object		context);

        void OnDisconnected(IRoom room, IRestoreRoomTicket restoreRoomTicket);
		void OnKicked(IRoom room, int reason, byte[] payload, int payloadSize);
		
		// 방내에 사용자가 접속했을 때, 불리는 메시지
		void OnJoinRoomUser(IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize);

		// 방내에 사용자가 나갔을 때, 불리는 메시지
		void OnLeaveRoomUser(IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize);
		
		/// <summary>
		/// Only the IRoom is passed, so the updated values have to be read through its getters,
		/// such as GetRoomTitle and GetMaxUsers.
		/// </summary>
		void OnUpdateRoomProperty(IRoom room);

		void OnNotice(IRoom room, string noticeMsg);				
		void OnNofifyNetworkStatus(IRoom room, Dictionary<ulong, int> networkStatusList);
	};
	
	/// <summary>
	/// Each AddFilter call takes one filter, one comparison and a long value. For example,
	/// AddFilter(RoomInfoFilter.RIF_HASPASSWORD, RoomInfoComparison.RIC_DONOTUSE, 0) passes filter
	/// 4, comparison 0 and value 0.
	/// </summary>
	public interface IRoomInfoFilterList
	{
		void AddFilter(RoomInfoFilter filterFlag, RoomInfoComparison comparison, long value);
	};

	public interface ILobbyUserFilterList
	{
		void AddFilter(LobbyUserFilter filterFlag, LobbyUserComparison comparison, long value);
	};

	/// <summary>
	/// Passed to IRoom.Req_SendUser to address a single user. GetUserNo's ulong is also the key
	/// type of IRoom.GetNetworkStatus.
	/// </summary>
	public interface IRoomUser
	{
		ulong GetUserNo();

		string GetId();
        
		string GetNick();

		// 만나이로 계산
		uint GetAge();

		// 남성이면  0, 여성이면 2
		uint GetGender();
	};
	public interface IRoomUserList
	{
		IRoomUser At(int index);
		int GetCount();
	};
	/// <summary>
	/// Returned by ILobby.GetMyRoomList; At returns full IRoom objects, unlike IRoomInfoList, which
	/// returns IRoomInfo summaries.
	/// </summary>
	public interface IRoomList
	{
		IRoom At(int index);
		int GetCount();
	};
	#endregion
}
