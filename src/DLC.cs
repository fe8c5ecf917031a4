/*
 * Builds DLC download addresses from a fixed root. A package path is made of the root, the index
 * version, the platform folder, an optional product-type folder and the package name, ending in
 * the bundle extension.
 */
using UnityEngine;

public static class DLC
{
    private static readonly string m_UrlRoot = "http://dlc-cdn.example/dlc/public/";
    private static readonly string m_PkgExt = ".unity3d";
    private static readonly string m_ProductIndexName = "_ProductIndex";
    private static readonly string m_VersionFileName = "_Version.json";
    private static readonly string m_BoxArtFolder = "BoxArt";
    private static readonly string m_BoxArtSuffix = "_boxArt";

    public static string urlRoot { get { return m_UrlRoot; } }
    public static string pkgExt { get { return m_PkgExt; } }
    public static string productIndexName { get { return m_ProductIndexName; } }
    public static string versionFileUrl { get { return urlRoot + m_VersionFileName; } }
    public static string versionFileName { get { return m_VersionFileName; } }

    public static string GetPlatformDirectory()
    {
        // Returns one fixed platform folder for every build.
        return "Android";
    }

    /// <summary>
    /// Types not listed give an empty string, which leaves an empty segment (two slashes in a row)
    /// in product and box-art URLs.
    /// </summary>
    public static string GetProductDirectory(E_ProductType productType)
    {
        switch (productType)
        {
            case E_ProductType.Model:
                return "Models";

            case E_ProductType.Bargain:
                return "Bargains";

            case E_ProductType.Paint:
                return "PaintSets";

            case E_ProductType.Sticker:
                return "StickerSets";
        }

        return string.Empty;
    }

    static string GetPlatformUrl(int version, bool isPublic)
    {
        return urlRoot + version.ToString() + "/" + GetPlatformDirectory();
    }

    public static string GetUrl(int version, string packageName, bool isPublic = true)
    {
        return GetPlatformUrl(version, isPublic) + "/" + packageName + pkgExt;
    }
    
    public static string GetProductUrl(int version, ProductInfo pi)
    {
        return GetPlatformUrl(version, false) + "/" + GetProductDirectory(pi.ProductType) + "/" + pi.PackageName + m_PkgExt;
    }

    /// <summary>
    /// Box art sits in a BoxArt subfolder of the type folder and is named package name plus _boxArt
    /// plus the bundle extension.
    /// </summary>
    public static string GetProductBoxArtUrl(int version, ProductInfo pi)
    {
        return GetPlatformUrl(version, true) + "/" + GetProductDirectory(pi.ProductType) + "/" + m_BoxArtFolder + "/" + pi.PackageName + m_BoxArtSuffix + m_PkgExt;
    }
}
