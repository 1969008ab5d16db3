/*
 * Thin static layer over PlayerPrefs for saved settings and progress, adding a Vector3 stored as
 * text and a world number kept beside a key.
 */
using UnityEngine;
using System.Globalization;

//Configuracoes e progresso salvos (sobre o PlayerPrefs)
public static class AppPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    //posicao guardada na propria key: "x;y;z"
    public static void SetPosition(string key, Vector3 pos)
    {
        CultureInfo c = CultureInfo.InvariantCulture;
        // Invariant culture and the round-trip "R" format keep a dot decimal and full float
        // precision on any device locale; (1.5, -2, 0) is stored as "1.5;-2;0".
        PlayerPrefs.SetString(key, pos.x.ToString("R", c) + ";" + pos.y.ToString("R", c) + ";" + pos.z.ToString("R", c));
    }

    public static Vector3 GetPosition(string key)
    {
        string[] v = PlayerPrefs.GetString(key).Split(';');
        // A missing key gives an empty string, which splits into one part, so the result is
        // Vector3.zero.
        if (v.Length != 3)
            return Vector3.zero;
        CultureInfo c = CultureInfo.InvariantCulture;
        return new Vector3(float.Parse(v[0], c), float.Parse(v[1], c), float.Parse(v[2], c));
    }

    public static void SetWorld(string key, int world)
    {
        // Stored under key + "_world_", so HasKey(key) says nothing about the world.
        PlayerPrefs.SetInt(key + "_world_", world);
    }

    public static int GetWorld(string key)
    {
        return PlayerPrefs.GetInt(key + "_world_");
    }

    public static void DeleteAll()
    {
        // Wipes every key, volumes included; GameMaster.Reset reads the values it keeps first and
        // writes them back after this call.
        PlayerPrefs.DeleteAll();
    }
}
