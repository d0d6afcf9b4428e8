// Stand-in for the game's at-rest asset encryption, which is not rebuilt here: Encrypt hands the
// bytes back as they are.
public static class AssetbundleCrypto
{
	public static byte[] Encrypt(byte[] bytes)
	{
		return bytes;
	}
}
