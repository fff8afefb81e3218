namespace LanvoDex
{
    /// <summary>
    /// Values shared by the keypad screens: the empty entry and the delete key's tag.
    /// </summary>
    public static class Globals_Core
    {
        public const string NULL_STRING = "";
        public const string BACK_SPACE_STRING = "<";
    }
}
