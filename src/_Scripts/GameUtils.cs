public static class GameUtils
{
    //Hash de texto igual em toda execucao (FNV-1a), ao contrario de string.GetHashCode
    public static int SafeHashCode(string value)
    {
        unchecked
        {
            int hash = (int)2166136261;
            for (int i = 0; i < value.Length; i++)
            {
                hash = (hash ^ value[i]) * 16777619;
            }
            return hash;
        }
    }
}
