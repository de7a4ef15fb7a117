/*
 * Pairs an asset size, held as a long, with the IsDownload flag.
 */
namespace ValdeNor.Download
{
    public class AssetSizeData
    {
        public AssetSizeData(long size, bool isDownload)
        {
            Size = size;
            IsDownload = isDownload;
        }
        public long Size { get; set; }
        public bool IsDownload { get; set; }
    }
}
