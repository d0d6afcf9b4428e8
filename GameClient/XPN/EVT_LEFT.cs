namespace XPN
{
	/// <summary>
	/// イベント：プレイヤーが切断した場合に委譲する
	/// </summary>
	class EVT_LEFT : Event
	{
		/// <summary>
		/// イベント
		/// </summary>
		private const EventID eventid = EventID.EVTID_LEFT;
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
		public EventID GetEvtId(){ return EventID.EVTID_LEFT; }
}

}
