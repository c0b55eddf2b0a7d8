/// <summary>
/// Plain config record pairing an integer id with a string key and value.
/// </summary>
public class ConfigMultilingualData : ConfigBase
{
    public int id;
    public string key;
    public string value;
}
