namespace XPN
{
	/// <summary>
	/// イベント：Message Passにおける終了処理完了
	/// </summary>	
	class EVT_UNINITIALIZED : Event
	{
		/// <summary>
		/// イベント
		/// </summary>
		private const EventID eventid = EventID.EVTID_UNINITIALIZED;
		/// <summary>
		/// イベントの取得
		/// </summary>
		/// <returns>イベント</returns>
		public EventID GetEvtId(){ return EventID.EVTID_UNINITIALIZED; }
	};


}
