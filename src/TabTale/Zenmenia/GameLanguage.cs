/*
 * Names the game's languages; English comes first, so a default-initialised GameLanguage holds
 * English.
 */
namespace TabTale.Zenmenia
{
    public enum GameLanguage
    {
        English,
        ChineseSimplified,
        ChineseTraditional,
        Korean,
        French,
        Spanish,
        German,
        Italian,
        Portuguese,
        Russian,
        Dutch,
        Japanese,
        Norwegian,
        Swedish,
        Danish,
        Dutch_Belgium
    }
}
