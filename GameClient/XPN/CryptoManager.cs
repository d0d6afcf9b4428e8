/*
 * Encrypts and decrypts byte arrays with AES in CFB mode. The 32-byte key and the 16-byte IV are
 * each built from the first four bytes of a supplied array followed by a fixed fill byte. The
 * constructor derives the key and IV, then configures one RijndaelManaged instance that Encrypt
 * and Decrypt both reuse until Dispose clears it. Output length always equals input length.
 * Encrypt cuts the zero-padded ciphertext back to the input size, and Decrypt pads its input to a
 * 16-byte multiple before reading back only the original count.
 */
using System;

namespace XPN {
	using System.IO;
	using System.Security.Cryptography;

	namespace Security {
		/// <summary>
		///  暗号化/復号を担当するクラス
		///	 暗号化はAES/CFBで行う
		///  暗号鍵はAESで使用可能な256bitになるようダミー文字列を連結して用いる。 
		/// </summary>
		class CryptoManager : IDisposable
		{
			//! AES暗号化/復号を担当するクラス
			private RijndaelManaged aes_;
			//! AESの鍵
			private byte[] aesKey_;
			//! AESベクタ
			private byte[] aesIV_;
			
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="dummyKey">AESで暗号/復号するときの共有鍵にするキー</param>
			/// <param name="dummyIV">AESで暗号/復号するときの共有鍵にするベクトル</param>
			public CryptoManager( byte[] dummyKey, byte[] dummyIV )
			{
				// Must run before the Key and IV assignments below, and it throws if either array
				// holds fewer than four bytes, because it indexes elements 0 to 3 directly.
				GenerateKeyAndIV( dummyKey, dummyIV );
				aes_ = new RijndaelManaged();
				aes_.Mode		= CipherMode.CFB;
				// Zero padding lets FlushFinalBlock complete a partial last block; Encrypt then
				// drops those extra bytes.
				aes_.Padding	= PaddingMode.Zeros;

				aes_.Key	= this.aesKey_;
				aes_.IV		= this.aesIV_;
			}
			/// <summary>
			///解放
			/// </summary>
			public void Dispose()
			{
				// After Clear the instance cannot be used for Encrypt or Decrypt.
				aes_.Clear();
			}
			
			/// <summary>
			/// 暗号化、復号に使用する鍵、ベクトルを生成する
			/// 
			///  鍵はダミー鍵文字列の長さに関係なく常に256ビットになる。
			///  ベクトルはダミーベクトルに関係なく常に128ビットになる。
			/// </summary>
			/// <param name="dummyKey">暗号化、復号に使用する鍵の文字列</param>
			/// <param name="dummyIV">ベクトル生成に使用する鍵の文字列</param>
			private void GenerateKeyAndIV( byte[] dummyKey, byte[] dummyIV )
			{
				// 鍵のためのダミー鍵文字列の指定サイズ（byte単位）
				const int keysize = 4;
				// 暗号/復号に使用する振の文字列サイズ（256bit:32Byte）※ AES規格
				const int ivsize = 32;
				// 連結するための鍵ベクトル（16Byte）
				const int sizeOfIv = 16;

				// 暗号化パディング用充填文字
				const byte fillvalue = 0x11;
				const byte fillvalueIV = 0x11;
				
				MemoryStream streamKey = new MemoryStream();
				// Only bytes 0 to 3 of dummyKey are used, so arrays that share those four bytes
				// yield the same key.
				for( var i = 0; i < keysize; i++ )
				{	
					// 鍵文字列の先頭4バイト間をキーのダミー文字列にする
					streamKey.WriteByte( dummyKey[i] );
				}			
				// ivsize 32 minus keysize 4 gives 28 fill bytes, for a key of 4 + 28 = 32 bytes,
				// which is 256 bits.
				for (var i = 0; i < ivsize - keysize; i++)
				{
					// 32バイトに足りない鍵部分はパディング
					streamKey.WriteByte(fillvalue);
				}
				
				// キーのダミー文字列を256bitにして暗号鍵にする
				MemoryStream streamIV = new MemoryStream();
				for (var i = 0; i < keysize; i++)
				{	
					// ベクトル文字列の先頭4バイト間をキーのダミー文字列にする
					streamIV.WriteByte(dummyIV[i]);
				}
				// sizeOfIv 16 minus keysize 4 gives 12 fill bytes, for a 16-byte IV that matches
				// the 128-bit AES block.
				for (var i = 0; i < sizeOfIv - keysize; i++)
				{
					// 16バイトに足りないベクトル部分はパディング
					streamIV.WriteByte(fillvalueIV);
				}
				// ベクトルのダミー文字列を128bitにして初期化ベクトルにする
				// AESの場合B、CBC、CFBモードでは、対応する暗号鍵の長さと同じ128ビットのブロック長

				this.aesKey_ = streamKey.ToArray();
				this.aesIV_	 = streamIV.ToArray();
			}
			
			/// <summary>
			/// データを暗号化する
			/// </summary>
			/// <param name="plainData">暗号化したいデータ</param>
			/// <returns>暗号化データ</returns>
			public byte[] Encrypt(byte[] plainData)
			{
				byte[]	pData = plainData;
				int		pLen  = plainData.Length;
				
				// Create streams
				MemoryStream		encryptedStream = new MemoryStream();
				// Each call builds a new encryptor from the Key and IV set in the constructor, so
				// calls share no chaining state.
				CryptoStream		csEncrypt = new CryptoStream(encryptedStream, aes_.CreateEncryptor(aes_.Key, aes_.IV), CryptoStreamMode.Write);
				csEncrypt.Write( pData, 0, pLen );
				csEncrypt.FlushFinalBlock();					//暗号化したい文全体を書き込みました。
				csEncrypt.Close();
				encryptedStream.Close();
				
				// 暗号化した文（バイト配列）を取得します。
				byte[]	encrypted = new byte[pLen];
				// For example, 20 input bytes become 32 after padding, and only the first 20 are
				// returned. ToArray still works on a closed MemoryStream.
				Array.Copy( encryptedStream.ToArray(), encrypted, pLen );
				return encrypted;
			}
			
			/// <summary>
			/// 暗号化データを復号
			/// </summary>
			/// <param name="encryptedData">暗号化データ</param>
			/// <returns>復号済みデータ</returns>
			public byte[] Decrypt(byte[] encryptedData)
			{
				byte[]	encryptedDecrypt = encryptedData;
				int pLen = encryptedData.Length;
				
				// CFB暗号モードでは末尾が16Byteで割りきれないデータを扱えないっぽい。
				// 16Byte単位にあっていない場合、
				// あまり分で16Byte単位になるようゼロパディングして暗号化し、
				// サーバからのデータを受信して復号時に戻す
				int copySize = 16;
				// For example, pLen 20 gives amari 4 and paddingSize 20 + 16 - 4 = 32, so 12 zero
				// bytes are added.
				int amari = pLen % copySize;
				// Lengths already on a 16-byte boundary, including 0, are decrypted as given.
				if ( amari != 0 )
				{
					int paddingSize = pLen + copySize - amari;
					byte[] paddingBuffer = new byte[paddingSize];
					Array.Copy( encryptedData, paddingBuffer, encryptedData.Length );
					encryptedDecrypt = paddingBuffer;
				}

				// Create the streams used for decryption.
				MemoryStream		encryptedStream = new MemoryStream( encryptedDecrypt );
				CryptoStream		csDecrypt = new CryptoStream(encryptedStream, aes_.CreateDecryptor(aes_.Key, aes_.IV), CryptoStreamMode.Read);
				
				// 復号する
				byte[]				rawBuffer = new byte[pLen];
                // Reads exactly the original pLen bytes; the decrypted padding tail is not
                // returned.
                csDecrypt.ReadExactly( rawBuffer, 0, pLen );
				csDecrypt.Close();
				encryptedStream.Close();
				return rawBuffer;
			}
		}
	
	}
}
