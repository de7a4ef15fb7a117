/*
 * Client-side failure kinds: timeouts, missing resources and WWW errors, then encrypt, compress,
 * hash, header, decompress, decrypt and parse failures, ending with Unknown.
 */
namespace VELBEVEX.Network
{
	public enum ClientErrorType
	{
		None,
		Timeout,
		NotFound,
		WWW,
		FailedEncrypt,
		FailedCompress,
		CreateHash,
		InvalidResponseHeader,
		InvalidResponseHash,
		FailedDecompress,
		FailedDecrypt,
		FailedParse,
		Unknown
	}
}
