namespace XPN
{
	/// <summary>
	/// イベント：新しいホストが接続してきた場合委譲する
	/// </summary>	
	class EVT_CHANGED_HOST : Event
	{
		/// <summary>
		/// イベント
		/// </summary>
		private const EventID eventid = EventID.EVTID_CHANGED_HOST;
		/// <summary>
		/// XpnId：旧ホストID
		/// </summary>
		public uint oldHost;
		/// <summary>
		/// XpnId：新ホストID
		/// </summary>
		public uint newHost;
		/// <summary>
		/// イベントの取得
		/// </summary>
		/// <returns></returns>
		public EventID GetEvtId(){ return EventID.EVTID_CHANGED_HOST; }
	}

}
