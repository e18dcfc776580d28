/// <summary>
/// Language enum.
/// It does contain all possible languages and does NOT necessarily reflect the languages contained in the current game.
/// </summary>

public enum Language { 
    /// <summary>
    /// ENGLISH is value 0, so an unset Language field reads as ENGLISH.
    /// </summary>
    ENGLISH,
	SPANISH,
	GERMAN, 
	ITALIAN, 
	FRENCH, 
	FINNISH, 
	SWEDISH,
    NORWEGIAN, 
	DANISH, 
	ICELANDIC,
};
