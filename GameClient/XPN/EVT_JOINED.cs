namespace XPN
{
	/// <summary>
	/// イベント：新しいプレイヤーが接続してきた場合委譲する
	/// </summary>
	class EVT_JOINED : Event
	{
		/// <summary>
		/// イベント
		/// </summary>
		private const EventID eventid = EventID.EVTID_JOINED;
		/// <summary>
		/// XpnId：ホストID
		/// </summary>
		public uint hostId = uint.MaxValue;
		/// <summary>
		/// XpnId：プレイヤーID
		/// </summary>
		public uint playerId = uint.MaxValue;
		/// <summary>
		/// エラーコード
		/// </summary>
		public int errorCode;
		/// <summary>
		/// イベントの取得
		/// </summary>
		/// <returns></returns>
		public EventID GetEvtId(){ return EventID.EVTID_JOINED; }
};

}
