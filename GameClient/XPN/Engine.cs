using System;
using System.Collections.Generic;

namespace XPN
{
	using global::XPN.Security;

	/// <summary>
	/// エンジン
	/// </summary>
	class Engine
	{
		/// <summary>
		/// エンジンコールバック
		/// </summary>
		public delegate void TickCallback();
		// エンジンのココに登録したTickを一定間隔で実行する
		private List<TickCallback> tickList = new List<TickCallback>();
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Engine()
		{
		}
		/// <summary>
		/// Tickを登録する
		/// </summary>
		/// <param name="tickCallback">登録するTickコールバック</param>
		public void RegisterTick( TickCallback tickCallback )
		{
			// 登録する
			tickList.Add(tickCallback);
		}
		/// <summary>
		/// Tickを登録解除する
		/// </summary>
		/// <param name="tickCallback">登録解除したいTickコールバック</param>
		/// <returns>結果</returns>
		public bool UnregisterTick( TickCallback tickCallback )
		{
			// 登録しているインスタンスを検索する
			int listIndex = tickList.IndexOf(tickCallback);
			
			if (listIndex < 0) return false;
			
			// 実際に登録解除をするのはTickが実行されたとき
			tickList[listIndex] = null;

			return true;
		}
		/// <summary>
		/// 登録したTickを実行する
		/// </summary>
		public void Tick()
		{
			for ( int i = 0; i < tickList.Count; i++ )
			{
				TickCallback cb = tickList[i];
				if ( cb != null )
				{
					cb();
				}
				else
				{
					//　登録解除されているTickを削除する
					tickList.RemoveAt(i);
					i--;
				}
			}
		}
	}

}
