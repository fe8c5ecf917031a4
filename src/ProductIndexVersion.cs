/*
 * Holds a product index version number and a compatible revision range, stored in three public
 * fields that LitJson maps to and from JSON text.
 */
using LitJson;

public sealed class ProductIndexVersion
{
    public int m_Version;
    public int m_CompatibleRevMin;
    public int m_CompatibleRevMax;

    public ProductIndexVersion()
    {}

    /// <summary>
    /// Copies the three fields, so the new instance is independent of piv.
    /// </summary>
    public ProductIndexVersion(ProductIndexVersion piv)
    {
        m_Version = piv.m_Version;
        m_CompatibleRevMin = piv.m_CompatibleRevMin;
        m_CompatibleRevMax = piv.m_CompatibleRevMax;
    }

    public ProductIndexVersion(int version, int compatibleRevMin, int compatibleRevMax)
    {
        m_Version = version;
        m_CompatibleRevMin = compatibleRevMin;
        m_CompatibleRevMax = compatibleRevMax;
    }

    /// <summary>
    /// JsonMapper writes the public fields; pretty_print only adds indentation.
    /// </summary>
    public string ToJson(bool pretty_print = false)
    {
        JsonWriter writer = new JsonWriter();
        writer.PrettyPrint = pretty_print;
        JsonMapper.ToJson(this, writer);
        return writer.ToString();
    }

    public static ProductIndexVersion FromJson(string json_data)
    {
        // Empty or null input skips parsing and gives version 0 with range -1 to -1; malformed
        // non-empty text is left to JsonMapper.
        if (string.IsNullOrEmpty(json_data))
            return new ProductIndexVersion(0, -1, -1); // missing json file indicates that latest version has been already downloaded
        
        return JsonMapper.ToObject<ProductIndexVersion>(json_data);
    }

    public override string ToString()
    {
        return "Version=" + m_Version + ", CompatibleRevMin=" + m_CompatibleRevMin + ", CompatibleRevMax=" + m_CompatibleRevMax;
    }
}
