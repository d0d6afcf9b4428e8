namespace XPN
{
	using System.IO;
	
	/// <summary>
	/// イベント：データを受信した場合委譲する
	/// </summary>
	class EVT_RECEIVED : Event
	{
		/// <summary>
		/// イベント
		/// </summary>
		private const EventID eventid = EventID.EVTID_RECEIVED;
		/// <summary>
		/// 送信者のXpnId
		/// </summary>
		public uint senderId = uint.MaxValue;
		/// <summary>
		/// 受信データ
		/// </summary>
		public BinaryReader recvedBuffer = null;
		/// <summary>
		/// 受信データサイズ
		/// </summary>
		public uint bytesReceived;
		/// <summary>
		/// イベントの取得
		/// </summary>
		/// <returns></returns>
		public EventID GetEvtId(){ return EventID.EVTID_RECEIVED; }
}

}
