/// <summary>
/// Plain holder for an asset's parent key, key, version number and URL, all set by the constructor.
/// </summary>
public class AssetInfo
{
    public string parentKey;
    public string key;
    public int version;
    public string url;

    public AssetInfo(string parentKey,string key,int version,string url)
    {
        this.parentKey = parentKey;
        this.key = key;
        this.version = version;
        this.url = url;
    }
}
