using System;
using XPN;
using XRPC;
using static XPN.PlugIn;
using Common;

namespace DRADAVIO.Client
{
    /** ObvoLin 에게 발생한 상황 */
    public delegate void DebugOutput(String message);

    /// <summary>
    /// Internal form of the event that also carries the lobby created beforehand.
    /// </summary>
    class EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS : EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS
    {
        internal Lobby prelobby_;
    }
    /**
     * 익명의 사용자가 로비에 접속했다는 응답을 받았다는 이벤트
     */
    public class EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS : EVT_LOBBYMANAGER
    {
        // 접속한 로비 인스턴스, 연결에 실패했다면 null이 레퍼런스에 반환됨
        public ILobby lobby;

        // 새로 할당되는 영역, 복사할 필요없음. payload에 유동데이터를 복사할 것.
        // 더이상 이 이벤트를 받지 않는다고 생각하면 free 함수를 호출.
        // 최대 payload byte 개수는 96
        public byte[] payload;
        /// <summary>
        /// Number of meaningful bytes in payload, at most 96 per the note above.
        /// </summary>
        public int payloadSize;
    }

    /** 로비 통계요청관련 결과 이벤트 */
    public sealed class EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT : EVT_LOBBY
    {
        // 유저수
        public uint userCount;

        // 새로 할당되는 영역, 복사할 필요없음. payload에 유동데이터를 복사할 것.
        // 더이상 이 이벤트를 받지 않는다고 생각하면 free 함수를 호출.
        // 최대 payload byte 개수는 96
        public byte[] payload;
        /// <summary>
        /// Number of meaningful bytes in payload, at most 96.
        /// </summary>
        public int payloadSize;
    }

    /** 전체 방수 요청 관련 결과 이벤트 */
    public sealed class EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT : EVT_LOBBY
    {
        // 방수
        public int roomCount;

        // 새로 할당되는 영역, 복사할 필요없음. payload에 유동데이터를 복사할 것.
        // 더이상 이 이벤트를 받지 않는다고 생각하면 free 함수를 호출.
        // 최대 payload byte 개수는 96
        public byte[] payload;
        /// <summary>
        /// Number of meaningful bytes in payload, at most 96.
        /// </summary>
        public int payloadSize;
    }

    /** 유저리스트 요청 관련 응답 이벤트 */
    public sealed class EVT_ROOM_ANS_GET_ROOMUSERLIST : EVT_ROOM
    {
        /// <summary>
        /// Room user list returned by the answer.
        /// </summary>
        public IRoomUserList roomUserList;

        // 새로 할당되는 영역, 복사할 필요없음. payload에 유동데이터를 복사할 것.
        // 더이상 이 이벤트를 받지 않는다고 생각하면 free 함수를 호출.
        // 최대 payload byte 개수는 96
        public byte[] payload;
        /// <summary>
        /// Number of meaningful bytes in payload, at most 96.
        /// </summary>
        public int payloadSize;
    }

    /** 방 비번 설정*/
    public sealed class EVT_ROOM_ANS_SET_ROOMPASSWORD : EVT_ROOM
    {
        // 새로 할당되는 영역, 복사할 필요없음. payload에 유동데이터를 복사할 것.
        // 더이상 이 이벤트를 받지 않는다고 생각하면 free 함수를 호출.
        // 최대 payload byte 개수는 96
        public byte[] payload;
        /// <summary>
        /// Number of meaningful bytes in payload, at most 96.
        /// </summary>
        public int payloadSize;
    }

    /** 방 프로퍼티 설정*/
    public sealed class EVT_ROOM_ANS_SET_ROOMPROPERTY : EVT_ROOM
    {
        // 새로 할당되는 영역, 복사할 필요없음. payload에 유동데이터를 복사할 것.
        // 더이상 이 이벤트를 받지 않는다고 생각하면 free 함수를 호출.
        // 최대 payload byte 개수는 96
        public byte[] payload;
        /// <summary>
        /// Number of meaningful bytes in payload, at most 96.
        /// </summary>
        public int payloadSize;
    }
}
