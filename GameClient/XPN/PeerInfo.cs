namespace XPN
{
	/// <summary>
	/// 繋がったピアの情報
	/// </summary>
	class PeerInfo
	{
		/// <summary>
		/// ピアのXpnId
		/// </summary>
		public uint xpnId_;
		/// <summary>
		/// ピアの本体
		/// </summary>
		public ILink link_;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="xpnId">ピアのXpnId</param>
		/// <param name="link">ピアの本体</param>
		public PeerInfo( uint xpnId, ILink link)
		{
			// Stores both values as given; this constructor does not check for a null link or a
			// duplicate XpnId.
			xpnId_ = xpnId;
			link_ = link;
		}			

	};}
