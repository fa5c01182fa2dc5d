namespace TabTale.Zenmenia
{
    /// <summary>
    /// The category of an asset: a part of the body (head, body, eyes...), a piece of make-up or of
    /// dress, a spa treatment, or a background of the photo studio (from the catalogue, or picked
    /// from the photo album). The asset catalogue lists its items by these names, and a character
    /// wears at most one asset of each. None: no category.
    /// </summary>
    public enum AssetCategoryType
    {
        Basic_Head,
        Basic_Body,
        Basic_Eye,
        Basic_Eyelash,
        Basic_EyeShadow,
        Makeup_Eyecolor,
        Makeup_Eyelash,
        Makeup_EyeShadow,
        Dressup_Glasses,
        Dressup_Hairdeco,
        HairSalon_Hair,
        Makeup_Lipstick,
        Makeup_Lipgloss,
        Makeup_Cheek,
        Makeup_Painting,
        Makeup_Eyeline,
        Dressup_Leotards,
        Dressup_Top,
        Dressup_Bottom,
        Dressup_Tights,
        Dressup_Shoes,
        Dressup_Earrings,
        Photo_BgTxture,
        Photo_AlbumImage,
        Training_Hat,
        Spa_Steam,
        Spa_Cleanser,
        Spa_Pimple,
        Spa_PimpleSwab,
        Spa_Nosestrip,
        Spa_Mask,
        Spa_Pouch,
        Spa_Concealer,
        Spa_Hair,
        Makeup_Eyebrow,
        None
    }
}
