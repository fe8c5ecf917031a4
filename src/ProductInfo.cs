/*
 * Describes shop products as Unity-serialisable data: the abstract base holds the shared fields,
 * and each sealed subclass reports its E_ProductType and adds its own fields. Copy constructors
 * chain to the base one and copy fields by assignment, so reference fields such as BoxArt and the
 * BargainItemInfo list are shared with the source. StickerInfo can also be built from a category
 * id, deriving its package name and search keywords from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public abstract class ProductInfo
{
    /// <summary>
    /// Values combine bitwise, e.g. NewInShop | Sale is 5.
    /// </summary>
    [System.Flags]
    public enum E_ProductFlag
    {
        None    = 0,
        NewInShop   = 1 << 0,
        Featured = 1 << 1,
        Sale = 1 << 2,
    }

    public bool Visible; // for product filters and debug menu
    public E_ProductFlag ProductFlags;
    public int Version;
    public string PackageName;
    public string MainAssetName;

    [LocalizedTextID(false), Header("GUI")]
    public int DisplayNameId;

    [LocalizedTextID(false)]
    public int DescriptionId;
    public string Category;
    public Texture2D BoxArt;

    [Header("Shop")]
    public string ProductIdGooglePlay;
    public string ProductIdAppleAppStore;

    public string SearchKeywords;   // Manually edited

    public int NumberOfItems;

    // Used to show package size in debug menu
    [HideInInspector]
    public PackageSizeInfo PackageSize;
    [HideInInspector]
    public PackageSizeInfo BoxArtSize;

    public abstract E_ProductType ProductType { get; } 

    /// <summary>
    /// A Version of 0 or below marks a product with nothing to download; UpdateVersion raises it by
    /// one.
    /// </summary>
    public bool IsDownloadable { get { return Version > 0; } }
    /// <summary>
    /// Always the Google Play id, whatever the platform.
    /// </summary>
    public string ProductId { get { return ProductIdGooglePlay; } }
 
    public ProductInfo(ProductInfo source)
    {
        // copy all data
        Visible = source.Visible;
        ProductFlags = source.ProductFlags;
        Version = source.Version;
        PackageName = source.PackageName;
        MainAssetName = source.MainAssetName;
        DisplayNameId = source.DisplayNameId;
        DescriptionId = source.DescriptionId;
        Category = source.Category;
        BoxArt = source.BoxArt;
        ProductIdGooglePlay = source.ProductIdGooglePlay;
        ProductIdAppleAppStore = source.ProductIdAppleAppStore;
        SearchKeywords = source.SearchKeywords;
        NumberOfItems = source.NumberOfItems;
        PackageSize = source.PackageSize;
        // PackageSizeInfo is a struct, so it is copied by value.
        BoxArtSize = source.BoxArtSize;
    }

    public ProductInfo()
    { 
    }

    public void UpdateVersion()
    {
        ++Version;
    }
    
    /// <summary>
    /// True only when every bit of specific is set in flags; a zero specific always matches.
    /// </summary>
    public static bool IsType(E_ProductType flags, E_ProductType specific)
    {
        return (flags & specific) == specific;
    }

    [Serializable]
    public struct PackageSizeInfo
    { 
        public int Uncompressed;
        public int Compressed;
    }
}

[Serializable]
public sealed class ModelInfo : ProductInfo
{
    public int Feature1Id;
    public int Feature2Id;
    public int Feature3Id;
    public int Feature4Id;
    public E_Difficulty Difficulty;

    public string HashTag; //obsolete - stored field for Social module (available via $"socialPostModel.hashTag.{ (int)productInfo.Difficulty }" localization id)
    public string AmazonASIN;
    
    public ModelInfo() : base()
    {
    }

    public ModelInfo(ModelInfo source) : base(source)
    {
        Feature1Id = source.Feature1Id;
        Feature2Id = source.Feature2Id;
        Feature3Id = source.Feature3Id;
        Feature4Id = source.Feature4Id;
        Difficulty = source.Difficulty; 
        AmazonASIN = source.AmazonASIN;
    }

    public override E_ProductType ProductType { get { return E_ProductType.Model; } }
}

[Serializable]
public sealed class BargainInfo : ProductInfo
{
    public List<BargainItemInfo> BargainItemInfo;

    public BargainInfo() : base()
    {
    }

    public BargainInfo(BargainInfo source) : base(source)
    {
        // The list reference is shared, so changes to its items show in both objects.
        BargainItemInfo = source.BargainItemInfo;
    }

    public override E_ProductType ProductType { get { return E_ProductType.Bargain; } }
}

[Serializable]
public sealed class BargainItemInfo
{
    public E_ProductType ItemType;
    public string PackageName;
}

[Serializable]
public sealed class PaintInfo : ProductInfo
{
    public PaintInfo() : base()
    {
    }

    public PaintInfo(PaintInfo source) : base(source)
    {
    }

    public override E_ProductType ProductType { get { return E_ProductType.Paint; } }
}

[Serializable]
public sealed class StickerInfo : ProductInfo
{
    public StickerInfo() : base()
    {
    }

	public StickerInfo(string categoryId, int categoryNameId) : this()
	{
		// "stickers_animals_prefab" loses both ends and gives packageName "animals"; an id without
		// prefix or suffix is kept whole.
		var hasPrefix = categoryId.FastStartsWith("stickers_");
		var hasSuffix = categoryId.FastEndsWith("_prefab");
		var prefixLength = hasPrefix ? "stickers_".Length : 0;
		var suffixLenght = hasSuffix ? "_prefab".Length : 0;
		var stripLength = categoryId.Length - prefixLength - suffixLenght;
		var packageName = categoryId.Substring(prefixLength, stripLength);

		// Splits before each uppercase letter except the first character, so "SpaceAnimals"
		// becomes "Space" and "Animals", later joined as "space,animals".
		string[] searchKeywords = System.Text.RegularExpressions.Regex.Split(TextDatabase.Localize[categoryNameId], "(?<!^)(?=[A-Z])");

		// With the example above this gives "stickerSet_animals"; MainAssetName and Category keep
		// the unstripped id.
		PackageName = "stickerSet_" + packageName;
		MainAssetName = categoryId;
		DisplayNameId = categoryNameId;
		Category = categoryId;
		SearchKeywords = string.Join(",", searchKeywords).ToLower();
	}

    /// <summary>
    /// Adds no fields of its own, so only the base fields are copied.
    /// </summary>
    public StickerInfo(StickerInfo source)
        : base(source)
    {
    }

    public override E_ProductType ProductType { get { return E_ProductType.Sticker; } }
}
