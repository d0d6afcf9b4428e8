namespace XPN
{
	/// <summary>
	/// イベント：Message Passにおける初期化完了
	/// </summary>
	class EVT_INITIALIZED : Event
	{
		/// <summary>
		/// イベント
		/// </summary>
		private const EventID eventid = EventID.EVTID_INITIALIZED;
		/// <summary>
		/// イベントの取得
		/// </summary>
		/// <returns>イベント</returns>
		public EventID GetEvtId(){ return EventID.EVTID_INITIALIZED; }
	}

}
