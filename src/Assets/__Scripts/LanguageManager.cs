/*
 * Looks up game text by database index and key; a missing key comes back unchanged as the text.
 */
using System.Collections.Generic;

public enum LanguageDatabase { GAME }

//Textos do jogo por banco (LanguageDatabase) e chave
public static class LanguageManager
{
    /// <summary>
    /// Indexed by (int)LanguageDatabase, so GAME is 0.
    /// </summary>
    static readonly Dictionary<string, string>[] databases =
    {
        new Dictionary<string, string>
        {
            { "txt_game_tutorial", "Use as chaves para abrir os livros e visitar novos mundos!" },
            { "txt_game_tutorial_1", "Toque na tela para andar e arraste os objetos até onde eles se encaixam." },
            { "txt_game_tutorial_2", "Incline o aparelho para mover alguns objetos." },
            { "txt_game_tutorial_4", "A Clarice está livre! Toque no botão para trocar de personagem." },
            { "0", "zero" }, { "1", "um" }, { "2", "dois" }, { "3", "três" }, { "4", "quatro" },
            { "5", "cinco" }, { "6", "seis" }, { "7", "sete" }, { "8", "oito" }, { "9", "nove" }
        }
    };

    public static string GetWord(int database, string key)
    {
        string word;
        // An index outside the array throws, and a null key throws from the dictionary.
        if (databases[database].TryGetValue(key, out word))
        {
            return word;
        }
        // For example, GetWord(0, "10") returns "10", since only single digits are listed.
        return key;
    }
}
